// Stand-in for the firmware server (it cannot be had here). It answers the one request the
// program makes, GET or HEAD {server}/software/get_latest/?name=<FirmwareServerName>, with the
// newest file (last write time) of the folder's sub-folder of that name, and 404 for a name it
// does not have.
//
//   dotnet firmware-server.dll FOLDER [PREFIX]      PREFIX defaults to http://127.0.0.1:8000/
//
// It prints "ready" once it listens, and runs until it is killed.
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace FirmwareServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: firmware-server FOLDER [PREFIX]");
                return 2;
            }
            var folder = Path.GetFullPath(args[0]);
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 1 ? args[1] : "http://127.0.0.1:8000/");
            listener.Start();
            Console.WriteLine("ready");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(folder, context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        static void Answer(string folder, HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var name = request.QueryString["name"];
            var known = request.Url.AbsolutePath.TrimEnd('/') == "/software/get_latest"
                && (request.HttpMethod == "GET" || request.HttpMethod == "HEAD")
                && !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name != "..";
            var file = known && Directory.Exists(Path.Combine(folder, name))
                ? new DirectoryInfo(Path.Combine(folder, name)).GetFiles().OrderByDescending(x => x.LastWriteTimeUtc).FirstOrDefault()
                : null;
            if (file == null)
            {
                response.StatusCode = 404;
                return;
            }
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = file.Length;
            response.AddHeader("Content-Disposition", $"attachment; filename=\"{Path.GetFileNameWithoutExtension(file.Name)}{file.Extension.ToLowerInvariant()}\"");
            if (request.HttpMethod == "GET")
            {
                using var stream = file.OpenRead();
                stream.CopyTo(response.OutputStream);
            }
        }
    }
}
