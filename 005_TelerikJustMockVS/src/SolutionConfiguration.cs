/*
 * Keeps a per-solution nullable "don't show again" flag in an XML file that sits beside the
 * solution. The constructor loads that file if it exists and is non-empty, or else starts from a
 * blank configuration, then defaults a null flag to false. Setting the flag to a new value writes
 * the whole configuration back to disk at once.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace Telerik.JustMock.VS
{
  public class SolutionConfiguration
  {
    [Serializable]
    public class Configuration
    { 
        [XmlElement(IsNullable = true)]
        public bool? DontShowAgainInSolution { get; set; }

      public void Save(string fileName)
      {
        // A null or empty path skips the write without an error.
        if (String.IsNullOrEmpty(fileName))
        {
          return;
        }

        XmlSerializer xmlSerializer = new XmlSerializer(typeof(Configuration));

        // FileMode.Create truncates an existing file, so each save replaces its earlier contents.
        using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
        {
          using (XmlWriter stream = XmlWriter.Create(fileStream))
          {
            xmlSerializer.Serialize(stream, this);
          }
        }
      }
    }

    public static readonly string SettingsFileExtension = ".jmconfig";
    private readonly string settingsFile;
    private readonly Configuration config;

    public SolutionConfiguration(string solutionPath)
    {
      // For example, C:\src\App.sln becomes C:\src\App.jmconfig.
      settingsFile = Path.ChangeExtension(solutionPath, SettingsFileExtension);
      config = CreateNew(SettingsFile);


      // The flag changes from null here, so the setter saves and creates the settings file on
      // first load.
      if (DontShowAgainInSolution == null)
        DontShowAgainInSolution = false;
    }

   public bool? DontShowAgainInSolution 
   {
     get { return config.DontShowAgainInSolution; }
     set 
     {
         bool? v = config.DontShowAgainInSolution;
         // Equal values skip the save, so repeated assignments do not rewrite the file.
         if (v != value)
         {
             config.DontShowAgainInSolution = value;
             Save();
         }
     }
   }

    public string SettingsFile
    {
      get
      {
        return settingsFile;
      }
    }

    // Persist the configuration values to disk
    private void Save()
    {
      // Save the configuration
      if ((settingsFile != null) && (config != null))

      {
        config.Save(SettingsFile);
      }
    }

    private static Configuration CreateNew(string fileName)
    {
      if (!File.Exists(fileName))
      {
        return new Configuration(); 
      }

      var serializer = new XmlSerializer(typeof(Configuration));      
         
      using (FileStream fileStream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read))
      {
        // An empty file yields a fresh configuration rather than a deserialization error.
        if (fileStream.Length > 0)
        {
          using (XmlReader stream = XmlReader.Create(fileStream))
          {
            return ((Configuration)serializer.Deserialize(stream));
          }
        }
      }

      return new Configuration();
    }
  }
}
