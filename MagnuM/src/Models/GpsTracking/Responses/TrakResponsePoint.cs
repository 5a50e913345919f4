/*
 * One raw track point holding latitude, longitude, speed, satellite count and fuel, plus the Dt,
 * Vin, Vout and FSource values as received.
 */
namespace MagnuM.Models.GpsTracking.Responses
{
    public sealed class TrakResponsePoint
    {
        public byte FSource { get; set; }
        public int Sats { get; set; }
        public int Dt { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
        public double Vin { get; set; }
        public double Vout { get; set; }
        public double Fuel { get; set; }
    }
}
