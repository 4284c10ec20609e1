// Starts the stand-ins for the outside hosts (see the top of each file) and reads lines for the PLC stand-in
// from standard input.
//   Hosts.exe <AGV server ip:port, device 1001's F_RemoteIP:F_RemotePort> <management web API prefix>
// The PLC stand-in listens at the program's settings OPCServerNode:OPCServerPort (Hosts.exe.config = src/App.config).
using System;
using System.Configuration;
using System.Net;

namespace Hosts
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("用法: Hosts.exe <AGV服务器ip:端口> <管理系统WebAPI前缀>   例 Hosts.exe 127.0.0.1:6000 http://localhost:58926/");
                return 1;
            }
            string node = ConfigurationManager.AppSettings["OPCServerNode"];
            int port = int.Parse(ConfigurationManager.AppSettings["OPCServerPort"]);
            string[] agv = args[0].Split(':');
            PlcStandIn plc = new PlcStandIn(node, port);
            plc.Start();
            new AgvStandIn(new IPEndPoint(IPAddress.Parse(agv[0]), int.Parse(agv[1]))).Start();
            new ManageApiStandIn(args[1]).Start();
            Console.WriteLine("PLC {0}:{1}  AGV {2}  WebAPI {3}", node, port, args[0], args[1]);
            Console.WriteLine(PlcStandIn.Help);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0) Console.WriteLine(plc.Handle(line));
            }
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);//标准输入关闭后（如在后台运行）继续服务
            return 0;
        }
    }
}
