/*
 * Exercises ProcessTemplate against a private copy of the sample server. Templates are opened by
 * name from the server, from a zip or from a folder, then listed, read, extended, uploaded and
 * disposed. xUnit builds a new instance of this class for every test and disposes it afterwards,
 * so each test gets its own TempServer and its edits to template files never reach another test.
 * The static helpers build small type and query documents whose whole InnerText is the description
 * or WIQL, so assertions can compare definitions as plain text.
 */
namespace WITSynchronizer.Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using ICSharpCode.SharpZipLib.Zip;
    using Microsoft.TeamFoundation.Client;
    using ObraTix;
    using Xunit;

    public class ProcessTemplateTests : IDisposable
    {
        /// <summary>
        /// Relative path of the CMMI template folder inside the server copy, used both to open it
        /// from disk and to check files written into it.
        /// </summary>
        private const string Cmmi = "ProcessTemplates/CMMI";

        private readonly TempServer Server = new TempServer();

        public void Dispose()
        {
            Server.Dispose();
        }

        private static string WitName(XmlDocument doc)
        {
            // GetAttribute is called on the result of SelectSingleNode, so this throws if the root
            // has no unprefixed WORKITEMTYPE child; a null definition must be checked before
            // calling it.
            return ((XmlElement)doc.DocumentElement.SelectSingleNode("WORKITEMTYPE")).GetAttribute("name");
        }

        private static XmlDocument Doc(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        private static XmlDocument Wit(string name, string description)
        {
            // Only the witd prefix is declared, so WORKITEMTYPE is in no namespace and WitName's
            // unprefixed XPath finds it; Wit("Bug", "replaced").InnerText is just "replaced". Name
            // and description are pasted in as they are and must be valid XML text.
            return Doc("<witd:WITD xmlns:witd='http://schemas.microsoft.com/VisualStudio/2008/workitemtracking/typedef'><WORKITEMTYPE name='" + name + "'><DESCRIPTION>" + description + "</DESCRIPTION></WORKITEMTYPE></witd:WITD>");
        }

        private static XmlDocument Query(string wiql)
        {
            return Doc("<WorkItemQuery Version='1'><Wiql>" + wiql + "</Wiql></WorkItemQuery>");
        }

        private static object Field(ProcessTemplate pt, string name)
        {
            // Reads a private instance field through reflection; with a wrong name GetField
            // returns null and the call then throws.
            return typeof(ProcessTemplate).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pt);
        }

        [Fact]
        public void TemplateFromTheServerListsItsTypesAndQueriesAndGivesTheirDefinitions()
        {
            using (ProcessTemplate pt = new ProcessTemplate(Server.Connect(), "CMMI"))
            {
                Assert.Equal("CMMI", pt.Name);
                Assert.StartsWith("A formal process", pt.Description);
                // Arrays are compared element by element, so the order given by the template
                // matters as well as the names.
                Assert.Equal(new[] { "Bug", "Task", "Risk" }, pt.GetWITList());
                Assert.Equal(new[] { "All Work Items", "Active Bugs" }, pt.GetWIQLList());
                Assert.Equal("Risk", WitName(pt.GetWITDefinition("Risk")));
                Assert.Contains("'Bug'", pt.GetWIQLDefinition("Active Bugs").DocumentElement.SelectSingleNode("Wiql").InnerText);
                Assert.Null(pt.GetWITDefinition("Issue"));
                Assert.Null(pt.GetWIQLDefinition("My Work Items"));
            }
        }

        [Fact]
        public void TemplateOpensFromAZipAndFromAFolder()
        {
            string zip = Server.PathOf("cmmi.zip");
            // Packs the CMMI folder, recursing into subfolders, into a zip inside the server copy.
            new FastZip().CreateZip(zip, Server.PathOf(Cmmi), true, "");
            using (ProcessTemplate fromzip = new ProcessTemplate(new FileInfo(zip)))
            using (ProcessTemplate fromfolder = new ProcessTemplate(new DirectoryInfo(Server.PathOf(Cmmi))))
            {
                Assert.Equal(new[] { "Bug", "Task", "Risk" }, fromzip.GetWITList());
                Assert.Equal(new[] { "Bug", "Task", "Risk" }, fromfolder.GetWITList());
            }

            // The archive given by the caller is left in place.
            Assert.True(File.Exists(zip));
        }

        [Fact]
        public void WhatIsNoTemplateIsRefused()
        {
            string zip = Server.PathOf("project.zip");
            // An archive of a team project folder holds no template and must be refused, just like
            // a missing file or folder.
            new FastZip().CreateZip(zip, Server.PathOf("Projects/Phoenix"), true, "");
            Assert.Throws<ArgumentException>(() => new ProcessTemplate(new FileInfo(zip)));
            Assert.Throws<ArgumentException>(() => new ProcessTemplate(new FileInfo(Server.PathOf("none.zip"))));
            Assert.Throws<ArgumentException>(() => new ProcessTemplate(new DirectoryInfo(Server.PathOf("none"))));
            // Assert.Throws needs the exact type, so an unknown server template raises a plain
            // Exception, and its message names the template.
            Exception e = Assert.Throws<Exception>(() => new ProcessTemplate(Server.Connect(), "Scrum"));
            Assert.Contains("Scrum", e.Message);
        }

        [Fact]
        public void AddedTypesAndQueriesAreListedAndExistingOnesReplacedOnlyWhenAsked()
        {
            using (ProcessTemplate pt = new ProcessTemplate(new DirectoryInfo(Server.PathOf(Cmmi))))
            {
                // With false a new type is still added; its file name drops the space, so "Change
                // Request" gives ChangeRequest.xml.
                Assert.True(pt.AddWorkItemType(Wit("Change Request", "new"), false));
                Assert.Equal(new[] { "Bug", "Task", "Risk", "Change Request" }, pt.GetWITList());
                Assert.True(File.Exists(Server.PathOf(Cmmi + "/WorkItem Tracking/TypeDefinitions/ChangeRequest.xml")));

                // An existing name with false is refused and the old definition stays; with true
                // it is overwritten in place, so the count stays at four.
                Assert.False(pt.AddWorkItemType(Wit("Bug", "refused"), false));
                Assert.Contains("Describes", pt.GetWITDefinition("Bug").InnerText);
                Assert.True(pt.AddWorkItemType(Wit("Bug", "replaced"), true));
                Assert.Equal("replaced", pt.GetWITDefinition("Bug").InnerText);
                Assert.Equal(4, pt.GetWITList().Length);

                Assert.True(pt.AddQuery("Open Risks", Query("risks"), false));
                Assert.Equal(new[] { "All Work Items", "Active Bugs", "Open Risks" }, pt.GetWIQLList());
                Assert.Equal("risks", pt.GetWIQLDefinition("Open Risks").InnerText);

                Assert.False(pt.AddQuery("Active Bugs", Query("refused"), false));
                Assert.Contains("'Bug'", pt.GetWIQLDefinition("Active Bugs").InnerText);
                Assert.True(pt.AddQuery("Active Bugs", Query("replaced"), true));
                Assert.Equal("replaced", pt.GetWIQLDefinition("Active Bugs").InnerText);
                Assert.Equal(3, pt.GetWIQLList().Length);
            }
        }

        [Fact]
        public void EntriesOutsideTheTemplateFolderAreSkipped()
        {
            File.WriteAllText(Server.PathOf("ProcessTemplates/Outside.xml"), Wit("Outside", "").OuterXml);
            string workitems = Server.PathOf(Cmmi + "/WorkItem Tracking/WorkItems.xml");
            // Points WorkItems.xml at a type file one folder above the template through a ..\
            // relative name, which must be left out of both the list and the lookup.
            File.WriteAllText(workitems, File.ReadAllText(workitems).Replace("</WORKITEMTYPES>", "<WORKITEMTYPE fileName=\"..\\Outside.xml\" /></WORKITEMTYPES>"));
            using (ProcessTemplate pt = new ProcessTemplate(new DirectoryInfo(Server.PathOf(Cmmi))))
            {
                Assert.Equal(new[] { "Bug", "Task", "Risk" }, pt.GetWITList());
                Assert.Null(pt.GetWITDefinition("Outside"));
            }
        }

        [Fact]
        public void UploadCreatesARenamedTemplateAndRefusesAnExistingNameUnlessUpdating()
        {
            TeamFoundationServer tfs = Server.Connect();
            using (ProcessTemplate pt = new ProcessTemplate(tfs, "Agile"))
            {
                // Agile has only Bug and Task, so Risk is added here; renaming to the existing
                // CMMI and uploading without update is refused and leaves the server's CMMI
                // Risk.xml unchanged.
                pt.AddWorkItemType(Wit("Risk", "copied"), false);
                pt.Name = "CMMI";
                Assert.False(pt.Upload(tfs, false));
                Assert.DoesNotContain("copied", Server.Read(Cmmi + "/WorkItem Tracking/TypeDefinitions/Risk.xml"));

                // Under a new name the upload succeeds and carries the new description and the
                // added type.
                pt.Name = "Agile Plus";
                pt.Description = "Agile with risks";
                Assert.True(pt.Upload(tfs, false));
            }

            using (ProcessTemplate copy = new ProcessTemplate(tfs, "Agile Plus"))
            {
                Assert.Equal("Agile with risks", copy.Description);
                Assert.Equal(new[] { "Bug", "Task", "Risk" }, copy.GetWITList());
            }

            // Uploading a renamed copy leaves the source template on the server as it was.
            using (ProcessTemplate original = new ProcessTemplate(tfs, "Agile"))
            {
                Assert.Equal("Agile", original.Name);
                Assert.Equal(new[] { "Bug", "Task" }, original.GetWITList());
            }
        }

        [Fact]
        public void DisposeDeletesTheUnpackedFolderAndTheDownloadedArchive()
        {
            ProcessTemplate pt = new ProcessTemplate(Server.Connect(), "Agile");
            // Opening from the server both downloads an archive and unpacks it; both must exist
            // before Dispose and be gone after it.
            DirectoryInfo root = (DirectoryInfo)Field(pt, "RootDir");
            FileInfo zip = (FileInfo)Field(pt, "ZipFile");
            Assert.True(root.Exists && zip.Exists);
            pt.Dispose();
            Assert.False(Directory.Exists(root.FullName) || File.Exists(zip.FullName));
        }

        [Fact]
        public void DirectConnectReachesTheServerFolderAndFailsForAnEmptyAddress()
        {
            Assert.Equal(Server.Url, Server.Connect().Uri.AbsoluteUri);
            // An empty address throws a plain Exception with exactly this message.
            Exception e = Assert.Throws<Exception>(() => TFSConnectForm.DirectTFSConnect(""));
            Assert.Equal("Connexion failed", e.Message);
        }
    }
}
