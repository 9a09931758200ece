// Stand-in for the outside mail (SMTP) server that 002 LicenseDirectManager sends the verification codes and
// temporary passwords through (smtp.gmail.com in the code; appSettings LicenseSmtpHost / LicenseSmtpPort).
// It listens on this machine only (default 127.0.0.1:2525, or the address given as the first argument) and speaks
// plain SMTP without TLS or AUTH (so LicenseSmtpSsl is false). It takes every mail and keeps it as a file
// "<time>_<recipient>.eml" in the folder given as the second argument (default ./mail), where the user reads the
// code or the password.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MailServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string[] hostPort = (args.Length > 0 ? args[0] : "127.0.0.1:2525").Split(':');
            string folder = Path.GetFullPath(args.Length > 1 ? args[1] : "mail");
            Directory.CreateDirectory(folder);
            TcpListener listener = new TcpListener(IPAddress.Parse(hostPort[0]), int.Parse(hostPort[1]));
            listener.Start();
            Console.WriteLine("mail server on " + listener.LocalEndpoint + ", mails kept in " + folder);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, folder)) { IsBackground = true }.Start();
            }
        }

        // One SMTP session: HELO/EHLO, MAIL FROM, RCPT TO, DATA (kept as one file per recipient), RSET, NOOP, QUIT.
        static void Serve(TcpClient client, string folder)
        {
            using (client)
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
                List<string> recipients = new List<string>();
                writer.WriteLine("220 localhost mail server stand-in");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                    if (command == "EHLO" || command == "HELO")
                        writer.WriteLine("250 localhost");
                    else if (command == "MAIL" || command == "RSET")
                    {
                        recipients.Clear();
                        writer.WriteLine("250 OK");
                    }
                    else if (command == "RCPT")
                    {
                        recipients.Add(line.Substring(line.IndexOf(':') + 1).Trim(' ', '<', '>'));
                        writer.WriteLine("250 OK");
                    }
                    else if (command == "DATA" && recipients.Count == 0)
                        writer.WriteLine("503 No recipient");
                    else if (command == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder mail = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            mail.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                        foreach (string recipient in recipients)
                            Keep(folder, recipient, mail.ToString());
                        recipients.Clear();
                        writer.WriteLine("250 OK: kept");
                    }
                    else if (command == "NOOP")
                        writer.WriteLine("250 OK");
                    else if (command == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        return;
                    }
                    else
                        writer.WriteLine("502 Command not implemented");
                }
            }
        }

        static readonly object keepLock = new object();

        static void Keep(string folder, string recipient, string mail)
        {
            lock (keepLock)
            {
                string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fffffff") + "_" + string.Join("_", recipient.Split(Path.GetInvalidFileNameChars())) + ".eml";
                File.WriteAllText(Path.Combine(folder, name), mail);
                Console.WriteLine("kept " + name);
                Thread.Sleep(1);
            }
        }
    }
}
