/*
 * Parses a string into enum T by member name, ignoring case.
 */
using System;

namespace MagnuM.Extensions
{
    public static class StringToEnum
    {
        public static T ToEnum<T>(this string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
