/*
 * A fuel amount paired with the unit it is measured in.
 */
using MagnuM.Enums;

namespace MagnuM.Models
{
    public class FuelValueModel
    {
        public double FuelValue { get; set; }
        public EFuelUnitMeasurement UnitMeasurement { get; set; }
    }
}
