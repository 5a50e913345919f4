/*
 * Settings for one car sensor: its type, a main zone and a warning zone each with an on flag and a
 * value, and an engine turn-on value. The class supports copying and value equality over all six
 * properties.
 */
using System;
using MagnuM.Enums;

namespace MagnuM.Models
{
    public sealed class Sensor : ICloneable
    {
        public ECarSensorType Type { get; set; }
        public bool MainZoneOn { get; set; }
        public bool WarningZoneOn { get; set; }
        public double MainZoneValue { get; set; }
        public double EngineTurnOnValue { get; set; }
        public double WarningZoneValue { get; set; }

        /// <summary>
        /// Copies all six properties, so the clone is a separate object that is still Equal to the
        /// original.
        /// </summary>
        public object Clone()
        {
            return new Sensor
            {
                Type = this.Type,
                MainZoneOn = this.MainZoneOn,
                WarningZoneOn = this.WarningZoneOn,
                MainZoneValue = this.MainZoneValue,
                WarningZoneValue = this.WarningZoneValue,
                EngineTurnOnValue = this.EngineTurnOnValue,
            };
        }

        public override bool Equals(object obj)
        {
            if (obj == null) {
                return false;
            }
            else if (this == obj) {
                // Both references point to the same object, so it is equal without any field
                // comparison.
                return true;
            }

            // Because Sensor is sealed, this cast succeeds only for an actual Sensor.
            var sensor = obj as Sensor;
            if (sensor == null) {
                return false;
            }

            return
                Type == sensor.Type &&
                MainZoneOn == sensor.MainZoneOn &&
                WarningZoneOn == sensor.WarningZoneOn &&
                MainZoneValue == sensor.MainZoneValue &&
                WarningZoneValue == sensor.WarningZoneValue &&
                EngineTurnOnValue == sensor.EngineTurnOnValue;
        }

        /// <summary>
        /// XORs the hash of every field that Equals compares, so equal sensors hash equally. Every
        /// property is settable, so changing one while the sensor is a dictionary key or a member
        /// of a hash set changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Type.GetHashCode() ^ MainZoneOn.GetHashCode() ^ WarningZoneOn.GetHashCode() ^ MainZoneValue.GetHashCode() ^ WarningZoneValue.GetHashCode() ^ EngineTurnOnValue.GetHashCode();
        }
    }
}
