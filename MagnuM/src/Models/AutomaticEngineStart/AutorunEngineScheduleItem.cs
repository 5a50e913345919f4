/*
 * One weekly autorun schedule entry, made of the weekday, the start time of day and the autorun
 * type.
 */
using System;
using MagnuM.Enums;

namespace MagnuM.Models.AutomaticEngineStart
{
    public sealed class AutorunEngineScheduleItem
    {
        public DayOfWeek WeekDay { get; set; }
        public TimeSpan StartTime { get; set; }
        public EAutorunType AutorunType { get; set; }
    }
}
