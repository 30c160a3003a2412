/*
 * A four-state progress value. Non is 0, so it is the default.
 */
namespace SecurOsGuiHost.Config.ViewModels
{
    public enum ActionProgress { Non, Running, Completed, Error }
}
