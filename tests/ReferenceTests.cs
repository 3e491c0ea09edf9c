using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.JustMock.VS;
using Telerik.JustMock.VS.Core;
using VisualStudio.StandIn;
using Xunit;

namespace Tests
{
    public class ReferenceTests
    {
        private readonly string testsFolder = Path.GetDirectoryName(typeof(ReferenceTests).Assembly.Location);

        /// <summary>005's own copy of an interop type, the one it casts to.</summary>
        private static Type Embedded005(string name)
        {
            // With true, GetType throws when the type is absent, so a renamed interop type fails
            // at once.
            return typeof(ProjectDescription).Assembly.GetType(name, true);
        }

        private static EnvDTE.Project Project(string[] extenderNames, params string[] referenceNames)
        {
            // Each reference path is /lib/<name>.dll, so the path returned shows which reference
            // matched.
            var references = referenceNames.Select(name => StandIn.Create(Embedded005("VSLangProj.Reference"), new Dictionary<string, object> { { "Name", name }, { "Path", "/lib/" + name + ".dll" } })).ToList();
            var vsProject = StandIn.Create(Embedded005("VSLangProj.VSProject"), new Dictionary<string, object>
            {
                { "References", StandIn.Create(Embedded005("VSLangProj.References"), new Dictionary<string, object>
                    { { "GetEnumerator", VsHost.Ide.Call(a => references.GetEnumerator()) } }) },
            });
            // ExtenderNames decides whether the project counts as Silverlight. Object supplies the
            // VSProject whose references are searched.
            return StandIn.Create<EnvDTE.Project>(new Dictionary<string, object> { { "Name", "P" }, { "ExtenderNames", extenderNames }, { "Object", vsProject } });
        }

        [Fact]
        public void ProjectDescriptionFindsTheLibraryReferenceByName()
        {
            var description = new ProjectDescription(Project(new string[0], "System", "Telerik.JustMock"));

            Assert.Equal("Telerik.JustMock.dll", description.JustMockLibFileName);
            Assert.Equal("/lib/Telerik.JustMock.dll", description.JMReferencePath);
            // When no reference matches, the path is "" and not null.
            Assert.Equal("", new ProjectDescription(Project(new string[0], "System")).JMReferencePath);
        }

        [Fact]
        public void SilverlightProjectsLookForTheSilverlightLibrary()
        {
            // When both libraries are referenced, a Silverlight project picks the Silverlight one.
            var description = new ProjectDescription(Project(new[] { "SilverlightProject" }, "Telerik.JustMock", "Telerik.JustMock.Silverlight"));

            Assert.Equal("Telerik.JustMock.Silverlight.dll", description.JustMockLibFileName);
            Assert.Equal("/lib/Telerik.JustMock.Silverlight.dll", description.JMReferencePath);
        }

        [Fact]
        public void InstalledVersionComparesByFileVersion()
        {
            var older = Path.Combine(this.testsFolder, "xunit.core.dll");
            var newer = Path.Combine(this.testsFolder, "Castle.Core.dll");

            // The expected signs rest on the file versions of these two assemblies in the test
            // folder. Swapping the arguments flips the sign, and the same file gives 0.
            Assert.Equal(1, AddUpdateReferenceHelper.GetReferenceInstalledVersionComparison(older, newer));
            Assert.Equal(-1, AddUpdateReferenceHelper.GetReferenceInstalledVersionComparison(newer, older));
            Assert.Equal(0, AddUpdateReferenceHelper.GetReferenceInstalledVersionComparison(newer, newer));
        }
    }
}
