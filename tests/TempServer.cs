/*
 * Gives each test its own copy of the SampleServer folder from the output directory, under a
 * random temp name. Url turns that folder into a file URI, which Connect hands to
 * DirectTFSConnect, and Dispose deletes the whole tree.
 */
namespace WITSynchronizer.Tests
{
    using System;
    using System.IO;
    using Microsoft.TeamFoundation.Client;

    /// <summary>
    /// A copy of the sample server in a new temporary folder, deleted on Dispose.
    /// </summary>
    public sealed class TempServer : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TempServer()
        {
            Copy(new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleServer")), Root);
        }

        public string Url
        {
            get { return new Uri(Root).AbsoluteUri; }
        }

        public TeamFoundationServer Connect()
        {
            return ObraTix.TFSConnectForm.DirectTFSConnect(Url);
        }

        /// <summary>
        /// A path below the server folder, given with forward slashes.
        /// </summary>
        public string PathOf(string relpath)
        {
            // A rooted relpath replaces Root entirely in Path.Combine.
            return Path.Combine(Root, relpath);
        }

        public string Read(string relpath)
        {
            return File.ReadAllText(PathOf(relpath));
        }

        /// <summary>
        /// Copies recursively; CopyTo does not overwrite, so the target folder must be new or
        /// empty.
        /// </summary>
        public static void Copy(DirectoryInfo from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (FileInfo file in from.GetFiles())
            {
                file.CopyTo(Path.Combine(to, file.Name));
            }

            foreach (DirectoryInfo dir in from.GetDirectories())
            {
                Copy(dir, Path.Combine(to, dir.Name));
            }
        }

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
