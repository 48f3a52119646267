/*
 * Declares contracts for LZMA coders: reporting progress as input and output sizes, taking encoder
 * or decoder properties, and writing those properties to a stream.
 */
using System;
using System.IO;

namespace ObvaVex.Compression.LZMA
{
    public interface ICodeProgress
    {
        void SetProgress(Int64 inSize, Int64 outSize);
    };
    public interface ISetCoderProperties
    {
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    }

    public interface ISetDecoderProperties
    {
        void SetDecoderProperties(byte[] properties);
    }

    public interface IWriteCoderProperties
    {
        void WriteCoderProperties(Stream outStream);
    }
}
