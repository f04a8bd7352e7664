// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: NotificationObject.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.ViewModel
{
    /// <summary>
    /// Base of view models: raises <see cref="PropertyChanged"/> by name or by a property expression.
    /// </summary>
    [Serializable]
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            if (propertyNames == null) throw new ArgumentNullException(nameof(propertyNames));

            foreach (var name in propertyNames)
            {
                this.RaisePropertyChanged(name);
            }
        }

        /// <summary>
        /// Raises the event for the property the expression reads, e.g. <c>() => Name</c>.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null) throw new ArgumentNullException(nameof(propertyExpression));

            var member = propertyExpression.Body as MemberExpression;
            var property = member?.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The expression does not read a property.", nameof(propertyExpression));
            }

            this.RaisePropertyChanged(property.Name);
        }
    }
}
