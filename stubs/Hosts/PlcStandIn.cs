// STAND-IN for the S7 PLCs behind the OPC server, which cannot be had here. Holds the data blocks (DB1 orders,
// DB2 feedback, ...) of each S7 connection as bytes, growing as addressed. Serves the OPC automation stand-in
// (stubs/OPCAutomation.cs) one text line per request over TCP, prints every write, and takes the same lines
// from standard input so that a person (or a test) plays the devices:
//   <connection> <block> <offset> <byte> ...      set bytes, e.g. "PLC1 DB2 20 0 2 0 5"
//   read <connection> <block> <offset> <length>   answer the bytes
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Hosts
{
    public class PlcStandIn
    {
        public const string Help = "PLC: <连接> <数据块> <偏移> <字节>...  例 PLC1 DB2 20 0 2 0 5 ；read <连接> <数据块> <偏移> <长度>";
        readonly Dictionary<string, byte[]> blocks = new Dictionary<string, byte[]>();
        readonly TcpListener listener;

        public PlcStandIn(string host, int port)
        {
            listener = new TcpListener(IPAddress.Parse(host), port);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        new Thread(() => Serve(c)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Serve(TcpClient c)
        {
            using (c)
            {
                try
                {
                    StreamReader r = new StreamReader(c.GetStream());
                    StreamWriter w = new StreamWriter(c.GetStream());
                    string line;
                    while ((line = r.ReadLine()) != null)
                    {
                        w.WriteLine(Handle(line));
                        w.Flush();
                    }
                }
                catch (IOException) { }
            }
        }

        byte[] Block(string connection, string block, int end)
        {
            string key = connection + " " + block.ToUpper();
            byte[] b;
            if (!blocks.TryGetValue(key, out b) || b.Length < end)
            {
                Array.Resize(ref b, Math.Max(end, 256));
                blocks[key] = b;
            }
            return b;
        }

        /// <summary>
        /// Handles one line (from the OPC stand-in or from standard input) and returns the answer.
        /// </summary>
        public string Handle(string line)
        {
            string[] s = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                lock (blocks)
                {
                    if (s.Length == 5 && s[0] == "read")
                    {
                        int offset = int.Parse(s[3]), length = int.Parse(s[4]);
                        byte[] b = Block(s[1], s[2], offset + length);
                        byte[] part = new byte[length];
                        Array.Copy(b, offset, part, 0, length);
                        return string.Join(" ", part);
                    }
                    if (s.Length >= 4)
                    {
                        int offset = int.Parse(s[2]);
                        byte[] values = s.Skip(3).Select(byte.Parse).ToArray();
                        values.CopyTo(Block(s[0], s[1], offset + values.Length), offset);
                        Console.WriteLine("PLC写 {0} {1} 偏移{2}: {3}", s[0], s[1].ToUpper(), offset, string.Join(" ", values));
                        return "OK";
                    }
                }
            }
            catch (Exception ex)
            {
                return "ERR " + ex.Message;
            }
            return "ERR " + Help;
        }
    }
}
