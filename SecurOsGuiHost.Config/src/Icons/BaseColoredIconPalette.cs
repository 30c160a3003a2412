/*
 * Four palette slots, numbered 0 to 3 in declared order.
 */
namespace SecurOsGuiHost.Config.Icons
{
    public enum BaseColoredIconPalette
    {
        Main,
        FirstAccent,
        SecondAccent,
        ThirdAccent,
    }
}
