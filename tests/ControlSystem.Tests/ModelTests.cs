using Model;
using Xunit;

namespace ControlSystem.Tests
{
    public class ModelTests
    {
        [Fact]
        public void CGetInfoLoadsDevicesAndErrorsFromTheMonitorDatabase()
        {
            TestDatabase.Reset();
            CGetInfo.AddDeviceInfo();
            CGetInfo.AddDeviceErrors();

            MDevice plc = CGetInfo.GetDeviceInfo(65534);
            Assert.Equal(28, plc.DeviceKind);
            Assert.Equal("PLC1", plc.S7Connection);
            Assert.Equal("SocketsTCPIP", CGetInfo.GetDeviceInfo(1001).CommType);
            Assert.Null(CGetInfo.GetDeviceInfo(99999));
            Assert.Equal("取货无货", CGetInfo.GetErrorInfo(int.Parse("1" + CGeneralFunction.STACKEMPTYOUTPUT)).ErrorName);
            Assert.Null(CGetInfo.GetErrorInfo(1777));
        }
    }
}
