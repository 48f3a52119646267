using System.IO;
using System.Linq;
using Xunit;
using Zalmerio.CCFile;

namespace ObvaVex.Tests
{
    public class CCFileTests
    {
        private static byte[] Write(EncryptionMode encryption, VerifyMode verify, IndexTableMode index, string password = null)
        {
            var manager = new CCFileManager { ContainerCode = 955, Encryption = encryption, Verify = verify, IndexTable = index, Password = password };
            manager.AddBlock(new CCBlock(955, 1, new byte[] { 0x41, 0x42, 0x43 }));
            manager.AddBlock(new CCBlock(176, 0, new byte[] { 1, 2, 3, 4, 5 }));
            manager.AddBlock(new CCBlock(955, 2, Enumerable.Range(0, 100).Select(i => (byte)i).ToArray()));
            Assert.Null(manager.Save(out byte[] file));
            return file;
        }

        private static CCFileManager Read(byte[] file, string password = null)
        {
            var manager = new CCFileManager { Password = password };
            manager.ReadFile(file);
            return manager;
        }

        [Theory]
        [InlineData(EncryptionMode.None, VerifyMode.None, IndexTableMode.Random)]
        [InlineData(EncryptionMode.None, VerifyMode.None, IndexTableMode.Sequential)]
        [InlineData(EncryptionMode.AES, VerifyMode.None, IndexTableMode.Random)]
        [InlineData(EncryptionMode.Rijndael, VerifyMode.Crc16, IndexTableMode.RandomAndSequential)]
        [InlineData(EncryptionMode.None, VerifyMode.Crc16, IndexTableMode.Random)]
        public void BlocksWrittenAreReadBack(EncryptionMode encryption, VerifyMode verify, IndexTableMode index)
        {
            var file = Write(encryption, verify, index, "secret");

            var manager = Read(file, "secret");

            Assert.Equal(3, manager.BlocksCount);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, manager.GetBlock(955, 1).Data);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, manager.GetBlock(176).Data);
            Assert.Equal(100, manager.GetBlock(955, 2).Data.Length);
            Assert.Null(manager.GetBlock(955, 7));
        }

        [Fact]
        public void PlainContainerHasTheDocumentedLayout()
        {
            var manager = new CCFileManager { IndexTable = IndexTableMode.Random };
            manager.AddBlock(new CCBlock(955, 1, new byte[] { 0x41, 0x42, 0x43 }));
            manager.Save(out byte[] file);

            Assert.Equal(51, file.Length);
            Assert.Equal(new byte[] { 0x43, 0x43, 0x01, 0x00, 0x00, 0x11, 0x20, 0x00 }, file.Take(8).ToArray());
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, file.Skip(48).ToArray());
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var file = Write(EncryptionMode.AES, VerifyMode.None, IndexTableMode.Random, "secret");

            Assert.Throws<CCFileException>(() => Read(file, "wrong"));
        }

        [Fact]
        public void EncryptedContainerWithoutPasswordGivesNoBlocks()
        {
            var file = Write(EncryptionMode.AES, VerifyMode.None, IndexTableMode.Random, "secret");

            Assert.Equal(0, Read(file).BlocksCount);
            var asking = new CCFileManager();
            asking.ReadFile(file, () => "secret");
            Assert.Equal(3, asking.BlocksCount);
        }

        [Fact]
        public void DamagedContainerIsRefused()
        {
            var file = Write(EncryptionMode.None, VerifyMode.Crc16, IndexTableMode.Random);
            var badCrc = (byte[])file.Clone();
            badCrc[50] ^= 0xFF;
            var badHeader = (byte[])file.Clone();
            badHeader[12] ^= 0x01;

            Assert.Throws<CCFileException>(() => Read(badCrc));
            Assert.Throws<CCFileException>(() => Read(badHeader));
            Assert.Throws<CCFileException>(() => Read(new byte[] { 0x43, 0x43 }));
        }

        [Fact]
        public void SaveFileWritesTheContainerAndPasswordRulesApply()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var manager = new CCFileManager { FileName = path, Encryption = EncryptionMode.AES };
            manager.AddBlock(new CCBlock(5, 0, new byte[] { 9, 9 }));
            Assert.Equal("Password missing", manager.SaveFile());
            manager.Password = new string('x', 17);
            Assert.Equal("Password max length is 16 characters", manager.SaveFile());
            manager.Password = "pw";

            Assert.Null(manager.SaveFile(OutputType.File));

            var read = new CCFileManager { Password = "pw" };
            read.ReadFile(path);
            Assert.Equal(new byte[] { 9, 9 }, read.GetBlock(5).Data);

            // A new password is used by the next save
            manager.Password = "other";
            Assert.Null(manager.SaveFile(OutputType.File));
            read = new CCFileManager { Password = "other" };
            read.ReadFile(path);
            Assert.Equal(new byte[] { 9, 9 }, read.GetBlock(5).Data);
            File.Delete(path);
        }
    }
}
