using System;
using ObvaVex.Communication.CommMasterTypes;
using Xunit;

namespace ObvaVex.Tests
{
    public class CommunicationTests
    {
        [Fact]
        public void OemInfoFrameIsBuiltParsedAndRefusedWhenDamaged()
        {
            var info = new OemInfo(new byte[OemInfo.OemInfoSize])
            {
                HeaderVersion = OemInfo.HeaderVersionSupported,
                OemId = Guid.NewGuid(),
                MachineCode = "MC-01",
                OV_OemID = Guid.NewGuid(),
                OV_MachineCode = "OV-02",
                ProductionDate = new DateTime(2024, 5, 6, 7, 8, 9),
                OemField1 = "one",
                OemField2 = "two",
                OemField3 = "three",
                SpareBytes = new byte[OemInfo.SpareBytesLen]
            };

            var bytes = info.GetBytes();
            var parsed = new OemInfo(bytes);

            Assert.Equal(OemInfo.OemInfoSize, bytes.Length);
            Assert.True(parsed.IsValid);
            Assert.Equal(info, parsed);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), parsed.ProductionDate);

            bytes[20] ^= 0x01;
            Assert.False(new OemInfo(bytes).IsValid);
        }

        [Fact]
        public void BleChannelConnectedAgainDeliversEachAnswerOnce()
        {
            var device = new Plugin.BluetoothLE.StandInDevice("Echo");
            device.AddUart(bytes => bytes);
            var channel = new ObvaVex.Communication.CommChannelBluetoothLE();
            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Connect(device));
            // The legacy manager connects the channel again
            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Connect());

            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Send(new byte[] { 1, 2, 3 }));
            var answer = new byte[4];
            Assert.Equal(ObvaVex.Communication.Err.Ok, channel.Receive(answer, 3));
            Assert.Equal(new byte[] { 1, 2, 3, 0 }, answer);
            Assert.NotEqual(ObvaVex.Communication.Err.Ok, channel.Receive(answer, 3, 1));
        }
    }
}
