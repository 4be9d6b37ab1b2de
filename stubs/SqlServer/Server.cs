// Stand-in for SQL Server, which cannot run here: a TDS (SQL Server wire protocol) endpoint on a
// loopback port. It checks each login against the list it is given, reports the version it is
// given, and answers only the permission query from the permissions each login holds.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Server
    {
        //Usage: <port> <version, e.g. 12.0.2000> "<login>:<password>:<PERMISSION>,<PERMISSION>" ...
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args[1], args.Skip(2).ToArray());
            Thread.Sleep(Timeout.Infinite);
        }

        //Listen on a loopback port (0 takes a free one) and return the port.
        public static int Start(int port, string version, string[] logins)
        {
            int[] v = version.Split('.').Select(int.Parse).ToArray();
            byte[] ver = { (byte)v[0], (byte)v[1], (byte)(v[2] >> 8), (byte)v[2] };
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, ver, logins)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void Serve(TcpClient client, byte[] ver, string[] logins)
        {
            string[] login = null;
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] m = Read(stream, out type);
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter w = new BinaryWriter(reply);
                        if (type == 0x12)
                        {
                            //PRELOGIN: VERSION, then ENCRYPTION 0x02 (not supported).
                            w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF });
                            w.Write(ver);
                            w.Write(new byte[] { 0, 0, 2 });
                        }
                        else if (type == 0x10)
                        {
                            string user = Text(m, 40), app = Text(m, 48);
                            string pwd = Encoding.Unicode.GetString(m.Skip(BitConverter.ToUInt16(m, 44)).Take(BitConverter.ToUInt16(m, 46) * 2)
                                .Select(b => (byte)((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4)).ToArray());
                            Console.WriteLine("Login attempt: user " + user + ", application " + app);
                            login = logins.Select(l => l.Split(':', 3))
                                .FirstOrDefault(l => l[0] == user && l[1] == pwd);
                            if (login == null)
                                Error(w, 18456, 14, "Login failed for user '" + user + "'.");
                            else
                            {
                                // A good login gets only LOGINACK and DONE here; SQL Server also
                                // sends ENVCHANGE tokens, such as the database and packet size.
                                Token(w, 0xAD, t =>
                                {
                                    t.Write(new byte[] { 1, 0x74, 0, 0, 4 });
                                    t.Write((byte)"SQL Server stand-in".Length);
                                    t.Write(Encoding.Unicode.GetBytes("SQL Server stand-in"));
                                    t.Write(ver);
                                });
                                Done(w, 0, 0, 0);
                            }
                        }
                        else
                        {
                            int headers = BitConverter.ToInt32(m, 0);
                            string sql = Encoding.Unicode.GetString(m, headers, m.Length - headers);
                            // Only a query holding an IN (...) list is answered, by counting the
                            // quoted names the login holds as permissions; SQL Server would run
                            // the query itself.
                            Match list = Regex.Match(sql, @"\bin\s*\(([^)]*)\)", RegexOptions.IgnoreCase);
                            if (!list.Success)
                                Error(w, 40000, 16, "The SQL Server stand-in does not support: " + sql);
                            else
                            {
                                //One int column, nullable, no name; then the row with the count.
                                w.Write(new byte[] { 0x81, 1, 0, 0, 0, 0, 0, 1, 0, 0x26, 4, 0, 0xD1, 4 });
                                w.Write(Regex.Matches(list.Groups[1].Value, "'([^']*)'")
                                    .Count(q => login[2].Split(',').Contains(q.Groups[1].Value)));
                                Done(w, 0x10, 0xC1, 1);
                            }
                        }
                        Send(stream, reply);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        //One whole message, its packets joined, without their 8-byte headers.
        private static byte[] Read(Stream stream, out byte type)
        {
            MemoryStream m = new MemoryStream();
            byte[] h = new byte[8];
            do
            {
                stream.ReadExactly(h);
                byte[] body = new byte[(h[2] << 8 | h[3]) - 8];
                stream.ReadExactly(body);
                m.Write(body);
            } while ((h[1] & 1) == 0);
            type = h[0];
            return m.ToArray();
        }

        private static void Send(Stream stream, MemoryStream reply)
        {
            int length = (int)reply.Length + 8;
            stream.Write(new byte[] { 4, 1, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 });
            reply.WriteTo(stream);
        }

        //LOGIN7 string: offset and length in characters at the given place, UTF-16LE.
        private static string Text(byte[] m, int at)
        {
            return Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, at), BitConverter.ToUInt16(m, at + 2) * 2);
        }

        private static void Token(BinaryWriter w, byte token, Action<BinaryWriter> body)
        {
            MemoryStream data = new MemoryStream();
            body(new BinaryWriter(data));
            w.Write(token);
            w.Write((ushort)data.Length);
            data.WriteTo(w.BaseStream);
        }

        private static void Error(BinaryWriter w, int number, byte severity, string message)
        {
            Token(w, 0xAA, t =>
            {
                t.Write(number);
                t.Write((byte)1);
                t.Write(severity);
                t.Write((ushort)message.Length);
                t.Write(Encoding.Unicode.GetBytes(message));
                t.Write(new byte[] { 0, 0 });
                t.Write(1);
            });
            Done(w, 2, 0, 0);
        }

        private static void Done(BinaryWriter w, short status, short command, long rows)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }
    }
}
