namespace WITSynchronizer
{
    using System;
    using System.Collections.Generic;
    using Microsoft.TeamFoundation.Client;

    /// <summary>
    /// The process templates of one server, each downloaded once and then shared, so edits made to
    /// a template stay with the instance that is uploaded.
    /// </summary>
    public class ProcessTemplatePool : IDisposable
    {
        /// <summary>
        /// The Team Foundation Server the templates come from.
        /// </summary>
        private TeamFoundationServer TFS;

        /// <summary>
        /// The templates opened so far, by name.
        /// </summary>
        private Dictionary<string, ObraTix.ProcessTemplate> Templates = new Dictionary<string, ObraTix.ProcessTemplate>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessTemplatePool"/> class.
        /// </summary>
        /// <param name="tfs">The Team Foundation Server.</param>
        public ProcessTemplatePool(TeamFoundationServer tfs)
        {
            this.TFS = tfs;
        }

        /// <summary>
        /// Gets the process template of this name, opening it from the server the first time.
        /// </summary>
        /// <param name="name">The name of the Process Template.</param>
        public ObraTix.ProcessTemplate this[string name]
        {
            get
            {
                ObraTix.ProcessTemplate pt;
                if (!this.Templates.TryGetValue(name, out pt))
                {
                    pt = new ObraTix.ProcessTemplate(this.TFS, name);
                    this.Templates.Add(name, pt);
                }

                return pt;
            }
        }

        /// <summary>
        /// Disposes every template opened, which deletes their temporary files.
        /// </summary>
        public void Dispose()
        {
            foreach (ObraTix.ProcessTemplate pt in this.Templates.Values)
            {
                pt.Dispose();
            }

            this.Templates.Clear();
        }
    }
}
