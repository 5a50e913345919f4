// The stand-in servers' data: the cars and track points of the JSON file given on the command line; fields it leaves out start at the defaults below.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace MagnuM.Servers
{
    public class CarsFile
    {
        public List<Car> Cars { get; set; } = new List<Car>();

        public static CarsFile Load(string path) => JsonConvert.DeserializeObject<CarsFile>(File.ReadAllText(path));
    }

    public class Car
    {
        public string Imei { get; set; }
        public string SecretKey { get; set; }
        public string Pin { get; set; }
        /// <summary>The model name as the unit reports it (MODEL=), e.g. "iS80-2.1" or "MH880".</summary>
        public string Model { get; set; }
        public string Phone { get; set; }
        public double Balance { get; set; }
        public string Currency { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>PHONE0..PHONE9 as the unit holds them (0 GSM channel, 1-3 voice, 4-6 SMS, 7-9 service).</summary>
        public List<string> Phones { get; set; } = new List<string>();
        public List<TrackPoint> Track { get; set; } = new List<TrackPoint>();
        // The car server's state of the car; what the file leaves out starts at these defaults.
        /// <summary>STATE flags as the unit reports them ("" = disarmed, engine stopped, all closed).</summary>
        public string State { get; set; } = "";
        public double Volts { get; set; } = 12.6;
        public double EngineTemp { get; set; } = 20;
        public double CabinTemp { get; set; } = 20;
        /// <summary>FUEL as the unit reports it: "40L", "75%" or "n/a".</summary>
        public string Fuel { get; set; } = "n/a";
        public int GsmRssi { get; set; } = 20;
        public int GpsSats { get; set; }
        /// <summary>AVFUNCT: engine, trunk, block, preheater, channels 1-3, alarm (1 = available).</summary>
        public string AvFunct { get; set; } = "11111111";
        /// <summary>Other NAME=value messages the unit reports after login (SENSORS, SENS_*, NOTIFICAT_*, AUTOSTART1...).</summary>
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
    }

    public class TrackPoint
    {
        /// <summary>Local time of the point.</summary>
        public DateTime Time { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Speed { get; set; }
        public int FSource { get; set; }
        public int Sats { get; set; }
        public double Vin { get; set; }
        public double Vout { get; set; }
        public double Fuel { get; set; }
    }
}
