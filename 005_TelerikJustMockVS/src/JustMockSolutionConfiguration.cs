using System.IO;
using System.Xml.Serialization;

namespace Telerik.JustMock.VS
{
    /// <summary>
    /// The per-solution settings, kept in the solution's user options under SettingsKey.
    /// </summary>
    public class JustMockSolutionConfiguration
    {
        public const string SettingsKey = "JustMockSolutionConfiguration";

        /// <summary>
        /// One shared serializer, because creating an XmlSerializer builds code each time.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(SolutionConfiguration.Configuration));

        private readonly SolutionConfiguration.Configuration configuration;

        /// <summary>
        /// Starts with defaults; DontShowAgainInSolution stays null until set.
        /// </summary>
        public JustMockSolutionConfiguration()
            : this(new SolutionConfiguration.Configuration())
        {
        }

        private JustMockSolutionConfiguration(SolutionConfiguration.Configuration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Null means no choice has been made.
        /// </summary>
        public bool? DontShowAgainInSolution
        {
            get { return this.configuration.DontShowAgainInSolution; }
            set { this.configuration.DontShowAgainInSolution = value; }
        }

        public static JustMockSolutionConfiguration Load(Stream stream)
        {
            // Malformed XML throws InvalidOperationException.
            return new JustMockSolutionConfiguration((SolutionConfiguration.Configuration)Serializer.Deserialize(stream));
        }

        public void Save(Stream stream)
        {
            Serializer.Serialize(stream, this.configuration);
        }
    }
}
