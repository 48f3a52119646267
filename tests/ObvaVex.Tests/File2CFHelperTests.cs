using System;
using System.IO;
using File2CFHelper.HighLevel;
using File2CFHelper.HighLevel.CD;
using File2CFHelper.HighLevel.CF;
using File2CFHelper.HighLevel.CT;
using Xunit;

namespace ObvaVex.Tests
{
    public class File2CFHelperTests : IDisposable
    {
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose() => Directory.Delete(dir, true);

        private const string Minimal2CF =
            "<FILE_2CF><HEADER GENERATION_DATE=\"20240101120000\"/><DEVICE_DESCRIPTION HW_TYPE=\"X\" FW_VERSION=\"1.0\"/>" +
            "<SV_INFORMATION HW_ID=\"1\"/><SV_VARIABLES><SV_VARIABLE VAR_MNEMONIC_NAME=\"a\"/></SV_VARIABLES>" +
            "<SV_EXTENDED_PORTS><SV_EXTENDED_PORT ID=\"7\" CRC=\"0A1B\"><SV_VARIABLES>" +
            "<SV_VARIABLE VAR_MNEMONIC_NAME=\"SetP\" VAR_DIMENSION=\"16\" VAR_INDEX=\"10\" VAR_TYPE=\"2\" VAR_RW=\"3\"/>" +
            "</SV_VARIABLES></SV_EXTENDED_PORT></SV_EXTENDED_PORTS></FILE_2CF>";

        [Fact]
        public void File2CFIsLoadedSavedAndLoadedBack()
        {
            var path = Path.Combine(dir, "device.2cf");
            File.WriteAllText(path, Minimal2CF);

            var file = new File2CF();
            Assert.True(file.Load(path));
            Assert.Equal("X", file.Device.HWType);
            Assert.Equal("0A1B", file.SVPorts[7].Crc);
            Assert.Equal(10, file.SVPorts[7].Variables["SetP"].Index);

            var copy = Path.Combine(dir, "copy.2cf");
            Assert.True(file.Save(copy));
            var again = new File2CF();
            Assert.True(again.Load(copy));
            Assert.Equal("1.0", again.Device.FWVer);
            Assert.Equal(16, again.SVPorts[7].Variables["SetP"].Dimension);
            Assert.Equal(file.SVPorts[7].Variables["SetP"].RW, again.SVPorts[7].Variables["SetP"].RW);
        }

        [Fact]
        public void BrokenFile2CFIsRefused()
        {
            var path = Path.Combine(dir, "broken.2cf");
            File.WriteAllText(path, "<FILE_2CF><HEADER");

            var file = new File2CF();
            Assert.False(file.Load(path));
            Assert.NotNull(file.ThrownEx);
            // So is a broken log description, as the other low-level readers do
            var logs = new File2CFHelper.LowLevel.FileLEF.FileLEF();
            Assert.ThrowsAny<InvalidOperationException>(() => File2CFHelper.LowLevel.FileLEF.fileLEFIO.ReadFile(path, ref logs));
        }

        [Fact]
        public void File2CTIsSavedAndLoadedBackWithDefaultLanguageFallback()
        {
            var file = new File2CT();
            var english = new Language("en");
            var key = new Key("Temp");
            key.Translations.Add(0, new Translation(0) { Description = "Temperature", ShortDescription = "T" });
            key.Translations.Add(1, new Translation(1) { Description = "Probe 2" });
            english.Keys.Add(key.Name, key);
            file.LanguagesDefinition.Languages.Add("en", english);
            file.LanguagesDefinition.DefaultISO = "en";
            var path = Path.Combine(dir, "texts.2ct");
            Assert.True(file.Save(path));

            var read = new File2CT();
            Assert.True(read.Load(path));

            Assert.Equal("Temperature", read.GetTranslation("en", "Temp"));
            Assert.Equal("T", read.GetTranslation("it", "Temp", File2CT.TranslationItem.ShortDescription));
            Assert.Equal("Probe 2", read.GetTranslation("en", "Temp[1]", File2CT.TranslationItem.Description));
            Assert.Equal("", read.GetTranslation("en", "Unknown"));
        }

        [Fact]
        public void File2CDIsSavedAndLoadedBack()
        {
            var file = new File2CD();
            file.AccessLevels.Add("Service", new AccessLevel("Service") { Level = 2, Password = "1234" });
            var category = new File2CFHelper.HighLevel.CD.Category("Main");
            category.Variables.Add("SetP", "SetP");
            file.Categories.Add("Main", category);
            file.Variables.Add("SetP", new File2CFHelper.HighLevel.CD.Variable("SetP") { AccessLevel = 2, Note = "setpoint" });
            var path = Path.Combine(dir, "display.2cd");
            Assert.True(file.Save(path));

            var read = new File2CD();
            Assert.True(read.Load(path));

            Assert.Equal(2, read.AccessLevels["Service"].Level);
            Assert.Equal("1234", read.AccessLevels["Service"].Password);
            Assert.True(read.Categories["Main"].Variables.ContainsKey("SetP"));
            Assert.Equal("setpoint", read.Variables["SetP"].Note);
        }
    }
}
