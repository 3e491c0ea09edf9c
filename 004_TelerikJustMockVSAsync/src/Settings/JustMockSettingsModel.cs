/*
 * Holds JustMock's five boolean options: four per-process profiler settings and one common
 * mock-generation setting. Their attributes drive both the options display and BaseSettingsModel's
 * registry load and save. Each setter reports a real change to the optional static OptionsTracker.
 * The constructor first assigns every option its default through those setters. Because the
 * backing fields start false, true defaults count as changes and are reported, while false
 * defaults are not. A later Load reports only values that differ again.
 */
namespace Telerik.JustMock.VS.Async.Settings
{
    using Helpers;
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using Telerik.JustMock.VS.Tracking;

    public class JustMockSettingsModel : BaseSettingsModel<JustMockSettingsModel>
    {
        /// <summary>
        /// The tracker is static and shared by every instance. When it is null, changes are stored
        /// but not reported.
        /// </summary>
        public static IOptionsTracker OptionsTracker { get; set; }

        private bool asyncContextResolutionEnabled;
        private bool automaticMockResetEnabled;
        private bool dllImportInstrumenationEnabled;
        private bool onDemandInstrumenationEnabled;
        private bool mockGenerationRulesEnabled;

        public JustMockSettingsModel()
        {
            LoadOptionPropertiesDefaults();
        }

        /// <summary>
        /// The category must match a key in BaseSettingsModel's loader and saver tables, and the
        /// bool default selects the bool entry. A mismatch makes Load and Save stop silently at
        /// this option.
        /// </summary>
        [Category("Profiler Runtime Options")]
        [DisplayName("Asynchronous Test Context Resolution Enabled")]
        [Description("Controls the test context resolution in asynchronous test methods. It is safe to be disabled when the test project contains only synchronous test methods.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool AsyncContextResolutionEnabled
        {
            get
            {
                return asyncContextResolutionEnabled;
            }

            set
            {
                // Only a real change is stored and tracked, so assigning the same value again, as
                // Load may do, reports nothing.
                if (asyncContextResolutionEnabled != value)
                {
                    asyncContextResolutionEnabled = value;
                    TrackOption(nameof(AsyncContextResolutionEnabled), value.ToString());
                }
            }
        }

        [Category("Profiler Runtime Options")]
        [DisplayName("Automatic Mock Repository Cleanup Enabled")]
        [Description("Advanced (elevated) mocking requires cleanup depending on the lifetime of the mocks used. If enabled, this reset will be performed automatically by the framework, otherwise - requires manual cleanup inside the test code.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool AutomaticMockResetEnabled
        {
            get
            {
                return automaticMockResetEnabled;
            }

            set
            {
                if (automaticMockResetEnabled != value)
                {
                    automaticMockResetEnabled = value;
                    TrackOption(nameof(AutomaticMockResetEnabled), value.ToString());
                }
            }
        }

        [Category("Profiler Runtime Options")]
        [DisplayName("DllImport Methods Instrumentation Enabled")]
        [Description("Controls whether DllImport method calls will be intercepted or not. Can be safely disabled if the test project does not target to test such methods.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool DllImportInstrumenationEnabled
        {
            get
            {
                return dllImportInstrumenationEnabled;
            }

            set
            {
                if (dllImportInstrumenationEnabled != value)
                {
                    dllImportInstrumenationEnabled = value;
                    TrackOption(nameof(DllImportInstrumenationEnabled), value.ToString());
                }
            }
        }

        /// <summary>
        /// A false default equals the field's initial value, so the constructor's default pass
        /// reports nothing for this option.
        /// </summary>
        [Category("Profiler Runtime Options")]
        [DisplayName("On Demand Instrumentation Enabled (Beta)")]
        [Description("Controls how the method calls will be intercepted. If enabled, the interception goes through mocking API and applied just on the desired methods, otherwise - performed for each method unconditionally. This feature is still in Beta.")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool OnDemandInstrumenationEnabled
        {
            get
            {
                return onDemandInstrumenationEnabled;
            }

            set
            {
                if (onDemandInstrumenationEnabled != value)
                {
                    onDemandInstrumenationEnabled = value;
                    TrackOption(nameof(OnDemandInstrumenationEnabled), value.ToString());
                }
            }
        }

        /// <summary>
        /// Because of its category, this option is read and written through the common registry
        /// helpers rather than the per-process ones.
        /// </summary>
        [Category("Mock Generation Options")]
        [DisplayName("Mock Generation Rules Enabled")]
        [Description("Controls whether mock generation hints are enabled via 'Quick Actions' or not. A restart of the Visual Studio is required to take effect.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool MockGenerationRulesEnabled
        {
            get
            {
                return mockGenerationRulesEnabled;
            }

            set
            {
                if (mockGenerationRulesEnabled != value)
                {
                    mockGenerationRulesEnabled = value;
                    TrackOption(nameof(MockGenerationRulesEnabled), value.ToString());
                }
            }
        }

        /// <summary>
        /// The setter has already stored the new value. Tracker exceptions are swallowed so they
        /// never escape the setter, and the value arrives as bool.ToString(), that is "True" or
        /// "False".
        /// </summary>
        private void TrackOption(string optionName, string value)
        {
            if (OptionsTracker != null)
            {
                try
                {
                    OptionsTracker.TrackOption(optionName, value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Gives each option its attribute default at construction, so an instance built with new()
        /// has values before Load runs. Any failure stops the loop at that option and is swallowed.
        /// </summary>
        private void LoadOptionPropertiesDefaults()
        {
            try
            {
                foreach (var option in GetOptionProperties())
                {
                    var defaultValue = (option.GetCustomAttribute(typeof(DefaultValueAttribute)) as DefaultValueAttribute).DefaultValue;

                    // SetValue goes through the public setter, so each default of true is also
                    // passed to the tracker.
                    option.SetValue(this, defaultValue);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
