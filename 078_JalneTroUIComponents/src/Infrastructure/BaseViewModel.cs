using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// Base of the view models: property setters that report whether the value changed, per-property
	/// validation feeding <see cref="IsValid"/>, and reactions to property changes.
	/// </summary>
	public abstract class BaseViewModel : NotificationObject, IDataErrorInfo
	{
		private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
		private bool _lastIsValid = true;

		/// <summary>
		/// Sets the field and raises PropertyChanged; an equal value changes nothing and returns
		/// false. With a validation the new value is validated under the property's name.
		/// </summary>
		protected bool RaisePropertyChanged<T>(ref T field, T value, [CallerMemberName] string propertyName = null, Func<T, string> validation = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return false;
			}

			field = value;
			if (validation != null)
			{
				Validate(value, validation, propertyName);
			}

			RaisePropertyChanged(propertyName);
			return true;
		}

		/// <summary>
		/// The validation returns an error text; null or empty means the value is valid.
		/// </summary>
		protected void Validate<T>(T value, Func<T, string> validation, string propertyName)
		{
			var error = validation(value);
			var before = this[propertyName];
			if (string.IsNullOrEmpty(error))
			{
				_errors.Remove(propertyName);
			}
			else
			{
				_errors[propertyName] = error;
			}

			if (before != this[propertyName])
			{
				RaisePropertyChanged(nameof(Error));
			}

			UpdateIsValid();
		}

		/// <summary>
		/// The error of the property; empty when it is valid.
		/// </summary>
		public string this[string propertyName] => _errors.TryGetValue(propertyName, out var error) ? error : string.Empty;

		/// <summary>
		/// The view model's own errors as one text; empty when there are none.
		/// </summary>
		public string Error => GetOverallError(_errors.ToArray());

		protected virtual string GetOverallError(IEnumerable<KeyValuePair<string, string>> errors)
		{
			return errors.Any() ? Localization.Resource.BaseViewModel_OverallDefaultError : string.Empty;
		}

		public virtual bool IsValid => _errors.Count == 0;

		/// <summary>
		/// Raises IsValid when it differs from what was last announced.
		/// </summary>
		protected void UpdateIsValid()
		{
			var isValid = IsValid;
			if (isValid != _lastIsValid)
			{
				_lastIsValid = isValid;
				RaisePropertyChanged(nameof(IsValid));
			}
		}

		/// <summary>
		/// Runs the reaction after every change of the named property.
		/// </summary>
		public void React(string propertyName, Action reaction)
		{
			PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == propertyName)
				{
					reaction();
				}
			};
		}

		/// <summary>
		/// Announces the property again, e.g. a computed one.
		/// </summary>
		public virtual void Refresh(string propertyName)
		{
			RaisePropertyChanged(propertyName);
		}
	}
}
