/*
 * Requires a ValidateAll method and a read-only HasErrors flag from implementers.
 */
namespace SecurOsGuiHost.Config.ViewModels
{
    public interface IValidatable
    {
        void ValidateAll();
        bool HasErrors { get; }
    }
}
