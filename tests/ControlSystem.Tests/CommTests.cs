using System;
using System.Data;
using System.Net;
using System.Net.Sockets;
using CommLayerFactory;
using CommonClassLib;
using DBFactory;
using Hosts;
using ICommLayer;
using Model;
using OPCClient;
using SocketsTCPIP;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// The device side is played by the host stand-ins (stubs/Hosts) started in this process.
    /// </summary>
    public class CommTests : IDisposable
    {
        readonly PlcStandIn plc = new PlcStandIn(AppSettings.GetValue("OPCServerNode"), int.Parse(AppSettings.GetValue("OPCServerPort")));

        public CommTests()
        {
            TestDatabase.Reset();
            CGetInfo.AddDeviceInfo();
            CCommonOPCClient.ConnectCount = 0;   // as CStaticClass.ReConnect does
        }

        public void Dispose()
        {
            plc.Stop();
        }

        [Fact]
        public void OrderSentThroughCommModeCreateLandsInDB1()
        {
            plc.Start();
            ISendDeviceOrder sdo = CommModeCreate.CreateSendDeviceOrder(11001);
            Assert.True(sdo.SendDeviceOrder(1, 300, 4, 11001, 2, 1, 1, 3, 2, 2), sdo.CommLayerError);

            // message 1, order 4, task 300 = 01 2C, device 11001 = 2A F9, then the six 16-bit parameters
            Assert.Equal("1 4 1 44 42 249 0 2 0 1 0 1 0 3 0 2 0 2", plc.Handle("read PLC1 DB1 " + CGetInfo.GetDeviceInfo(11001).Dbw1Address + " 18"));
        }

        [Fact]
        public void BytesSetInDB2ComeBackThroughGetDeviceState()
        {
            plc.Start();
            MDevice dev28 = CGetInfo.GetDeviceInfo(65534), conveyor = CGetInfo.GetDeviceInfo(12001);
            plc.Handle("PLC1 DB2 " + conveyor.Dbw2Address + " 0 2 1 44");   // finished task 300

            int[] block = CommModeCreate.CreateGetDeviceState(65534).GetDeviceState(65534, 0);
            int r = conveyor.Dbw2Address - dev28.Dbw2Address;
            Assert.Equal((int)dev28.Dbw2Getlength, block.Length);
            Assert.Equal(2, block[r + 1]);
            Assert.Equal(300, (block[r + 2] << 8) + block[r + 3]);
            Assert.Equal(new[] { 0, 2, 300, 0, 0, 12001 }, CommModeCreate.CreateGetDeviceState(12001).GetDeviceState(12001, 0xFD09));
        }

        [Fact]
        public void RefusedConnectionSetsCommLayerError()
        {
            ISendDeviceOrder sdo = CommModeCreate.CreateSendDeviceOrder(12001);
            Assert.False(sdo.SendDeviceOrder(1, 300, 2, 12001, 12002));
            Assert.NotNull(sdo.CommLayerError);

            IGetDeviceState gds = CommModeCreate.CreateGetDeviceState(65534);
            Assert.Null(gds.GetDeviceState(65534, 0));
            Assert.NotNull(gds.CommLayerError);
        }

        [Fact]
        public void AgvTaskGoesThroughCClientTCPIPAndIsAnswered75Then70()
        {
            DataRow d = new DBOperator().ExceSQL("SELECT F_RemoteIP, F_RemotePort FROM T_Base_Device WHERE F_DeviceIndex=1001").Tables[0].Rows[0];
            AgvStandIn agv = new AgvStandIn(new IPEndPoint(IPAddress.Parse(d["F_RemoteIP"].ToString()), Convert.ToInt32(d["F_RemotePort"])));
            agv.Start();
            try
            {
                ISendDeviceOrder sdo = CommModeCreate.CreateSendDeviceOrder(1001);
                Assert.True(sdo.SendDeviceOrder(1, 123, 2, 1001, 12005, 1, 1, 12006, 1, 1), sdo.CommLayerError);

                byte[] b = new byte[12];
                CClientTCPIP.ClientSocket.ReceiveTimeout = 5000;
                for (int n = 0, r = 1; n < b.Length && r > 0; n += r)
                {
                    r = CClientTCPIP.ClientSocket.Receive(b, n, b.Length - n, SocketFlags.None);
                }
                // [75, 123, 0] queued, then [70, 123, vehicle 1] done, 16-bit words low byte first
                Assert.Equal(new byte[] { 75, 0, 123, 0, 0, 0, 70, 0, 123, 0, 1, 0 }, b);
            }
            finally
            {
                CClientTCPIP.EndConnect();
                agv.Stop();
            }
        }
    }
}
