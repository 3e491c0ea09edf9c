/*
 * Loads and saves a settings class's options through reflection, for subclasses that pass
 * themselves as T. An option is a public readable and writable property that carries both
 * CategoryAttribute and the namespace's own DefaultValueAttribute. Its category plus value type
 * select a registry loader or saver from two fixed tables. Create builds the subclass with new()
 * and then calls Load to overwrite its values from the registry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Telerik.JustMock.AddIn.VSIntegration;

namespace Telerik.JustMock.VS.Async.Settings
{
    public abstract class BaseSettingsModel<T> where T : BaseSettingsModel<T>, new()
    {
        /// <summary>
        /// The tables are keyed by (category, value type). Only bool options in the two listed
        /// categories have entries. Profiler options use per-process registry values and mock
        /// generation options use common ones.
        /// </summary>
        private static Dictionary<Tuple<string, Type>, Func<string, object, object>> propLoaders =
            new Dictionary<Tuple<string, Type>, Func<string, object, object>>()
            {
                { Tuple.Create("Profiler Runtime Options", typeof(bool)), (name, defaultValue) => RegistryHelper.GetPerProcessRegistryBoolValue(name, (bool)defaultValue) },
                { Tuple.Create("Mock Generation Options", typeof(bool)), (name, defaultValue) => RegistryHelper.GetCommonRegistryBoolValue(name, (bool)defaultValue) },
            };

        private static Dictionary<Tuple<string, Type>, Action<string, object>> propSavers =
            new Dictionary<Tuple<string, Type>, Action<string, object>>()
            {
                { Tuple.Create("Profiler Runtime Options", typeof(bool)),  (name, value) => RegistryHelper.SetPerProcessRegistryBoolValue(name, (bool)value) },
                { Tuple.Create("Mock Generation Options", typeof(bool)), (name, value) => RegistryHelper.SetCommonRegistryBoolValue(name, (bool)value) },
            };

        protected BaseSettingsModel()
        {
        }

        public static T Create()
        {
            var instance = new T();
            instance.Load();
            return instance;
        }

        public void Load()
        {
            try
            {
                foreach (var option in GetOptionProperties())
                {
                    // The attribute default serves both as the loader's fallback and as the source
                    // of the lookup type. A null default therefore throws on GetType.
                    var defaultValue = (option.GetCustomAttribute(typeof(DefaultValueAttribute)) as DefaultValueAttribute).DefaultValue;
                    var optionPropertyAttribute = option.GetCustomAttribute(typeof(CategoryAttribute)) as CategoryAttribute;

                    var optionPropertyType = defaultValue.GetType();
                    var lookUpKey = Tuple.Create(optionPropertyAttribute.Category, optionPropertyType);
                    // The NotSupportedException is swallowed by the catch below. Load therefore
                    // stops silently at this property, leaving it and any not yet visited
                    // unchanged.
                    if (!propLoaders.ContainsKey(lookUpKey))
                    {
                        throw new NotSupportedException($"Property loader for cataegory {lookUpKey.Item1} and type {lookUpKey.Item2} is not supported");
                    }

                    // For example, AsyncContextResolutionEnabled with default true is loaded by
                    // the per-process bool loader, called with its property name and true.
                    var loadedValue = propLoaders[lookUpKey](option.Name, defaultValue);
                    // SetValue runs the property's own setter, so any side effects there, such as
                    // change tracking, also happen on load.
                    option.SetValue(this, loadedValue);
                }
            }
            catch (Exception)
            {
            }
        }

        public void Save()
        {
            try
            {
                foreach (var option in GetOptionProperties())
                {
                    var currentValue = option.GetValue(this);
                    var optionPropertyAttribute = option.GetCustomAttribute(typeof(CategoryAttribute)) as CategoryAttribute;

                    // The lookup type comes from the current value, so a null value throws. As in
                    // Load, any failure ends the loop silently and options not yet visited go
                    // unsaved.
                    var currentValueType = currentValue.GetType();
                    var lookUpKey = Tuple.Create(optionPropertyAttribute.Category, currentValueType);
                    if (!propSavers.ContainsKey(lookUpKey))
                    {
                        throw new NotSupportedException($"Property saver for category {lookUpKey.Item1} and type {lookUpKey.Item2} is not supported");
                    }

                    propSavers[lookUpKey](option.Name, currentValue);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GetType() is the runtime type, so properties declared on the subclass are found even
        /// though this method lives in the base class.
        /// </summary>
        protected IEnumerable<PropertyInfo> GetOptionProperties()
        {
            return GetType().GetProperties().Where(p => p.PropertyType.IsPublic &&
                    p.CanWrite && p.CanRead &&
                    p.CustomAttributes.Where(attribute => attribute.AttributeType == typeof(CategoryAttribute)).Any() &&
                    p.CustomAttributes.Where(attribute => attribute.AttributeType == typeof(DefaultValueAttribute)).Any()
                );
        }
    }
}
