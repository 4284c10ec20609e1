/*
 * Checks that the comm layer fails cleanly when no PLC answers, after a reset database, a reloaded
 * device cache and a cleared connect counter. A send returns false and a state read returns null,
 * and each object keeps a CommLayerError.
 */
using CommLayerFactory;
using ICommLayer;
using Model;
using OPCClient;
using Xunit;

namespace ControlSystem.Tests
{
    /// <summary>
    /// The comm layer when no PLC stand-in answers.
    /// </summary>
    public class CommTests
    {
        public CommTests()
        {
            TestDatabase.Reset();
            CGetInfo.AddDeviceInfo();
            CCommonOPCClient.ConnectCount = 0;   // as CStaticClass.ReConnect does
        }

        [Fact]
        public void RefusedConnectionSetsCommLayerError()
        {
            ISendDeviceOrder sdo = CommModeCreate.CreateSendDeviceOrder(12001);
            // The refused connection shows up as false, not as an exception, because an exception
            // would fail the test.
            Assert.False(sdo.SendDeviceOrder(1, 300, 2, 12001, 12002));
            Assert.NotNull(sdo.CommLayerError);

            IGetDeviceState gds = CommModeCreate.CreateGetDeviceState(65534);
            Assert.Null(gds.GetDeviceState(65534, 0));
            Assert.NotNull(gds.CommLayerError);
        }
    }
}
