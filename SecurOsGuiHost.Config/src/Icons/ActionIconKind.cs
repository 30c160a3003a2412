namespace SecurOsGuiHost.Config.Icons
{
    public enum ActionIconKind
    {
        /// <summary>
        /// None is 0, so a default or missing value maps to no icon.
        /// </summary>
        None = 0,

        // ── Загальні дії ─────────────────────────────────────────────
        Add,
        Sub,
        Save,
        Cancel,
        Edit,
        Check,
        Filter,
        Palette,
        Pause,
        Clear,

        // ── Панель логів ─────────────────────────────────────────────
        Autoscroll,
        TopMost,

        // ── Навігація / стрілки ──────────────────────────────────────
        ArrowTop,       // ↑ місце зупинки
        ArrowRight,     // → напрям проходу
        ArrowBottom,    // ↓ контрольна точка
        ArrowLeft,      // ← напрям руху
        Arrow,          // → універсальна
        HandMove,       // переміщення камери

        // ── Масштабування ────────────────────────────────────────────
        ZoomIn,         // приблизити
        ZoomOut,        // віддалити
        Perimeter,      // віддалити для огляду
        Polygon,        // масштабувати полігони
        Dot,            // опитати

        // ── Дії з пристроями ─────────────────────────────────────────
        Open,           // відкрити
        Refresh,        // реініціалізувати
        IncreaseSize,   // збільшити розміри
        DecreaseSize,   // зменшити розміри
        ExpandAll,      // розгорнути всі
        CollapseAll,    // згорнути всі
        StructureView,  // структура
        DevTypeView,    // за типом пристроїв
        Copy,           // копіювати
        CopyAsXml,      // копіювати як XML
        Search,         // пошук пристроїв
        Lock,           // заблокувати роботу
        Pass,           // пройти
        RemovePerson,   // зняти з контролю
        RemoveAllPersons, // зняти всіх з контролю
        Print,          // роздрукувати список кодів
    }
}
