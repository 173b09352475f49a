/*
 * Test helpers. TestFolder gives each test a new directory under the system temp folder and
 * deletes it on Dispose. FolderServer serves a directory's files over HTTP on the loopback address
 * from a background thread until it is disposed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UpdateAgent.Tests
{
    /// <summary>
    /// A temporary folder, removed with the test.
    /// </summary>
    public sealed class TestFolder : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format is 32 hex digits without hyphens, so every folder name is new.
        /// System.IO.Path is written out because this field hides the class name.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "aua-" + Guid.NewGuid().ToString("N"));

        public TestFolder()
        {
            Directory.CreateDirectory(Path);
        }

        /// <summary>
        /// Writes a file below the folder, making its folders; the name uses '/'.
        /// </summary>
        public string Write(string name, string text)
        {
            string file = Combine(name);
            // Creates the missing parent folders, so nested names such as "a/b/c.txt" need no
            // set-up.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        public string Combine(string name)
        {
            // Test names use '/', which is mapped to the platform separator so the same names work
            // on Windows and Unix.
            return System.IO.Path.Combine(Path, name.Replace('/', System.IO.Path.DirectorySeparatorChar));
        }

        public void Dispose()
        {
            // Errors, such as a file still held open, are swallowed so they cannot fail the test;
            // the folder may then remain.
            try { Directory.Delete(Path, true); } catch { }
        }
    }

    /// <summary>
    /// Serves a folder over HTTP on 127.0.0.1, with the length of each file; 404 for what is missing.
    /// </summary>
    public sealed class FolderServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;
        public readonly string Url;

        public FolderServer(string folder)
        {
            this.folder = folder;
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static int FreePort()
        {
            // Port 0 makes the system choose an unused port, which is released at once so that
            // HttpListener can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose has closed the listener, which ends the thread.
                try { context = listener.GetContext(); } catch { return; }
                // The URL path is unescaped and its leading '/' dropped, so "/dir/a%20b.txt" maps
                // to the file "dir/a b.txt" below the folder.
                string file = System.IO.Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/'));
                using (HttpListenerResponse response = context.Response)
                {
                    if (!File.Exists(file))
                    {
                        response.StatusCode = 404;
                        // continue still leaves the using block, so the 404 response is closed and
                        // sent.
                        continue;
                    }
                    byte[] data = File.ReadAllBytes(file);
                    // The length is set before the body is written, so every response carries
                    // Content-Length.
                    response.ContentLength64 = data.Length;
                    response.OutputStream.Write(data, 0, data.Length);
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
