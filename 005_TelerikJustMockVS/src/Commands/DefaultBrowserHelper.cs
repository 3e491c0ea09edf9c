/*
 * Opens a URL by passing it, quoted, to explorer.exe. If that fails, it retries by shell-starting
 * the quoted string itself, and it shows a message box only when both attempts fail.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace Telerik.JustMock.VS.Commands
{
    internal static class DefaultBrowserHelper
    {
        public static bool OpenUrl(string url)
        {
            // Quoting keeps the URL one argument, and embedded quotes become %22 so they cannot
            // end it early. A null URL becomes a pair of empty quotes.
            var quotedUrl = "\"" + (url ?? string.Empty).Replace("\"", "%22") + "\"";

            try
            {
                // The using block only releases the Process handle; the started process keeps
                // running.
                using (Process.Start(new ProcessStartInfo("explorer.exe", quotedUrl)))
                {
                }
                return true;
            }
            catch
            {
                try
                {
                    using (Process.Start(new ProcessStartInfo(quotedUrl)))
                    {
                    }
                    return true;
                }
                catch (Exception e)
                {
                    MessageBox.Show("An error occurred while trying to open the documentation.\r\n" + e.Message);
                }
            }
            return false;
        }
    }
}
