/*
 * Holds the fallback value of a settings option. BaseSettingsModel uses it as the registry default
 * and to choose the loader by type.
 */
using System;

namespace Telerik.JustMock.VS.Async.Settings
{
    class DefaultValueAttribute : Attribute
    {
        private object defaultVaue;

        public DefaultValueAttribute(object defaultVaue)
        {
            this.defaultVaue = defaultVaue;
        }

        public object DefaultValue { get { return defaultVaue; } }
    }
}
