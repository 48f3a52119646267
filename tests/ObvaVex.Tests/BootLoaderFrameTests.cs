using ObvaVex.Commissioning.Mobile.Modbus;
using Xunit;

namespace ObvaVex.Tests
{
    public class BootLoaderFrameTests
    {
        [Fact]
        public void AreaRequestIsBuiltAndItsAnswerParsed()
        {
            var request = new SelectTheAreaRequest(0x01B2) { SlaveAddress = 248 };

            Assert.Equal(new byte[] { 248, request.FunctionCode, 2, 0x01, 0xB2 }, request.MessageFrame);

            var response = new SelectTheAreaResponse();
            response.Initialize((byte[])request.MessageFrame.Clone());

            Assert.Equal(0x01B2, response.Area);
        }
    }
}
