// Replacement of the studio's news and promo web service: NewsServer.exe DATA_FOLDER PORT.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

// POST /news/ or /promo/ with the form field game: DATA_FOLDER/<game>.json;
// GET /news/imgs/NAME or /promo/imgs/NAME: DATA_FOLDER/imgs/NAME; anything else 404.
static class Program
{
    static void Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: NewsServer.exe DATA_FOLDER PORT");
            Environment.Exit(2);
        }
        string data = Path.GetFullPath(args[0]), prefix = "http://127.0.0.1:" + args[1] + "/";
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Serving " + data + " on " + prefix);
        while (true)
        {
            var context = listener.GetContext();
            var request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd(), file = null, type = "application/json; charset=utf-8";
            var match = Regex.Match(request.Url.AbsolutePath, @"^/(news|promo)/(imgs/([^/]+))?$");
            string game = body.Split('&').Select(f => f.Split('=')).Where(f => f.Length == 2 && f[0] == "game")
                .Select(f => Uri.UnescapeDataString(f[1].Replace('+', ' '))).FirstOrDefault() ?? "";
            if (match.Groups[3].Success)
            {
                file = Path.Combine(data, "imgs", Path.GetFileName(Uri.UnescapeDataString(match.Groups[3].Value)));
                type = file.EndsWith(".png") ? "image/png" : "image/jpeg";
            }
            else if (match.Success && request.HttpMethod == "POST" && Regex.IsMatch(game, @"^[\w-]+$"))
                file = Path.Combine(data, game + ".json");
            bool found = file != null && File.Exists(file);
            var response = context.Response;
            response.StatusCode = found ? 200 : 404;
            response.ContentType = found ? type : "text/plain";
            byte[] bytes = found ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("Not found");
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " " + body + " -> " + response.StatusCode);
            try
            {
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("  " + e.Message);
            }
        }
    }
}
