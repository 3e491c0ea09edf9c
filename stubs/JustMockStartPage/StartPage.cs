// Stand-in for the maker's update and feedback page, which talks to the maker's servers. Its
// data classes are the real data contracts; Main says what it was asked and, for -feedback,
// reads the information file the IDE dumped. It contacts nothing.
using System;
using System.IO;
using System.Runtime.Serialization;
using Microsoft.Win32;

namespace JustMockStartPage
{
    [DataContract]
    public class VisualStudioAddinInfo
    {
        public VisualStudioAddinInfo(string name, bool connected)
        {
            this.Name = name;
            this.Connected = connected;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool Connected { get; set; }
    }

    [DataContract]
    public class VisualStudioInformation
    {
        public VisualStudioInformation(VisualStudioAddinInfo[] addins, string[] loadedExtensions)
        {
            this.Addins = addins;
            this.LoadedExtensions = loadedExtensions;
        }

        [DataMember]
        public VisualStudioAddinInfo[] Addins { get; set; }

        [DataMember]
        public string[] LoadedExtensions { get; set; }
    }

    public static class App
    {
        /// <summary>
        /// The page's own setting, AutoUpdateEnabled under HKCU\Software\Telerik\JustMock; off
        /// when absent.
        /// </summary>
        public static bool IsAutoUpdateEnabled
        {
            get
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Telerik\JustMock"))
                {
                    return key?.GetValue("AutoUpdateEnabled") is int value && value != 0;
                }
            }
        }

        public static int Main(string[] args)
        {
            Console.WriteLine("start page asked: " + string.Join(" ", args));
            if (Array.IndexOf(args, "-feedback") >= 0)
            {
                var file = Path.Combine(Path.GetTempPath(), "JustMockVisualStudioInformation.xml");
                using (var stream = File.OpenRead(file))
                {
                    var information = (VisualStudioInformation)new DataContractSerializer(typeof(VisualStudioInformation)).ReadObject(stream);
                    foreach (var addin in information.Addins)
                        Console.WriteLine("add-in: {0}{1}", addin.Name, addin.Connected ? " (connected)" : "");
                    foreach (var extension in information.LoadedExtensions)
                        Console.WriteLine("extension: " + extension);
                }
            }
            return 0;
        }
    }
}
