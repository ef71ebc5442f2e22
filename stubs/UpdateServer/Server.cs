// Stands in for the remote update server (CLIENT_UPDATE): answers GET /version/{product}/{regnum} with the newest
// package of <folder>/<product>/<version>/ (the package file, optional memo.txt) and serves those files under /files/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace UpdateServer
{
    /// <summary>
    /// Serves /version/{product}/… with JSON naming the highest version-named subfolder of the
    /// product that holds a package, which is its first file other than memo.txt. The download link
    /// is built from the request's scheme and host, and memo.txt supplies the memo text.
    /// /files/{product}/{version}/{file} returns that file's bytes, and anything else gets a 404.
    /// Paths with "." or ".." segments are refused.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public Server(int port, string folder)
        {
            this.folder = Path.GetFullPath(folder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(Accept, null);
        }

        private void Accept(IAsyncResult result)
        {
            try
            {
                HttpListenerContext context = listener.EndGetContext(result);
                listener.BeginGetContext(Accept, null);
                Serve(context);
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            byte[] bytes;
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/octet-stream";
            string file = parts[0] == "files" && parts.Length == 4 && !parts.Any(p => p == ".." || p == ".")
                ? Path.Combine(folder, parts[1], parts[2], parts[3]) : null;
            if (parts[0] == "version" && parts.Length == 3)
            {
                context.Response.ContentType = "application/json; charset=utf-8";
                bytes = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(Newest(parts[1], context.Request.Url.GetLeftPart(UriPartial.Authority))));
            }
            else if (file != null && File.Exists(file))
            {
                bytes = File.ReadAllBytes(file);
            }
            else
            {
                context.Response.StatusCode = 404;
                context.Response.ContentType = "text/plain";
                bytes = Encoding.ASCII.GetBytes("not found");
            }
            Console.WriteLine("{0} -> {1} ({2} bytes)", context.Request.Url.AbsolutePath, context.Response.StatusCode, bytes.Length);
            context.Response.KeepAlive = false;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // The version folders of the product whose name parses as a version; the highest one that holds a package.
        private Dictionary<string, object> Newest(string product, string host)
        {
            string dir = Path.Combine(folder, product);
            Version version;
            var newest = (Directory.Exists(dir) && product != ".." && product != "." ? Directory.GetDirectories(dir) : new string[0])
                .Where(d => Version.TryParse(Path.GetFileName(d), out version) && Package(d) != null)
                .OrderByDescending(d => Version.Parse(Path.GetFileName(d))).FirstOrDefault();
            if (newest == null)
            {
                return new Dictionary<string, object> { { "code", 1 }, { "message", "no package for " + product }, { "data", null } };
            }
            string memo = Path.Combine(newest, "memo.txt");
            string name = Path.GetFileName(newest);
            return new Dictionary<string, object>
            {
                { "code", 0 },
                { "message", "ok" },
                { "data", new Dictionary<string, object>
                    {
                        { "product_key", product },
                        { "version", name },
                        { "path", host + "/files/" + Uri.EscapeDataString(product) + "/" + name + "/" + Uri.EscapeDataString(Package(newest)) },
                        { "memo", File.Exists(memo) ? File.ReadAllText(memo, Encoding.UTF8) : "" }
                    }
                }
            };
        }

        private static string Package(string versionDir)
        {
            return Directory.GetFiles(versionDir).Select(Path.GetFileName).FirstOrDefault(f => f != "memo.txt");
        }
    }
}
