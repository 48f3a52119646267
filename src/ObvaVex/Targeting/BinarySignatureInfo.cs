/*
 * Mutable value type pairing a signature string and description with a binary type.
 */
using System;

namespace ObvaVex.Targeting
{
    public struct BinarySignatureInfo
    {
        public string Value;
        public string Description;
        public BinaryType Type;
    }
}
