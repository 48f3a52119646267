using ObvaVex.Components.Entities;

namespace ObvaVex.Commissioning.Mobile.NFC.DataModels
{
    /// <summary>
    /// A variable in the data area of the NFC tag, placed by its bit offset and bit size. A size that is
    /// not a whole number of bytes is a single bit, kept in <see cref="Memory"/> at its place in the byte.
    /// </summary>
    public class NFCMemorySection : NotificableEntity
    {
        private byte[] memory;

        /// <summary>
        /// Gets the name of the variable.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the offset of the variable in the data area, in bits.
        /// </summary>
        public uint BitOffset { get; }

        /// <summary>
        /// Gets the size of the variable, in bits.
        /// </summary>
        public uint BitSize { get; }

        /// <summary>
        /// Gets or sets the bytes of the variable; a change raises PropertyChanged.
        /// </summary>
        public byte[] Memory
        {
            get { return memory; }
            set { SetProperty(ref memory, value); }
        }

        /// <summary>
        /// Creates a section at the given byte offset and bit of the data area.
        /// </summary>
        /// <param name="name">The name of the variable.</param>
        /// <param name="offset">The offset of the variable, in bytes.</param>
        /// <param name="bit">The bit of the variable from the offset.</param>
        /// <param name="bitSize">The size of the variable, in bits.</param>
        public NFCMemorySection(string name, uint offset, uint bit, uint bitSize)
        {
            Name = name;
            BitOffset = offset * 8 + bit;
            BitSize = bitSize;
        }
    }
}
