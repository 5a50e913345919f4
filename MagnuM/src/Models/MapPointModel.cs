/*
 * Mutable data for one point on a map track, holding its point type, map position, time and
 * optional duration. It also stores the readings taken there: main and spare power, satellite
 * count, fuel and speed. Every property only reads or writes its private backing field, with no
 * validation or change notification, so callers must supply consistent values themselves.
 */
using System;
using MagnuM.Enums;
using TK.CustomMap;

namespace MagnuM.Models
{
    public class MapPointModel
    {
        private EMapPointType _PointType;
        private Position _Position;
        private DateTime _time;
        /// <summary>
        /// Null means no duration was set, unlike Time, which reads as DateTime.MinValue if it is
        /// never assigned.
        /// </summary>
        private TimeSpan? _duration;
        private double _mainPower;
        private double _sparePower;
        private int _Satellites;
        private double _fuel;
        private double _speed;

        public EMapPointType PointType
        {
            get
            {
                return _PointType;
            }
            set
            {
                _PointType = value;
            }
        }

        public Position Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value;
            }
        }

        public DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
            }
        }

        public TimeSpan? Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }

        public double MainPower
        {
            get
            {
                return _mainPower;
            }
            set
            {
                _mainPower = value;
            }
        }

        public double SparePower
        {
            get
            {
                return _sparePower;
            }
            set
            {
                _sparePower = value;
            }
        }

        /// <summary>
        /// Int32 is the same type as int, and since the count is not range-checked, a negative
        /// value is stored as given.
        /// </summary>
        public Int32 Satellites
        {
            get
            {
                return _Satellites;
            }
            set
            {
                _Satellites = value;
            }
        }

        public double Fuel
        {
            get
            {
                return _fuel;
            }

            set
            {
                _fuel = value;
            }
        }

        public double Speed
        {
            get
            {
                return _speed;
            }

            set
            {
                _speed = value;
            }
        }
    }
}
