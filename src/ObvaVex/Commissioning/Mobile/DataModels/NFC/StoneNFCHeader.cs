/*
 * Decodes a project-identification block of NFC data. LoadInternal reads a project GUID, a
 * four-byte version that ProjectVersionHelper turns into text, and a 32-bit variables geometry
 * value, moving a running offset between reads. The setters are private, so the values change only
 * through loading.
 */
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Utils;
using System;

namespace ObvaVex.Commissioning.Mobile.DataModels.NFC
{
    public class StoneNFCHeader : BaseNFCHeader
    {
        private const int PROJECT_ID_SIZE = 16;
        protected const int PROJECT_VERSION_SIZE = 4;
        private const int GEOMETRY_ID_SIZE = 4;

        /// <summary>
        /// Size is 32, while the fields read here take 24 bytes from the start offset (16+4+4).
        /// </summary>
        public static int Size { get { return 32; } }

        public Guid ProjectGuid { get; private set; }

        /// <summary>
        /// Gets the project GUID as the text that names the product folder in the product paths.
        /// </summary>
        public string ProductDefinitionGUIDString => ProjectGuid.ToString();

        public string ProjectVersion { get; private set; }

        public UInt32 VariablesGeometry { get; private set; }

        protected override bool LoadInternal(byte[] readedBytes, int offset, out string error)
        {
            error = null;
            ProjectGuid = new Guid(readedBytes.Slice(offset, PROJECT_ID_SIZE));
            offset += PROJECT_ID_SIZE;

            byte[] projectVersionBytes = readedBytes.Slice(offset, PROJECT_VERSION_SIZE);
            offset += PROJECT_VERSION_SIZE;

            ProjectVersion = ProjectVersionHelper.ToString(projectVersionBytes);

            VariablesGeometry = BitConverter.ToUInt32(readedBytes.Slice(offset, GEOMETRY_ID_SIZE), 0);
            offset += GEOMETRY_ID_SIZE;

            return true;
        }
    }
}
