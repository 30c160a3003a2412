/*
 * Duration held as a count of seconds or minutes that can print itself with a unit, convert to
 * seconds and be ordered by total seconds. FromSecond picks minutes whenever there is at least one
 * whole minute, so any leftover seconds are dropped. Types other than Sec and Min print with no
 * unit and count as zero seconds.
 */
using System;
using System.Linq;

namespace SecurOsGuiHost.Config.Models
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

        public string Info
        {
            // For example, Min with 5 gives "5 мин".
            get => $"{Value} {GetDimension()}";
        }

        public string GetDimension()
        {
            switch (Type)
            {
                case TimeIntervalType.Sec:
                    return ("сек");                   
                case TimeIntervalType.Min:
                    return ("мин");                    
                default:
                    return string.Empty;                    
            }
        }

        public int ToSecond()
        {
            switch (Type)
            {
                case TimeIntervalType.Sec:
                    return Value;
                case TimeIntervalType.Min:
                    return (Value * 60);
            }

            // Reached for any type other than Sec or Min.
            return 0;
        }

        public static TimeInterval FromSecond(int sec)
        {
            if (sec < 0)
                throw new Exception("Некорректное значение параметра при создани класса TimeInterval");

            // Integer division: 90 gives 1 minute and loses 30 seconds, 59 gives 59 seconds, and 0
            // gives 0 seconds.
            if (sec / 60 > 0)
                return new TimeInterval(TimeIntervalType.Min, sec / 60);
            else
                return new TimeInterval(TimeIntervalType.Sec, sec);
        }

        public int CompareTo(object obj)
        {
            // Null or a non-TimeInterval sorts before this one.
            if (obj == null || !(obj is TimeInterval))
                return 1;

            var val = (obj as TimeInterval);

            if (ToSecond() > val.ToSecond())
                return 1;
            else if (ToSecond() == val.ToSecond())
                return 0;
            else
                return -1;
        }
    }
}
