/*
 * Wraps a process template as an unpacked folder whose XML files can be read and edited, and
 * publishes it back to a Team Foundation Server. Each constructor settles RootDir: a caller's
 * folder is used in place, while an archive, either given or downloaded by template name, is
 * unpacked into a temp folder. ProcessTemplate.xml and WorkItems.xml are parsed lazily and cached.
 * Edits to them stay in memory and set dirty flags, while added type and query files are written
 * to the folder at once. Upload writes the dirty documents, zips the folder and sends it to the
 * server, and Dispose removes any temp folder or downloaded archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Microsoft.TeamFoundation.Client;

namespace ObraTix
{
    public class ProcessTemplate : IDisposable
    {
        /// <summary>
        /// Set by the archive and server constructors; Dispose deletes it only when ZipFileIsTemp
        /// is true.
        /// </summary>
        private FileInfo ZipFile;
        private DirectoryInfo RootDir;
        /// <summary>
        /// These two flags decide what Dispose deletes: the extraction folder and a downloaded
        /// archive, never a folder or archive the caller passed in.
        /// </summary>
        private bool RootDirIsTemp;
        private bool ZipFileIsTemp;

        /// <summary>
        /// Uses the folder in place without looking for ProcessTemplate.xml, so a missing file only
        /// shows up when the documents are first loaded.
        /// </summary>
        public ProcessTemplate(DirectoryInfo processtemplaterootdir)
        {
            if (processtemplaterootdir == null || !processtemplaterootdir.Exists)
                throw new ArgumentException("Invalid Argument", "processtemplaterootdir");
            RootDir = processtemplaterootdir;
            RootDirIsTemp = false;
        }

        /// <summary>
        /// The caller's archive is not marked temporary, so Dispose removes only the folder it was
        /// extracted into.
        /// </summary>
        public ProcessTemplate(FileInfo processtemplatezipfile)
        {
            if (!processtemplatezipfile.Exists)
                throw new ArgumentException("File doesn't exist", "processtemplatezipfile");
            LoadFromZip(processtemplatezipfile);
            ZipFile = processtemplatezipfile;
        }

        public ProcessTemplate(TeamFoundationServer tfs, string processtemplatename)
        {
            if (tfs == null)
                throw new ArgumentException("Null TFS object", "tfs");
            Microsoft.TeamFoundation.Server.IProcessTemplates ptsvr = (Microsoft.TeamFoundation.Server.IProcessTemplates)tfs.GetService(typeof(Microsoft.TeamFoundation.Server.IProcessTemplates));
            try
            {
                int index = ptsvr.GetTemplateIndex(processtemplatename);
                string localpath = ptsvr.GetTemplateData(index);
                // Marked temporary before unpacking so that, if LoadFromZip fails, its Dispose
                // call already deletes the downloaded archive.
                ZipFileIsTemp = true;
                ZipFile = new FileInfo(localpath);
                LoadFromZip(ZipFile);
            }
            catch (Exception e)
            {
                // Every failure in the block, including an unpack error or a download that isn't a
                // template, is rewrapped with this not-found message; the real cause stays in
                // InnerException.
                throw new Exception(string.Format("Couldn't find the Process Template nammed: {0}", processtemplatename), e);
            }
        }

        /// <summary>
        /// Extracts into a fresh random folder under the temp path and requires ProcessTemplate.xml
        /// at its root; a failed unpack, or an archive without that file, deletes the folder and a
        /// downloaded archive at once, since the constructor throws and no Dispose can follow.
        /// </summary>
        private void LoadFromZip(FileInfo processtemplatezipfile)
        {
            if (!processtemplatezipfile.Exists)
                throw new ArgumentException("File doesn't exist", "processtemplatezipfile");
            try
            {
                RootDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
                RootDirIsTemp = true;
                ICSharpCode.SharpZipLib.Zip.FastZip fz = new ICSharpCode.SharpZipLib.Zip.FastZip();
                fz.ExtractZip(processtemplatezipfile.FullName, RootDir.FullName, "");
            }
            catch (Exception e)
            {
                Dispose();
                throw new Exception("Couldn't unpack the Process Template", e);
            }
            // Only existence is checked here; the file is parsed on first use of
            // ProcessTemplateDoc.
            FileInfo docpath = new FileInfo(Path.Combine(RootDir.FullName, @"ProcessTemplate.xml"));
            if (!docpath.Exists)
            {
                Dispose();
                throw new ArgumentException("Given Archive is not a Process Template", "processtemplatezipfile");
            }
        }

        /// <summary>
        /// Resolves relpath against the root and rejects any result that leaves it, including an
        /// absolute relpath elsewhere. The root gets a trailing separator so a sibling such as
        /// C:\T\abc2 can't pass a prefix test against C:\T\abc. Example: with root C:\T\abc\,
        /// "..\x.xml" resolves to C:\T\x.xml, fails StartsWith and throws, while "Queries\a.wiq"
        /// resolves to C:\T\abc\Queries\a.wiq and is returned. Case is ignored in the comparison.
        /// </summary>
        private string GetPathInRoot(string relpath)
        {
            string root = Path.GetFullPath(RootDir.FullName);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, relpath));
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Path is outside the process template folder", "relpath");
            return full;
        }

        private XmlDocument LoadXmlDoc(string relpath)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver the parser won't fetch external DTDs or entities that a template
            // file references.
            doc.XmlResolver = null;
            doc.Load(GetPathInRoot(relpath));
            return doc;
        }

        /// <summary>
        /// Cache for ProcessTemplate.xml; the dirty flag tells Upload to write it back before
        /// zipping.
        /// </summary>
        private XmlDocument _ProcessTemplateDoc = null;
        private bool _ProcessTemplateDocDirty = false;
        public string Name
        {
            get
            {
                // Any failure, from a missing or unparsable ProcessTemplate.xml to an absent
                // metadata/name node, is swallowed and yields an empty string.
                try
                {
                    return ProcessTemplateDoc.DocumentElement.SelectSingleNode(@"metadata/name").InnerText;
                }
                catch (Exception) { }
                return "";
            }
            set
            {
                // If the node is missing, the exception is swallowed, nothing changes and the
                // dirty flag stays unset.
                try
                {
                    XmlNode node = ProcessTemplateDoc.DocumentElement.SelectSingleNode(@"metadata/name");
                    node.InnerText = value;
                    _ProcessTemplateDocDirty = true;
                }
                catch (Exception) { }
            }
        }
        public string Description
        {
            get
            {
                // Same fallback as Name: any failure yields an empty string.
                try
                {
                    return ProcessTemplateDoc.DocumentElement.SelectSingleNode(@"metadata/description").InnerText;
                }
                catch (Exception) { }
                return "";
            }
            set
            {
                // As with Name, a missing node leaves the document unchanged and unflagged.
                try
                {
                    XmlNode node = ProcessTemplateDoc.DocumentElement.SelectSingleNode(@"metadata/description");
                    node.InnerText = value;
                    _ProcessTemplateDocDirty = true;
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Loaded once and cached, so edits made through Name and Description stay in memory until
        /// Upload saves them.
        /// </summary>
        private XmlDocument ProcessTemplateDoc
        {
            get
            {
                if (_ProcessTemplateDoc != null)
                    return _ProcessTemplateDoc;
                _ProcessTemplateDoc = LoadXmlDoc("ProcessTemplate.xml");
                return _ProcessTemplateDoc;
            }
        }
        /// <summary>
        /// Cache for WorkItems.xml, the index of type definition and query files; AddWorkItemType
        /// and AddQuery set this dirty flag after appending entries.
        /// </summary>
        private XmlDocument _WorkItemsDoc = null;
        private bool _WorkItemsDocDirty = false;
        private XmlDocument WorkItemsDoc
        {
            get
            {
                if (_WorkItemsDoc != null)
                    return _WorkItemsDoc;
                _WorkItemsDoc = LoadXmlDoc("WorkItem Tracking" + Path.DirectorySeparatorChar + "WorkItems.xml");
                return _WorkItemsDoc;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Deletes the extraction folder recursively and, for a template fetched by name, the
        /// downloaded archive; a folder passed to the constructor is left alone.
        /// </summary>
        public void Dispose()
        {
            if (RootDirIsTemp == true)
                RootDir.Delete(true);
            if (ZipFileIsTemp == true)
                ZipFile.Delete();
        }

        #endregion

        public string[] GetWITList()
        {
            List<string> theList = new List<string>();
            // Each WORKITEMTYPE entry only names a file, so the type name comes from loading that
            // file and reading the name attribute of the WORKITEMTYPE element under its root.
            XmlNodeList nodelist = WorkItemsDoc.SelectNodes(@"tasks/task[@id=""WITs""]/taskXml/WORKITEMTYPES/WORKITEMTYPE");
            foreach (XmlNode node in nodelist)
            {
                // An entry whose file is missing, outside the root, unparsable or lacking that
                // element is skipped, so the result can be shorter than the index or empty.
                try
                {
                    XmlElement elem = node as XmlElement;
                    // Get the WIT name
                    string relpath = elem.GetAttribute("fileName");
                    XmlDocument witdefdoc = LoadXmlDoc(relpath);
                    elem = witdefdoc.DocumentElement.SelectSingleNode("WORKITEMTYPE") as XmlElement;
                    theList.Add(elem.GetAttribute("name"));
                }
                catch (Exception) { }
            }
            return theList.ToArray();
        }

        public string[] GetWIQLList()
        {
            List<string> theList = new List<string>();
            // Query names are read straight from the index entries; the .wiq files are not opened.
            XmlNodeList nodelist = WorkItemsDoc.SelectNodes(@"tasks/task[@id=""Queries""]/taskXml/QUERIES/Query");
            foreach (XmlNode node in nodelist)
            {
                try
                {
                    XmlElement elem = node as XmlElement;
                    // Get the WIQL name
                    theList.Add(elem.GetAttribute("name"));
                }
                catch (Exception) { }
            }
            return theList.ToArray();
        }

        /// <summary>
        /// Scans like GetWITList and returns the first parsed definition whose name matches
        /// exactly, case included; null when none matches.
        /// </summary>
        public XmlDocument GetWITDefinition(string witname)
        {
            XmlNodeList nodelist = WorkItemsDoc.SelectNodes(@"tasks/task[@id=""WITs""]/taskXml/WORKITEMTYPES/WORKITEMTYPE");
            foreach (XmlNode node in nodelist)
            {
                try
                {
                    XmlElement elem = node as XmlElement;
                    // Get the WIT name
                    string relpath = elem.GetAttribute("fileName");
                    XmlDocument witdefdoc = LoadXmlDoc(relpath);
                    elem = witdefdoc.DocumentElement.SelectSingleNode("WORKITEMTYPE") as XmlElement;
                    if (witname == elem.GetAttribute("name"))
                        return witdefdoc;
                }
                catch (Exception) { }
            }
            return null;
        }

        public XmlDocument GetWIQLDefinition(string wiqlname)
        {
            XmlNodeList nodelist = WorkItemsDoc.SelectNodes(@"tasks/task[@id=""Queries""]/taskXml/QUERIES/Query");
            foreach (XmlNode node in nodelist)
            {
                // Matches on the index entry's name, then loads its file; if that load fails the
                // exception is swallowed and the search goes on, ending in null if nothing else
                // matches.
                try
                {
                    XmlElement elem = node as XmlElement;
                    // Get the WIQL name
                    if (wiqlname == elem.GetAttribute("name"))
                    {
                        // Get the Query doc
                        string comppath = elem.GetAttribute("fileName");
                        XmlDocument wiqldoc = LoadXmlDoc(comppath);
                        return wiqldoc;
                    }
                }
                catch (Exception) { }
            }
            return null;
        }

        /// <summary>
        /// Returns false only when a type of the same name exists and updateifexist is false;
        /// otherwise the definition ends up on disk and true is returned.
        /// </summary>
        public bool AddWorkItemType(XmlDocument witdoc, bool updateifexist)
        {
            // Get the wit part of the witdoc
            XmlElement elem = witdoc.DocumentElement.SelectSingleNode("WORKITEMTYPE") as XmlElement;
            // If witdoc has no WORKITEMTYPE element under its root, elem is null and this throws
            // outside any try.
            string witname = elem.GetAttribute("name");
            // Get the existing doc and see if it exists...
            XmlNodeList nodelist = WorkItemsDoc.SelectNodes(@"tasks/task[@id=""WITs""]/taskXml/WORKITEMTYPES/WORKITEMTYPE");
            foreach (XmlNode node in nodelist)
            {
                try
                {
                    elem = node as XmlElement;
                    // Get the WIT name
                    string relpath = elem.GetAttribute("fileName");
                    XmlDocument witdefdoc = LoadXmlDoc(relpath);
                    elem = witdefdoc.DocumentElement.SelectSingleNode("WORKITEMTYPE") as XmlElement;
                    // A match overwrites the existing definition file at its indexed path and
                    // leaves WorkItems.xml unchanged.
                    if (elem.GetAttribute("name") == witname)
                    {
                        if (!updateifexist)
                            return false;

                        // Save the Doc and return
                        witdoc.Save(GetPathInRoot(relpath));
                        return true;
                    }
                }
                catch (Exception) { }
            }

            // Save the Doc
            string newfilename = witname.Replace(" ", "");
            // Spaces are stripped from the name, so "Bug Report" becomes
            // TypeDefinitions\BugReport.xml under WorkItem Tracking.
            string relpathx = @"WorkItem Tracking" + Path.DirectorySeparatorChar + @"TypeDefinitions" + Path.DirectorySeparatorChar + newfilename + ".xml";
            // The file is written to the folder now, but its index entry below exists only in
            // memory until Upload saves WorkItems.xml.
            witdoc.Save(GetPathInRoot(relpathx));

            // Add a node for it to WorkItems.xml
            // Make the new element
            XmlNode nl = WorkItemsDoc.SelectSingleNode(@"tasks/task[@id=""WITs""]/taskXml/WORKITEMTYPES");
            XmlElement newelem = WorkItemsDoc.CreateElement("WORKITEMTYPE");
            // The stored fileName is relative to the root, matching how existing entries are
            // resolved through GetPathInRoot.
            newelem.SetAttribute("fileName", relpathx);
            // Append it
            nl.AppendChild(newelem);
            // Set Dirty flag so TFS Upload call will save it and upload
            _WorkItemsDocDirty = true;
            // Thats it
            return true;
        }

        /// <summary>
        /// Works like AddWorkItemType, except the caller supplies the query name and the new index
        /// entry carries both name and fileName, so lookups by name never open the .wiq file.
        /// </summary>
        public bool AddQuery(string wiqlname, XmlDocument wiqldoc, bool updateifexist)
        {
            // Get the existing doc and see if it exists...
            XmlNodeList nodelist = WorkItemsDoc.SelectNodes(@"tasks/task[@id=""Queries""]/taskXml/QUERIES/Query");
            foreach (XmlNode node in nodelist)
            {
                try
                {
                    // Get the WIQL name
                    XmlElement elem = node as XmlElement;
                    if (elem.GetAttribute("name") == wiqlname)
                    {
                        if (!updateifexist)
                            return false;

                        // Get the Query doc
                        string comppath = elem.GetAttribute("fileName");
                        // Save the Doc and return
                        wiqldoc.Save(GetPathInRoot(comppath));
                        return true;
                    }
                }
                catch (Exception) { }
            }
            // Save the Doc
            string newfilename = wiqlname.Replace(" ", "");
            // "My Bugs" becomes Queries\MyBugs.wiq under WorkItem Tracking.
            string relpath = @"WorkItem Tracking" + Path.DirectorySeparatorChar + @"Queries" + Path.DirectorySeparatorChar + newfilename + ".wiq";
            string path = GetPathInRoot(relpath);
            wiqldoc.Save(path);

            // Add a node for it to WorkItems.xml
            // Make the new element
            XmlNode nl = WorkItemsDoc.SelectSingleNode(@"tasks/task[@id=""Queries""]/taskXml/QUERIES");
            XmlElement newelem = WorkItemsDoc.CreateElement("Query");
            newelem.SetAttribute("name", wiqlname);
            newelem.SetAttribute("fileName", relpath);
            // Append it
            nl.AppendChild(newelem);
            // Set Dirty flag so TFS Upload call will save it and upload
            _WorkItemsDocDirty = true;
            // Thats it
            return true;
        }

        /// <summary>
        /// Returns false without sending anything when a template of this Name already exists and
        /// updateexisting is false; by then any dirty documents have already been written to the
        /// folder.
        /// </summary>
        public bool Upload(TeamFoundationServer tfs, bool updateexisting)
        {
            if (tfs == null)
                throw new ArgumentException("Null TFS object", "tfs");
            if (_ProcessTemplateDocDirty == true)
            {
                string path = Path.Combine(RootDir.FullName, "ProcessTemplate.xml");
                ProcessTemplateDoc.Save(path);
                // Cleared after saving so a later Upload doesn't rewrite an unchanged document.
                _ProcessTemplateDocDirty = false;
            }
            if (_WorkItemsDocDirty == true)
            {
                string path = Path.Combine(RootDir.FullName, @"WorkItem Tracking" + Path.DirectorySeparatorChar + @"WorkItems.xml");
                WorkItemsDoc.Save(path);
                _WorkItemsDocDirty = false;
            }
            ICSharpCode.SharpZipLib.Zip.FastZip fz = new ICSharpCode.SharpZipLib.Zip.FastZip();
            String zp = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                // Zips the whole folder recursively, including the documents just saved, into a
                // random temp file.
                fz.CreateZip(zp, RootDir.FullName, true, "");
                Microsoft.TeamFoundation.Server.IProcessTemplates ptsvr = (Microsoft.TeamFoundation.Server.IProcessTemplates)tfs.GetService(typeof(Microsoft.TeamFoundation.Server.IProcessTemplates));
                ptsvr.TemplateHeaders();
                // GetTemplateIndex returns -1 when no template has this Name; a new entry is then
                // added before the archive is sent.
                int index = ptsvr.GetTemplateIndex(Name);
                // The whole metadata element is passed as a string; a ProcessTemplate.xml without
                // one throws here.
                string metadatastr = ProcessTemplateDoc.DocumentElement.SelectSingleNode(@"metadata").OuterXml;
                if (index == -1)
                {

                    index = ptsvr.AddTemplate(Name, Description, metadatastr, "visible");
                }
                else
                {
                    if (updateexisting == false)
                    {
                        return false;
                    }
                }
                // New and existing templates alike get their archive through this call.
                ptsvr.AddUpdateTemplate(Name, Description, metadatastr, "visible", zp);
                return true;
            }
            finally
            {
                // Only the temporary archive is removed here, whether the server took it or not;
                // the unpacked folder remains until Dispose.
                File.Delete(zp);
            }
        }
    }
}
