/*
 * Keeps a list of messages per property name and raises ErrorsChanged each time one property's
 * messages grow or are cleared. HasErrors is true while any name has a list.
 */
using System.Collections;
using System.ComponentModel;

namespace Logic.Models
{
    /// <summary>
    /// Errors per property for the WPF bindings (INotifyDataErrorInfo).
    /// </summary>
    public class ValidatableModel : INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _errors = new();

        public bool HasErrors => _errors.Count > 0;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            // A null name, or a name with no errors, gives an empty sequence. Otherwise the stored
            // list itself is returned, not a copy.
            return propertyName != null && _errors.TryGetValue(propertyName, out var errors) ? errors : Enumerable.Empty<string>();
        }

        public void AddError(string propertyName, string error)
        {
            // The same message added twice is kept twice. A null propertyName makes the dictionary
            // throw ArgumentNullException.
            if (!_errors.TryGetValue(propertyName, out var errors))
                _errors[propertyName] = errors = new List<string>();
            errors.Add(error);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public void ClearAllErrors()
        {
            // Names are copied before Clear so each formerly failing property can still be
            // announced. Handlers see no errors by then.
            var properties = _errors.Keys.ToList();
            _errors.Clear();
            foreach (var property in properties)
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(property));
        }
    }
}
