using System.Collections.Generic;
using Microsoft.VisualStudio.TemplateWizard;
using Telerik.JustMock.VS.VSTemplateWizard;
using VisualStudio.StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in this collection share the SolutionEventsSynchronizer singleton, so they must not
    /// run in parallel.
    /// </summary>
    [Collection("Solution events")]
    public class EntryPointTemplateWizardTests
    {
        private static readonly Dictionary<string, string> Replacements = new Dictionary<string, string>
        {
            { "$VS2015Template$", "JustMockTest2015.vstemplate" },
            { "$Language$", "CSharp" },
            { "$safeprojectname$", "MyTests" },
            { "$destinationdirectory$", @"C:\src\MyTests" },
        };

        /// <summary>
        /// 003's own copy of an interop type; Mono has no type equivalence, so the stand-in must
        /// implement the very type that 003 casts to.
        /// </summary>
        internal static System.Type Embedded(string name)
        {
            return typeof(EntryPointTemplateWizard).Assembly.GetType(name, true);
        }

        private static EnvDTE.DTE MakeDte(string version, List<string> calls)
        {
            // Each call the wizard makes on the solution is recorded as its arguments joined with
            // "|".
            return VsHost.Ide.WizardDte(version, Embedded("EnvDTE80.Solution2"), a => calls.Add(string.Join("|", a)));
        }

        [Fact]
        public void SupportedVersionAddsItsTemplateProjectAndTurnsHandlingBackOn()
        {
            var calls = new List<string>();
            var wizard = new EntryPointTemplateWizard();

            wizard.RunStarted(MakeDte("14.0", calls), Replacements, WizardRunKind.AsMultiProject, new object[0]);
            // Solution-opened handling stays off from RunStarted until RunFinished.
            Assert.False(SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent);
            wizard.RunFinished();

            // The recorded arguments are the template path built as Language/template, then the
            // destination, the project name and False.
            Assert.Equal(new[] { @"CSharp/JustMockTest2015.vstemplate|C:\src\MyTests|MyTests|False" }, calls);
            Assert.True(SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent);
        }

        [Fact]
        public void UnsupportedVersionCancelsAndLeavesHandlingOn()
        {
            var wizard = new EntryPointTemplateWizard();
            try
            {
                // Version "15.0" is rejected by cancelling before handling is turned off.
                Assert.Throws<WizardCancelledException>(() =>
                    wizard.RunStarted(MakeDte("15.0", new List<string>()), Replacements, WizardRunKind.AsMultiProject, new object[0]));
                Assert.True(SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent);
            }
            finally
            {
                // If an assertion fails, this restores the shared flag so later tests in the
                // collection start with handling on.
                SolutionEventsSynchronizer.Instance.ShouldHandleSoulutionOpenedEvent = true;
            }
        }

        [Fact]
        public void TemplateWizardHandsItsProjectOutOnce()
        {
            var wizard = new TemplateWizard();
            // The project implements 003's embedded Project type, matching the parameter type that
            // the reflected call passes through.
            var project = StandIn.Create<EnvDTE.Project>(new Dictionary<string, object>(), Embedded("EnvDTE.Project"));

            // As the IDE calls it, through the interface with 003's own Project type.
            typeof(IWizard).GetMethod("ProjectFinishedGenerating").Invoke(wizard, new object[] { project });

            var getProject = typeof(TemplateWizard).GetMethod("GetProject");
            Assert.Same(project, getProject.Invoke(null, null));
            // GetProject clears what it hands out, so a second call returns null.
            Assert.Null(getProject.Invoke(null, null));
        }
    }
}
