/*
 * Describes one chained profiler entry as a configuration element, keyed by its required name,
 * with product and bitness stored as attributes. Derived classes report whether the profiler is
 * linked and installed, and IsSupported is true unless overridden. The Is64Bit attribute decides
 * which registry view each registry delegate targets. Reads come from RegistryHelper, while writes
 * and deletes come from the elevated service locator's Instance, looked up on each property
 * access.
 */
using Microsoft.Win32;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace Telerik.JustMock.Configuration
{
    internal abstract class ChainedProfilerElement : ConfigurationElement, IKeyedElement, INotifyPropertyChanged, IChainedProfiler
    {
        [ConfigurationProperty("name", IsKey=true, IsRequired=true)]
        public string Name
        {
            get
            {
                // The indexer returns the stored attribute value, and the cast expects it to be a
                // string.
                return (string)this["name"];
            }
            set
            {
                this["name"] = value;
            }
        }

        [ConfigurationProperty("product", IsRequired=true)]
        public string Product
        {
            get
            {
                return (string)this["product"];
            }
            set
            {
                this["product"] = value;
            }
        }

        /// <summary>
        /// An absent attribute reads as false, so the 32-bit registry delegates below are chosen by
        /// default.
        /// </summary>
        [ConfigurationProperty("is64bit", DefaultValue = false)]
        public bool Is64Bit
        {
            get
            {
                return (bool)this["is64bit"];
            }
            set
            {
                this["is64bit"] = value;
            }
        }

        public virtual bool IsSupported
        {
            get
            {
                return true;
            }
        }

        public abstract bool IsLinked { get; set; }

        public abstract bool IsInstalled { get; }

        /// <summary>
        /// The explicit implementation makes Name the element's key, which matches IsKey on the
        /// "name" attribute.
        /// </summary>
        object IKeyedElement.Key
        {
            get
            {
                return this.Name;
            }
        }

        /// <summary>
        /// CallerMemberName fills propertyName automatically, so a call made inside a property
        /// named IsLinked passes "IsLinked".
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName]string propertyName="")
        {
            // Copying the event to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var handlers = this.PropertyChanged;
            if (handlers != null)
            {
                handlers(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal ReadRegistryStringAction ReadRegistryString
        {
            get
            {
                if (this.Is64Bit)
                    return RegistryHelper.ReadRegistryString64;
                else
                    return RegistryHelper.ReadRegistryString32;
            }
        }

        internal WriteRegistryStringAction WriteRegistryString
        {
            get
            {
                // Instance is read on every access, so a caller that keeps a returned delegate
                // stays bound to the instance that existed when it was fetched.
                if (this.Is64Bit)
                {
                    return JustMockElevatedServiceLocator.Instance.WriteRegistryString64;
                }
                else
                {
                    return JustMockElevatedServiceLocator.Instance.WriteRegistryString32;
                }   
            }
        }

        internal DeleteRegistryValueAction DeleteRegistryValue
        {
            get
            {
                if (this.Is64Bit)
                {
                    return JustMockElevatedServiceLocator.Instance.DeleteRegistryValue64;
                }
                else
                {
                    return JustMockElevatedServiceLocator.Instance.DeleteRegistryValue32;
                }
            }
        }

        internal DeleteRegistryKeyAction DeleteRegistryKey
        {
            get
            {
                if (this.Is64Bit)
                {
                    return JustMockElevatedServiceLocator.Instance.DeleteRegistryKey64;
                }
                else
                {
                    return JustMockElevatedServiceLocator.Instance.DeleteRegistryKey32;
                }
            }
        }
        
        /// <summary>
        /// The 32-bit and 64-bit variants share these signatures, so callers invoke whichever
        /// delegate is returned without checking bitness.
        /// </summary>
        internal delegate string ReadRegistryStringAction(RegistryHive hive, string key, string valueName);
        internal delegate bool WriteRegistryStringAction(RegistryHive hive, string key, string valueName, string value);
        internal delegate void DeleteRegistryValueAction(RegistryHive hive, string key, string valueName);
        internal delegate void DeleteRegistryKeyAction(RegistryHive hive, string key);
    }
}
