// Stand-in for the update server that the in-app updater asks for content updates.
// Serves one content folder on http://127.0.0.1:<port>/:
// - /api/v1/requestupdate/<anything>?appid=&version=&langcode=&exporter= answers JSON {"msg":...}, with
//   "url" (the download index URL) added when the folder's version is newer than the version asked about;
// - /content/downloadIndex.xml is the download index, built on each request from the folder's files:
//   <downloadindex><version>V</version><files><file md5="HEX" size="BYTES"><path>P</path></file>...</files></downloadindex>
//   (P relative to the folder, '/'-separated; md5 in lower-case hex);
// - /content/P is the file P of the folder.
// The folder's version is the text of version.txt in the folder; that file is not listed.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;

namespace Stubs
{
    public static class UpdateServer
    {
        public const string VersionFile = "version.txt";
        public const string RequestPath = "/api/v1/requestupdate/";
        public const string ContentPath = "/content/";
        public const string IndexPath = ContentPath + "downloadIndex.xml";

        public static void Main(string[] args)
        {
            Start(args[0], int.Parse(args[1]));
            Console.WriteLine("Update server listening on http://127.0.0.1:" + args[1] + "/ serving " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts serving root on 127.0.0.1:port on a background thread; Stop() the listener to end it.</summary>
        public static HttpListener Start(string root, int port)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string fullRoot = Path.GetFullPath(root);
            new Thread(() => Serve(listener, fullRoot)) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve(HttpListener listener, string root)
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop() ends the wait (IsListening can still be true when this is thrown).
                    return;
                }
                try
                {
                    Answer(context, root);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Update server: " + context.Request.Url + ": " + e.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        static void Answer(HttpListenerContext context, string root)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            string file = path.StartsWith(ContentPath) ? Path.Combine(root, path.Substring(ContentPath.Length)) : null;
            byte[] body;
            if (path.StartsWith(RequestPath))
            {
                body = Encoding.UTF8.GetBytes(Reply(root, context.Request.QueryString["version"], "http://" + context.Request.Url.Authority + IndexPath));
            }
            else if (path == IndexPath)
            {
                body = Index(root);
            }
            else if (file != null && File.Exists(file))
            {
                body = File.ReadAllBytes(file);
            }
            else
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        static string Version(string root)
        {
            return File.ReadAllText(Path.Combine(root, VersionFile)).Trim();
        }

        static string Reply(string root, string askedVersion, string indexUrl)
        {
            string version = Version(root);
            JsonObject reply = new JsonObject();
            if (new Version(version) > new Version(askedVersion))
            {
                reply["msg"] = "Content version " + version + " is available.";
                reply["url"] = indexUrl;
            }
            else
            {
                reply["msg"] = "Content is up to date (version " + version + ").";
            }
            return reply.ToJsonString();
        }

        static byte[] Index(string root)
        {
            XElement files = new XElement("files");
            string[] paths = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            Array.Sort(paths, StringComparer.Ordinal);
            foreach (string file in paths)
            {
                string relative = Path.GetRelativePath(root, file);
                if (relative == VersionFile)
                {
                    continue;
                }
                files.Add(new XElement("file",
                    new XAttribute("md5", Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)))),
                    new XAttribute("size", new FileInfo(file).Length),
                    new XElement("path", relative)));
            }
            return Encoding.UTF8.GetBytes(new XElement("downloadindex", new XElement("version", Version(root)), files).ToString());
        }
    }
}
