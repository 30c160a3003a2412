/*
 * Keeps per-property validation messages for a view model and exposes them through
 * INotifyDataErrorInfo, so WPF bindings can show them. Subclasses implement ValidateProperty,
 * which fills the error map through ClearValidationErrors and AddValidationError and then calls
 * RaiseErrorsChanged. RaisePropertyChanged runs that validation before it notifies listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace SecurOsGuiHost.Config.ViewModels
{
    public abstract class BaseViewModelWithValidation : BaseViewModel, IValidatable, INotifyDataErrorInfo
    {
        /// <summary>
        /// A key exists only for a property with at least one message: AddValidationError creates
        /// an entry with its first message, and the clear methods remove whole entries, so having a
        /// key means the property has errors.
        /// </summary>
        private readonly Dictionary<string, List<string>> _validationErrorMap = new Dictionary<string, List<string>>();
        
        /// <summary>
        /// A null or empty name returns the messages of every property in one flat sequence; an
        /// unknown name returns an empty sequence rather than null.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return _validationErrorMap.Values.SelectMany(x => x);

            return _validationErrorMap.TryGetValue(propertyName, out var res) ? res : Enumerable.Empty<string>();
        }
            
        public abstract void ValidateAll();
        protected abstract void ValidateProperty(string propertyName);

        /// <summary>
        /// Структура для обработки ошибок при биндинге данных
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public virtual bool HasErrors => _validationErrorMap.Any(x => x.Value.Count > 0);

        public bool PropertyHasErrors(string propertyName)
        {
            return _validationErrorMap.ContainsKey(propertyName);
        }

        protected void ClearValidationErrors()
        {
            _validationErrorMap.Clear();
        }

        protected void ClearValidationErrors(string propertyName)
        {
            _validationErrorMap.Remove(propertyName);
        }

        protected void AddValidationError(string propertyName, string errorMessage)
        {
            if (_validationErrorMap.TryGetValue(propertyName, out var collection))
                collection.Add(errorMessage);
            else
                _validationErrorMap[propertyName] = new List<string> { errorMessage };
        }

        protected void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Validation runs first, so listeners told about HasErrors and then about the property
        /// itself already see the updated error map.
        /// </summary>
        protected override void RaisePropertyChanged(string propertyName)
        {
            ValidateProperty(propertyName);
            base.RaisePropertyChanged(nameof(HasErrors));
            base.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// Returns true if any listed name has an entry in the map, that is, any recorded error; a
        /// null list gives false.
        /// </summary>
        protected bool CheckErrors(List<string> properties)
        {
            if (properties is null)
                return false;

            return properties.Any(x => _validationErrorMap.TryGetValue(x, out var res));
        }
    }
}
