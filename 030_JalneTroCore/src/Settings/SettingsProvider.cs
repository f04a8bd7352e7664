using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace JalneTro.Core.Settings
{
    /// <summary>
    /// Reads and writes settings classes through an <see cref="ISettingsStorage"/>. Every public
    /// read/write property is one setting, stored as a string under the property name; the class
    /// name is the storage key. A property without a stored value gets its [DefaultValue].
    /// </summary>
    public class SettingsProvider : ISettingsProvider
    {
        private readonly ISettingsStorage _storage;
        private readonly Dictionary<Type, object> _cache = new Dictionary<Type, object>();

        public SettingsProvider(ISettingsStorage storage)
        {
            _storage = storage;
        }

        /// <summary>
        /// Returns the cached instance unless a fresh copy is asked for; a fresh copy replaces the
        /// cached one.
        /// </summary>
        public T GetSettings<T>(bool freshCopy = false) where T : new()
        {
            lock (_cache)
            {
                if (!freshCopy && _cache.TryGetValue(typeof(T), out var cached))
                {
                    return (T)cached;
                }

                var stored = _storage.Load(typeof(T).Name) ?? new Dictionary<string, string>();
                var settings = new T();
                foreach (var descriptor in ReadSettingMetadata<T>())
                {
                    descriptor.Write(settings, stored.TryGetValue(descriptor.Key, out var text)
                        ? ConvertFromString(text, descriptor.UnderlyingType)
                        : descriptor.DefaultValue);
                }

                _cache[typeof(T)] = settings;
                return settings;
            }
        }

        public void SaveSettings<T>(T settings)
        {
            var values = new Dictionary<string, string>();
            foreach (var descriptor in ReadSettingMetadata(typeof(T)))
            {
                var value = descriptor.ReadValue(settings);
                if (value != null)
                {
                    values[descriptor.Key] = ConvertToString(value);
                }
            }

            _storage.Save(typeof(T).Name, values);
            lock (_cache)
            {
                _cache[typeof(T)] = settings;
            }
        }

        public IEnumerable<SettingDescriptor> ReadSettingMetadata<T>()
        {
            return ReadSettingMetadata(typeof(T));
        }

        public IEnumerable<SettingDescriptor> ReadSettingMetadata(Type settingsType)
        {
            return settingsType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Select(p => new SettingDescriptor(p));
        }

        public T ResetToDefaults<T>() where T : new()
        {
            var settings = new T();
            foreach (var descriptor in ReadSettingMetadata<T>())
            {
                descriptor.Write(settings, descriptor.DefaultValue);
            }

            SaveSettings(settings);
            return settings;
        }

        private string ConvertToString(object value)
        {
            if (value is System.Collections.IList list && !(value is Array))
            {
                return _storage.SerializeList(list.Cast<object>().Select(ConvertToString).ToList());
            }

            return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        /// <summary>
        /// Lists (List&lt;string&gt;, List&lt;int&gt;, ...) are stored through SerializeList; everything
        /// else through the type's converter, culture-invariant. A value that does not convert
        /// gives the type's default.
        /// </summary>
        private object ConvertFromString(string text, Type type)
        {
            try
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var itemType = type.GetGenericArguments()[0];
                    var list = (System.Collections.IList)Activator.CreateInstance(type);
                    foreach (var item in _storage.DeserializeList(text) ?? new List<string>())
                    {
                        list.Add(ConvertFromString(item, itemType));
                    }
                    return list;
                }

                var targetType = Nullable.GetUnderlyingType(type) ?? type;
                return TypeDescriptor.GetConverter(targetType).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        /// <summary>
        /// One setting: the property, its key and its default.
        /// </summary>
        public class SettingDescriptor
        {
            private readonly PropertyInfo _property;

            public SettingDescriptor(PropertyInfo property)
            {
                _property = property;
                var defaultValue = property.GetCustomAttribute<DefaultValueAttribute>();
                DefaultValue = defaultValue != null
                    ? defaultValue.Value
                    : (property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
                Description = property.GetCustomAttribute<DescriptionAttribute>()?.Description ?? string.Empty;
            }

            public string Key => _property.Name;

            public object DefaultValue { get; }

            public string Description { get; }

            public Type UnderlyingType => _property.PropertyType;

            public object ReadValue(object settings)
            {
                return _property.GetValue(settings, null);
            }

            /// <summary>
            /// A default given in another type than the property's (an int for a double) is
            /// converted first.
            /// </summary>
            public void Write(object settings, object value)
            {
                if (value != null && !UnderlyingType.IsInstanceOfType(value))
                {
                    var targetType = Nullable.GetUnderlyingType(UnderlyingType) ?? UnderlyingType;
                    value = targetType.IsEnum ? Enum.ToObject(targetType, value) : Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
                }

                _property.SetValue(settings, value, null);
            }
        }
    }
}
