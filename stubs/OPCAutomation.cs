// STAND-IN for the OPC DA automation interface (OPCAutomation: OPCServer, OPCGroups, OPCGroup, OPCItems, OPCItem)
// and the OPC server with its S7 PLCs, which cannot be had here. Only the members OPCClient.CCommonOPCClient calls.
// Item IDs are "S7:[<S7 connection>]DB<n>,byte<offset>[,<length>]". Each read and write goes as one text line over
// loopback TCP to the PLC stand-in (stubs/Hosts/PlcStandIn.cs) at <Node>:<appSettings OPCServerPort>:
//   read <connection> <block> <offset> <length>   -> "<byte> <byte> ..."
//   <connection> <block> <offset> <byte> ...      -> "OK"
// and "ERR <text>" on failure, which is thrown here as the real interface throws its COM errors.
using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace OPCAutomation
{
    public class OPCServer
    {
        internal string Node;
        internal int Port;
        readonly OPCGroups groups;

        public OPCServer()
        {
            groups = new OPCGroups(this);
        }

        public OPCGroups OPCGroups { get { return groups; } }

        /// <summary>Fails, as the real one does, when the server cannot be reached.</summary>
        public void Connect(string ProgID, object Node)
        {
            this.Node = Convert.ToString(Node);
            Port = int.Parse(ConfigurationManager.AppSettings["OPCServerPort"]);
            new TcpClient(this.Node, Port).Close();
        }

        public void Disconnect()
        {
            Node = null;
        }

        internal string Request(string line)
        {
            if (Node == null) throw new InvalidOperationException("OPC server not connected");
            using (TcpClient c = new TcpClient(Node, Port))
            {
                StreamReader r = new StreamReader(c.GetStream());
                StreamWriter w = new StreamWriter(c.GetStream());
                w.WriteLine(line);
                w.Flush();
                string answer = r.ReadLine();
                if (answer == null || answer.StartsWith("ERR")) throw new IOException(answer ?? "no answer from the PLC stand-in");
                return answer;
            }
        }
    }

    public class OPCGroups
    {
        readonly OPCServer server;
        internal OPCGroups(OPCServer server) { this.server = server; }

        public OPCGroup Add(object Name)
        {
            return new OPCGroup(server);
        }
    }

    public class OPCGroup
    {
        readonly OPCItems items;
        internal OPCGroup(OPCServer server) { items = new OPCItems(server); }

        public OPCItems OPCItems { get { return items; } }
    }

    public class OPCItems
    {
        static readonly Regex ItemSyntax = new Regex(@"^S7:\[([^\]]+)\](DB\d+),byte(\d+)(?:,(\d+))?$", RegexOptions.IgnoreCase);
        readonly OPCServer server;
        internal OPCItems(OPCServer server) { this.server = server; }

        /// <summary>Rejects an item ID that is not of the form above.</summary>
        public OPCItem AddItem(string ItemID, int ClientHandle)
        {
            Match m = ItemSyntax.Match(ItemID);
            if (!m.Success) throw new ArgumentException("invalid item ID " + ItemID);
            return new OPCItem(server, m.Groups[1].Value + " " + m.Groups[2].Value.ToUpper() + " " + m.Groups[3].Value,
                m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : -1);
        }
    }

    public class OPCItem
    {
        readonly OPCServer server;
        readonly string address;   // "<connection> <block> <offset>"
        readonly int length;       // -1: a single byte

        internal OPCItem(OPCServer server, string address, int length)
        {
            this.server = server;
            this.address = address;
            this.length = length;
        }

        /// <summary>Value is a byte, or a byte[] for an item with a length. Quality 192 = good.</summary>
        public void Read(short Source, out object Value, out object Quality, out object TimeStamp)
        {
            string[] s = server.Request("read " + address + " " + (length < 0 ? 1 : length)).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] b = Array.ConvertAll(s, byte.Parse);
            Value = length < 0 ? (object)b[0] : b;
            Quality = 192;
            TimeStamp = DateTime.Now;
        }

        public void Write(object Value)
        {
            byte[] b = Value as byte[] ?? new byte[] { Convert.ToByte(Value) };
            server.Request(address + " " + string.Join(" ", b));
        }
    }
}
