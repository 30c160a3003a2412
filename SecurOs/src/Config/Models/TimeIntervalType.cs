/*
 * Unit for a time interval: 0 means seconds, 1 means minutes.
 */
namespace SecurOs.Config.Models
{
    public enum TimeIntervalType
    {
        Sec = 0,
        Min = 1,
    }
}
