/*
 * Classifies device models into old systems, new systems without GPS and new systems with GPS, and
 * maps each class to the sensor types it supports and the character each type is encoded as. The
 * three classification sets share no model, so the sensor lookup gives the same result whatever
 * order they are tested in. The SMART and i series sets cut across that split and are only used
 * for membership tests.
 */
using System;
using System.Collections.Generic;

namespace MagnuM.Enums
{
    public static class EModelSystemExtensions
    {
        private static readonly ISet<EModelSystem> OLD_SYSYTEMS_SET = new HashSet<EModelSystem>
        {
            EModelSystem.MH830,
            EModelSystem.MH840,
            EModelSystem.MH845,
            EModelSystem.MH860,
            EModelSystem.MH880
        };

        private static readonly ISet<EModelSystem> NEW_SYSTEMS_WIHOUT_GPS_SET = new HashSet<EModelSystem>
        {
            EModelSystem.M10,
            EModelSystem.M20,
            EModelSystem.S10,
            EModelSystem.S20,
        };

        private static readonly ISet<EModelSystem> NEW_SYSTEMS_WITH_GPS_SET = new HashSet<EModelSystem>
        {
            EModelSystem.S40,
            EModelSystem.S80,
            EModelSystem.iL10,
            EModelSystem.iL20,
            EModelSystem.iX10,
            EModelSystem.iX20,
            EModelSystem.iS40,
            EModelSystem.iS80
        };
        
        /// <summary>
        /// Spans both new-system sets: M10 to S20 have no GPS, while S40 and S80 do.
        /// </summary>
        private static readonly ISet<EModelSystem> SMARTSeries = new HashSet<EModelSystem>
        {
            EModelSystem.M10,
            EModelSystem.M20,
            EModelSystem.S10,
            EModelSystem.S20,
            EModelSystem.S40,
            EModelSystem.S80,
        };
        
        /// <summary>
        /// Every member is also in the with-GPS set.
        /// </summary>
        private static readonly ISet<EModelSystem> ISeries = new HashSet<EModelSystem>
        {
            EModelSystem.iL10,
            EModelSystem.iL20,
            EModelSystem.iX10,
            EModelSystem.iX20,
            EModelSystem.iS40,
            EModelSystem.iS80
        };
        
        
        /// <summary>
        /// Only old systems have a Movement entry, and here Motion is encoded as 'm', the character
        /// new systems use for Dimension.
        /// </summary>
        private static readonly IDictionary<ECarSensorType, char> OLD_SYSYTEMS_SENSOR_TYPES =
            new Dictionary<ECarSensorType, char>
            {
                { ECarSensorType.Hit, 's' },
                { ECarSensorType.Incline, 'd' },
                { ECarSensorType.Movement, 'a' },
                { ECarSensorType.Motion, 'm' },
                { ECarSensorType.Additional, 'z' },
            };

        private static readonly IDictionary<ECarSensorType, char> NEW_SYSTEMS_WITHOUT_GPS_SENSOR_TYPES =
            new Dictionary<ECarSensorType, char>
            {
                { ECarSensorType.Hit, 's' },
                { ECarSensorType.Incline, 't' },
                { ECarSensorType.Dimension, 'm' },
                { ECarSensorType.Additional, 'z' }
            };

        /// <summary>
        /// Same as the table without GPS plus Motion as 'g'.
        /// </summary>
        private static readonly IDictionary<ECarSensorType, char> NEW_SYSTEMS_WITH_GPS_SENSOR_TYPES =
            new Dictionary<ECarSensorType, char>
            {
                { ECarSensorType.Hit, 's' },
                { ECarSensorType.Incline, 't' },
                { ECarSensorType.Motion, 'g' },
                { ECarSensorType.Dimension, 'm' },
                { ECarSensorType.Additional, 'z' }
            };

        public static bool IsOldSystem(this EModelSystem model) => OLD_SYSYTEMS_SET.Contains(model);

        public static bool NewGpsSensorEnabled(this EModelSystem model) => NEW_SYSTEMS_WITH_GPS_SET.Contains(model);
        public static bool IsSmartSystemSeries(this EModelSystem model) => SMARTSeries.Contains(model);                   
        public static bool IsISystemSeries(this EModelSystem model) => ISeries.Contains(model);                           
                      

        /// <summary>
        /// Returns the shared static table rather than a copy, so a caller that changes it changes
        /// it for every model of that class; a model in none of the three sets gives null.
        /// </summary>
        public static IDictionary<ECarSensorType, char> GetAvailableSensorTypeChars(this EModelSystem model)
        {
            if (OLD_SYSYTEMS_SET.Contains(model))
            {
                return OLD_SYSYTEMS_SENSOR_TYPES;
            }
            if (NEW_SYSTEMS_WIHOUT_GPS_SET.Contains(model))
            {
                return NEW_SYSTEMS_WITHOUT_GPS_SENSOR_TYPES;
            }
            if (NEW_SYSTEMS_WITH_GPS_SET.Contains(model))
            {
                return NEW_SYSTEMS_WITH_GPS_SENSOR_TYPES;
            }
            return null;
        }

        /// <summary>
        /// Null for an unclassified model, because the null-conditional skips Keys.
        /// </summary>
        public static IEnumerable<ECarSensorType> GetAvailableSensorTypes(this EModelSystem model) 
            => GetAvailableSensorTypeChars(model)?.Keys;

        /// <summary>
        /// For example, S40 with Motion gives 'g', while S10 with Motion throws
        /// KeyNotFoundException from the indexer because its table has no Motion entry.
        /// </summary>
        public static char GetSensorTypeChar(this EModelSystem model, ECarSensorType sensorType)
        {
            var allTypesChars = GetAvailableSensorTypeChars(model);
            if (allTypesChars == null)
            {
                throw new InvalidOperationException("unknown model " + model);
            }
            return allTypesChars[sensorType];
        }


        /// <summary>
        /// Only two of the old models are listed.
        /// </summary>
        public static bool CannotStartEngine(this EModelSystem model) =>
            model == EModelSystem.MH830 || model == EModelSystem.MH860;
    }
}
