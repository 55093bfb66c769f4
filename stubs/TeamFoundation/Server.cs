// Stand-in for the Team Foundation Server client and server: the process template service, over
// the server folder's ProcessTemplates/. See README.md.
namespace Microsoft.TeamFoundation.Server
{
    using System;
    using System.IO;
    using System.Linq;
    using ICSharpCode.SharpZipLib.Zip;

    public class TemplateHeader
    {
        public TemplateHeader(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }

    public interface IProcessTemplates
    {
        TemplateHeader[] TemplateHeaders();

        int GetTemplateIndex(string name);

        string GetTemplateData(int index);

        int AddTemplate(string name, string description, string metadata, string state);

        void AddUpdateTemplate(string name, string description, string metadata, string state, string zipFileName);
    }

    /// <summary>
    /// Keeps each template unpacked as &lt;root&gt;/&lt;name&gt;/; a template's index is its place in
    /// the list of names sorted ordinally. Description, metadata and state live in the template's
    /// own ProcessTemplate.xml, so they are not kept apart.
    /// </summary>
    public class FolderProcessTemplates : IProcessTemplates
    {
        private readonly string Root;

        public FolderProcessTemplates(string root)
        {
            this.Root = root;
        }

        private string[] Names()
        {
            return Directory.GetDirectories(this.Root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        public TemplateHeader[] TemplateHeaders()
        {
            return this.Names().Select(n => new TemplateHeader(n)).ToArray();
        }

        /// <summary>
        /// Returns -1 when no template has this name.
        /// </summary>
        public int GetTemplateIndex(string name)
        {
            return Array.IndexOf(this.Names(), name);
        }

        /// <summary>
        /// Zips the template into a new temporary file and returns its path; the caller deletes it.
        /// </summary>
        public string GetTemplateData(int index)
        {
            string zip = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            new FastZip().CreateZip(zip, Path.Combine(this.Root, this.Names()[index]), true, "");
            return zip;
        }

        /// <summary>
        /// Makes an empty entry for the name and returns its index; an empty name is refused.
        /// </summary>
        public int AddTemplate(string name, string description, string metadata, string state)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A process template needs a name", "name");
            }

            Directory.CreateDirectory(Path.Combine(this.Root, name));
            return this.GetTemplateIndex(name);
        }

        /// <summary>
        /// Replaces the template's content with the archive's, making the entry when it is new.
        /// </summary>
        public void AddUpdateTemplate(string name, string description, string metadata, string state, string zipFileName)
        {
            this.AddTemplate(name, description, metadata, state);
            string dir = Path.Combine(this.Root, name);
            Directory.Delete(dir, true);
            new FastZip().ExtractZip(zipFileName, dir, "");
        }
    }
}
