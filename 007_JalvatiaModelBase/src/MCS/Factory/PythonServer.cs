using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Client of the AI route-cost server. VCS sends it the state of the transport lines (SendInfo) and takes
    /// the line costs it answers (ReceiveLineCost). The address is the setting "PythonServerAddress"
    /// (host:port, default 127.0.0.1:5050, this machine); when no server listens, _Client stays null.
    /// One request per line of text: "LINE id length maxSpeed count;..." answered by "id cost;...".
    /// </summary>
    public class PythonServer
    {
        private static PythonServer _instance;

        public TcpClient _Client;

        private StreamReader _reader;
        private StreamWriter _writer;

        public static PythonServer Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PythonServer();
                return _instance;
            }
        }

        private PythonServer()
        {
            string address = ConfigurationManager.AppSettings["PythonServerAddress"] ?? "127.0.0.1:5050";
            string[] hostPort = address.Split(':');
            try
            {
                TcpClient client = new TcpClient();
                client.Connect(hostPort[0], int.Parse(hostPort[1]));
                _reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                _writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                _Client = client;
            }
            catch (SocketException)
            {
                _Client = null;
            }
        }

        /// <summary>Sends every transport line: ID, length, maximum speed and the number of objects on it.</summary>
        public void SendInfo()
        {
            var lines = ModelManager.Instance.SimNodes.Values.OfType<TransportLine>();
            _writer.WriteLine(string.Join(";", lines.Select(x => string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "LINE {0} {1} {2} {3}", x.ID, x.Length, x.MaxSpeed, x.EnteredObjects.Count))));
        }

        /// <summary>Sets the cost of each line the server answered for.</summary>
        public void ReceiveLineCost()
        {
            string answer = _reader.ReadLine();
            if (string.IsNullOrEmpty(answer))
                return;
            foreach (string item in answer.Split(';'))
            {
                string[] idCost = item.Split(' ');
                SimNodeCost(uint.Parse(idCost[0]), double.Parse(idCost[1], System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        private static void SimNodeCost(uint id, double cost)
        {
            TransportLine line = ModelManager.Instance.GetSimNodebyID(id) as TransportLine;
            if (line != null)
                line.Cost = cost;
        }
    }
}
