/*
 * Holds a duration as a count of seconds or minutes, formats it with a unit label, converts it to
 * seconds and orders instances by that second count.
 */
using System;

namespace SecurOs.Config.Models
{
    public class TimeInterval : IComparable
    {
        public TimeInterval(TimeIntervalType type, int interval)
        {
            Type = type;
            Value = interval;
        }

        public TimeIntervalType Type { get; set; }

        public int Value { get; set; }

        public string Info => Value + " " + GetDimension();

        public string GetDimension()
        {
            switch (Type)
            {
                case TimeIntervalType.Sec:
                    return "сек";
                case TimeIntervalType.Min:
                    return "мин";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A type other than Sec or Min counts as 0 seconds.
        /// </summary>
        public int ToSecond()
        {
            switch (Type)
            {
                case TimeIntervalType.Sec:
                    return Value;
                case TimeIntervalType.Min:
                    return Value * 60;
            }
            return 0;
        }

        /// <summary>
        /// Chooses minutes whenever sec is at least 60 and drops the remainder, so 90 gives 1
        /// minute, which ToSecond turns back into 60. Negative input throws.
        /// </summary>
        public static TimeInterval FromSecond(int sec)
        {
            if (sec < 0)
                throw new Exception("Некорректное значение параметра при создани класса TimeInterval");
            if (sec / 60 > 0)
                return new TimeInterval(TimeIntervalType.Min, sec / 60);

            return new TimeInterval(TimeIntervalType.Sec, sec);
        }

        /// <summary>
        /// Compares by ToSecond, so 1 minute equals 60 seconds; null or a non-TimeInterval sorts
        /// below this instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null || !(obj is TimeInterval))
                return 1;
            var ti = obj as TimeInterval;
            if (ToSecond() > ti.ToSecond())
                return 1;
            if (ToSecond() == ti.ToSecond())
                return 0;
            return -1;
        }
    }
}
