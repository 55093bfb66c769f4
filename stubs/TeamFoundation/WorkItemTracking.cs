// Stand-in for the Team Foundation Server client and server: the work item store, over the server
// folder's Projects/, where a project is Projects/<name>/ with TypeDefinitions/*.xml (type
// definition documents) and Queries/<query name>.wiq. See README.md.
namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    public enum QueryScope
    {
        Public
    }

    public class WorkItemStore
    {
        private readonly string Root;

        public WorkItemStore(string root)
        {
            this.Root = root;
        }

        public ProjectCollection Projects
        {
            get { return new ProjectCollection(this.Root); }
        }
    }

    /// <summary>
    /// The files of one kind in a folder, in ordinal order of their paths.
    /// </summary>
    public abstract class FolderCollection<T> : IEnumerable<T>
    {
        protected readonly string Dir;
        private readonly Func<string, T> Open;

        protected FolderCollection(string dir, Func<string, T> open)
        {
            this.Dir = dir;
            this.Open = open;
        }

        protected abstract string[] Paths();

        public IEnumerator<T> GetEnumerator()
        {
            return this.Paths().OrderBy(p => p, StringComparer.Ordinal).Select(this.Open).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public class ProjectCollection : FolderCollection<Project>
    {
        public ProjectCollection(string dir) : base(dir, d => new Project(d))
        {
        }

        protected override string[] Paths()
        {
            return Directory.GetDirectories(this.Dir);
        }

        /// <summary>
        /// Returns null when no project has this name.
        /// </summary>
        public Project this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }
    }

    public class Project
    {
        private readonly string Dir;

        public Project(string dir)
        {
            this.Dir = dir;
        }

        public string Name
        {
            get { return Path.GetFileName(this.Dir); }
        }

        public WorkItemTypeCollection WorkItemTypes
        {
            get { return new WorkItemTypeCollection(Path.Combine(this.Dir, "TypeDefinitions")); }
        }

        public StoredQueryCollection StoredQueries
        {
            get { return new StoredQueryCollection(Path.Combine(this.Dir, "Queries")); }
        }
    }

    public class WorkItemTypeCollection : FolderCollection<WorkItemType>
    {
        public WorkItemTypeCollection(string dir) : base(dir, f => new WorkItemType(f))
        {
        }

        protected override string[] Paths()
        {
            return Directory.GetFiles(this.Dir, "*.xml");
        }

        /// <summary>
        /// Returns null when the project has no type of this name.
        /// </summary>
        public WorkItemType this[string name]
        {
            get { return this.FirstOrDefault(t => t.Name == name); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        /// <summary>
        /// Adds the definition, or replaces the project's type of the same WORKITEMTYPE name. The
        /// folder server keeps nothing of the source template's name.
        /// </summary>
        public void Import(XmlElement element, string processTemplateName)
        {
            string name = ((XmlElement)element.SelectSingleNode("WORKITEMTYPE")).GetAttribute("name");
            WorkItemType existing = this[name];
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.ImportNode(element, true));
            doc.Save(existing != null ? existing.FilePath : Path.Combine(this.Dir, name + ".xml"));
        }
    }

    public class WorkItemType
    {
        internal readonly string FilePath;

        public WorkItemType(string filePath)
        {
            this.FilePath = filePath;
            this.Name = ((XmlElement)this.Export(false).DocumentElement.SelectSingleNode("WORKITEMTYPE")).GetAttribute("name");
        }

        public string Name { get; private set; }

        /// <summary>
        /// Returns the stored definition document; the folder server keeps no global lists.
        /// </summary>
        public XmlDocument Export(bool includeGlobalLists)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(this.FilePath);
            return doc;
        }
    }

    public class StoredQueryCollection : FolderCollection<StoredQuery>
    {
        public StoredQueryCollection(string dir) : base(dir, StoredQuery.Load)
        {
        }

        protected override string[] Paths()
        {
            return Directory.GetFiles(this.Dir, "*.wiq");
        }

        /// <summary>
        /// Saves a new query; a name the project already has is refused, as a server would.
        /// </summary>
        public void Add(StoredQuery query)
        {
            string path = Path.Combine(this.Dir, query.Name + ".wiq");
            if (File.Exists(path))
            {
                throw new InvalidOperationException("The project already has a query named " + query.Name);
            }

            query.FilePath = path;
            query.Update();
        }
    }

    public class StoredQuery
    {
        internal string FilePath;

        public StoredQuery(QueryScope queryScope, string name, string queryText, string description)
        {
            this.Name = name;
            this.QueryText = queryText;
        }

        public string Name { get; private set; }

        public string QueryText { get; set; }

        internal static StoredQuery Load(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            string wiql = doc.DocumentElement.SelectSingleNode("Wiql").InnerText;
            return new StoredQuery(QueryScope.Public, Path.GetFileNameWithoutExtension(path), wiql, string.Empty) { FilePath = path };
        }

        /// <summary>
        /// Saves the query text to the project's query file.
        /// </summary>
        public void Update()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<WorkItemQuery Version=\"1\"><Wiql/></WorkItemQuery>");
            doc.DocumentElement.SelectSingleNode("Wiql").InnerText = this.QueryText;
            doc.Save(this.FilePath);
        }
    }
}
