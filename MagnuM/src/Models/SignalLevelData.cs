/*
 * Immutable value holding a Begin to End range and a byte value. The constructor rejects an end
 * below the begin, while an equal begin and end is allowed.
 */
using System;

namespace MagnuM.Models
{
    public struct SignalLevelData
    {
        private readonly ushort _begin;
        private readonly ushort _end;
        private readonly byte _val;

        public SignalLevelData(ushort begin, ushort end, byte val)
        {
            // For example, begin 10 and end 5 throw here, while default(SignalLevelData) skips the
            // constructor and yields 0, 0, 0.
            if (end < begin)
            {
                throw new ArgumentException("end can't be less than begin");
            }

            _begin = begin;
            _end = end;
            _val = val;
        }

        public ushort Begin { get { return _begin; } }
        public ushort End { get { return _end; } }
        public Byte Value { get { return _val; } }
    }
}
