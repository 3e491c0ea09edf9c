/*
 * Records an analytics event, writes details about the current Visual Studio instance to an XML
 * file in the temp folder, then opens the start page with the "-feedback" argument.
 */
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.Serialization;
using EnvDTE80;
using Telerik.JustMock.AddIn;

namespace Telerik.JustMock.VS.Commands
{
    using JustMockStartPage;

    internal class ReportIssueCommand : JustMockCommand
    {
        public ReportIssueCommand(IStateAddIn stateAddIn, DTE2 application, CommandID commandId)
            : base(stateAddIn, application, commandId)
        {
        }

        public override string Identifier
        {
            get { return "ReportIssueCommand"; }
        }

        public override bool ShouldTrackExecute
        {
            get { return true; }
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            // The dump runs first so the file exists when the start page opens. If the dump
            // throws, the start page is not opened, and the base Execute discards the exception.
            this.DumpVisualStudioExtensionData();
            VSCommandsService.StartJustMockStartPage("-feedback");
        }

        private void DumpVisualStudioExtensionData()
        {
            // The file name is fixed and FileMode.Create overwrites it on every run, so only the
            // latest dump is kept.
            var file = Path.Combine(Path.GetTempPath(), "JustMockVisualStudioInformation.xml");
            VisualStudioInformation information = VisualStudioInformationHelper.GetCurrentVisualStudioInformation(this.Application);
            var outputFilestream = new FileStream(file, FileMode.Create);

            // DataContractSerializer writes the VisualStudioInformation object as XML into the
            // stream.
            var serializer = new DataContractSerializer(typeof(VisualStudioInformation));
            serializer.WriteObject(outputFilestream, information);
            outputFilestream.Close();
        }
    }
}
