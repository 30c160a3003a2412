/*
 * Implements INotifyPropertyChanged for view models, and lets a setter raise the event by passing
 * its own name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SecurOsGuiHost.Config.ViewModels
{
    /// <summary>
    /// Базовая модель представления с уведомлением об изменении свойств
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subclasses override this to react to every notification.
        /// </summary>
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// When called from a property setter with no argument, the compiler passes that property's
        /// name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
