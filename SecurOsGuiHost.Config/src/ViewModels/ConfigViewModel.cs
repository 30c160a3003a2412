namespace SecurOsGuiHost.Config.ViewModels
{
    /// <summary>
    /// Корень окна конфигурации
    /// </summary>
    public class ConfigViewModel : BaseViewModel
    {
        private bool _editableBlockMode;

        /// <summary>
        /// Правка заблокирована: конфигурация открыта только для чтения
        /// </summary>
        public bool EditableBlockMode
        {
            get => _editableBlockMode;
            set
            {
                if (_editableBlockMode == value)
                    return;

                _editableBlockMode = value;
                OnPropertyChanged(nameof(EditableBlockMode));
            }
        }
    }
}
