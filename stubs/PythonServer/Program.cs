// Stand-in for the outside AI route-cost server (a Python program) that VCS asks for line costs
// (Jalvatia.Model.Base.PythonServer). It listens on this machine only (default 127.0.0.1:5050,
// or the address given as the first argument) and answers each request line
// "LINE id length maxSpeed count;..." with "id cost;...": the travel time of the line
// (length / maxSpeed) grown by the objects already on it (1 + count).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PythonServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string[] hostPort = (args.Length > 0 ? args[0] : "127.0.0.1:5050").Split(':');
            TcpListener listener = new TcpListener(IPAddress.Parse(hostPort[0]), int.Parse(hostPort[1]));
            listener.Start();
            Console.WriteLine("route-cost server on " + listener.LocalEndpoint);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                    StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                    string request;
                    while ((request = reader.ReadLine()) != null)
                        writer.WriteLine(Answer(request));
                }
            }
        }

        public static string Answer(string request)
        {
            return string.Join(";", request.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(line =>
            {
                string[] f = line.Split(' ');
                double length = double.Parse(f[2], CultureInfo.InvariantCulture);
                double maxSpeed = double.Parse(f[3], CultureInfo.InvariantCulture);
                int count = int.Parse(f[4], CultureInfo.InvariantCulture);
                double cost = (maxSpeed > 0 ? length / maxSpeed : length) * (1 + count);
                return f[1] + " " + cost.ToString(CultureInfo.InvariantCulture);
            }));
        }
    }
}
