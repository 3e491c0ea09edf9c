/*
 * Opens the product help when the command runs. It looks up a local help viewer through the
 * registry and starts it on a help collection. If the key or its value is missing, or the launch
 * fails, it opens the online documentation page instead.
 */
using System;
using System.Diagnostics;
using System.Windows;

using EnvDTE80;
using Microsoft.Win32;
using Telerik.JustMock.AddIn;
using System.ComponentModel.Design;

namespace Telerik.JustMock.VS.Commands
{
    public class ShowDocumentationCommand : JustMockCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ShowDocumentationCommand"/> class.
        /// </summary>
        /// <param name="stateAddIn">An instance of <see cref="IStateAddIn"/>.</param>
        /// <param name="application">The application.</param>
        /// <param name="commandId">The command id.</param>
        public ShowDocumentationCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn, application, commandId)
        {
        }

        /// <summary>
        /// Called when this command is executed. By default this method invokes the Execute method.
        /// </summary>
        protected override void OnExecute()
        {
            // The App Paths key's default value holds the viewer's full executable path; when the
            // key does not exist, OpenSubKey yields null.
            using (RegistryKey localKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\dexplore.exe"))
            {
                if (localKey == null)
                {
                    this.NavigateToOnlineDocumentation();
                    return;
                }

                // GetValue with an empty name reads the key's default value, so a key that has no
                // default value also falls back to the online page.
                if (localKey.GetValue(string.Empty) == null)
                {
                    NavigateToOnlineDocumentation();
                    return;
                }

                string path = localKey.GetValue(string.Empty).ToString();

                try
                {
                    // Any failure to launch, such as a path that no longer exists, is caught below
                    // and sends the user online instead.
                    Process.Start(path, "/helpcol ms-help://TelerikJustMock");
                }
                catch (Exception)
                {
                    NavigateToOnlineDocumentation();
                }
            }
        }

        private void NavigateToOnlineDocumentation()
        {
            try
            {
                Process.Start("http://www.vendor.example/help/justmock");
            }
            catch (Exception e)
            {
                // This is the last fallback, so the error text is shown to the user rather than
                // thrown into the IDE.
                MessageBox.Show("An error occurred while trying to open the documentation.\r\n" + e.Message);
            }
        }
    }
}
