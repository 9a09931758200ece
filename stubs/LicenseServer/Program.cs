// Stand-in for the licence REST server (the "CCL API server") that 002 APIManager calls at
// LicenseApiUrl + "/api/license/..." (register, verify, trial licence, licence check, password, login, MAC, company
// name). A licence server stand-in grants nothing: it listens on this machine only (default http://127.0.0.1:5000/,
// or the address given as the first argument) and refuses every call with 403 Forbidden and the JSON body
// {"message": "..."} that APIManager reads.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LicenseServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add((args.Length > 0 ? args[0] : "http://127.0.0.1:5000").TrimEnd('/') + "/");
            listener.Start();
            Console.WriteLine("licence server stand-in on " + string.Join(" ", listener.Prefixes) + ", refusing every call");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                using (StreamReader request = new StreamReader(context.Request.InputStream))
                    request.ReadToEnd();
                string path = context.Request.Url.AbsolutePath;
                Console.WriteLine("refused " + context.Request.HttpMethod + " " + path);
                byte[] body = Encoding.UTF8.GetBytes("{\"message\":\"Refused: " + path + " - this licence server stand-in grants no account or licence\"}");
                context.Response.StatusCode = 403;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
