// Stand-in for the Team Foundation Server client and server (no client package is served and no
// server can run here): the "server" is a folder addressed by a file URL, such as file:///tmp/tfs,
// holding ProcessTemplates/ and Projects/. See README.md.
namespace Microsoft.TeamFoundation.Client
{
    using System;
    using System.IO;
    using Microsoft.TeamFoundation.Server;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Asks nothing: the folder server has no accounts.
    /// </summary>
    public class UICredentialsProvider
    {
    }

    public static class TeamFoundationServerFactory
    {
        /// <summary>
        /// Throws UriFormatException for a malformed address; the folder is checked only by
        /// EnsureAuthenticated.
        /// </summary>
        public static TeamFoundationServer GetServer(string url)
        {
            return new TeamFoundationServer(new Uri(url));
        }

        public static TeamFoundationServer GetServer(string url, UICredentialsProvider credentialsProvider)
        {
            return GetServer(url);
        }
    }

    public class TeamFoundationServer
    {
        public TeamFoundationServer(Uri uri)
        {
            this.Uri = uri;
        }

        public Uri Uri { get; private set; }

        /// <summary>
        /// Throws unless the address is a file URL of a server folder.
        /// </summary>
        public void EnsureAuthenticated()
        {
            if (!this.Uri.IsFile || !Directory.Exists(Path.Combine(this.Uri.LocalPath, "ProcessTemplates")) || !Directory.Exists(Path.Combine(this.Uri.LocalPath, "Projects")))
            {
                throw new IOException("No Team Foundation Server folder at " + this.Uri);
            }
        }

        /// <summary>
        /// Returns a WorkItemStore or an IProcessTemplates over the server folder, else null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(WorkItemStore))
            {
                return new WorkItemStore(Path.Combine(this.Uri.LocalPath, "Projects"));
            }

            if (serviceType == typeof(IProcessTemplates))
            {
                return new FolderProcessTemplates(Path.Combine(this.Uri.LocalPath, "ProcessTemplates"));
            }

            return null;
        }
    }
}
