/*
 * Tells whether a stored window is a live view or an archive view.
 */
namespace SecurOs.Common
{
    public enum StoredWindowType
    {
        Live = 0,
        Archive = 1,
    }
}
