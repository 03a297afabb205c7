// Stand-in for the licence server, which no machine here can reach: a small HTTP program on
// 127.0.0.1 that answers every licence check (and every confirmation) with a refusal message, so
// no licence is ever granted. `dotnet run --project stubs/LicenseServer [-- PORT]` (default 5080);
// the game finds it through GAME_LICENSE_SERVER=http://127.0.0.1:PORT.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace LicenseServer
{
    public static class LicenseServer
    {
        const string Refusal = "{\"IsError\":true,\"Message\":\"This licence ID and key are not valid.\"}";

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"licence server stand-in on http://127.0.0.1:{port}");
            while (true)
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var form = HttpUtility.ParseQueryString(body);
                Console.WriteLine($"{context.Request.Url.AbsolutePath} id={form["id"]} zone={form["zone"]} version={form["version"]}: refused");
                var answer = Encoding.UTF8.GetBytes(Refusal);
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
