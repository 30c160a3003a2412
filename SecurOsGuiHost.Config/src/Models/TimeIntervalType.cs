namespace SecurOsGuiHost.Config.Models
{
    // Одиниці виміру інтервалу
    public enum TimeIntervalType
    {
        /// <summary>
        /// Sec is 0 and so is the default unit, and inserting a member before Min changes its
        /// value.
        /// </summary>
        Sec,   // Ts
        Min    // Tm
    }
}
