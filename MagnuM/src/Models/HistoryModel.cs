/*
 * A history entry with a type, a description type and an optional date. HasDate is true exactly
 * when Date holds a value.
 */
using System;
using MagnuM.Enums;

namespace MagnuM.Models
{
    public class HistoryModel
    {
        public bool HasDate
        {
            get { return Date.HasValue; }
        }

        public EHistoryType Type { get; set; }
        public EHistoryDescriptionType DescriptionType { get; set; }
        public DateTime? Date { get; set; }
    }
}
