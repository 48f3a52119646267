/*
 * Packs configurations into a binary layout and reads their names back.
 * GenerateBinaryConfiguration writes a flags byte, a length-prefixed, null-terminated ASCII name,
 * a count of RAM parameters and one record per parameter. It then checks the total length, takes a
 * CRC of the bytes and wraps them with CompressionHeader. GenerateBinaryConfigurations joins such
 * blocks into one wrapped set and folds each block CRC into a single value.
 * GetEmbeddedConfigurationsNames walks a set after its outer header to recover each name and
 * autostart flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.BusinessModels
{
	public static class BinaryConfig
	{
		/// <summary>
		/// The reader assumes the outer header and every inner header each take this many bytes.
		/// </summary>
		const int HEADER_SIZE = 40;

		public static KeyValuePair<string, bool>[] GetEmbeddedConfigurationsNames(byte[] data, out uint crc)
		{
			var result = new KeyValuePair<string, bool>[0];
			crc = 0;

			int offset = 0;
			// The outer header is only checked for parsing here; its fields are not used.
			CompressionHeader decompressionHeader = CompressionHeader.Parse(data.Slice(offset, HEADER_SIZE));

			if(decompressionHeader == null)
				return null;

			offset += HEADER_SIZE;

			if(offset >= data.Length)
				return null;

			var list = new List<KeyValuePair<string, bool>>();

			// The CRC covers each inner header and its block in turn, but not the outer header.
			Crc32 u = new Crc32();

			// Each pass reads one inner header and the block it describes. A header that fails to
			// parse, or data ending early, returns the still-empty result, so names read so far
			// are dropped and crc stays 0.
			do
			{
				byte[] compressionHeaderBytes = data.Slice(offset, HEADER_SIZE);
				u.Update(compressionHeaderBytes);

				decompressionHeader = CompressionHeader.Parse(compressionHeaderBytes);

				if(decompressionHeader == null)
					return result;

				offset += HEADER_SIZE;
				if(offset >= data.Length)
					return result;

				byte[] buffer = data.Slice(offset, (int)decompressionHeader.CompressedSize);
				u.Update(buffer);

				offset += (int)decompressionHeader.CompressedSize;
				if(offset > data.Length)
					return result;

				// Bit 7 of the first byte is the autostart flag, and the second byte is the name
				// length plus one for the terminator; e.g. bytes 0x80, 4, "Cfg", 0 give ("Cfg",
				// true).
				bool autostart = (buffer[0] & 0x80) == 0x80;
				int nameLength = buffer[1] - 1;
				byte[] nameData = buffer.Skip(2).Take(nameLength).ToArray();
				string name = Encoding.ASCII.GetString(nameData);

				list.Add(new KeyValuePair<string, bool>(name, autostart));

			} while(offset < data.Length);

			result = list.ToArray();
			crc = u.Value;

			return result;
		}

		public static byte[] GenerateBinaryConfiguration(Configuration configuration, CommissioningLayoutInfo layoutInfo, out uint crc32)
		{
			List<byte> decompressedData = new List<byte>();

			int expectedSize = 0;

			byte flags = 0;

			if(configuration.AutoStart)
				flags |= 0x80;

			decompressedData.Add(flags);
			expectedSize += 1;

			// The length byte counts the terminator, so "Cfg" gives 4.
			byte nameSize = (byte)(configuration.Name.Length + 1);
			byte[] nameData = System.Text.Encoding.ASCII.GetBytes(configuration.Name);

			decompressedData.Add(nameSize);
			decompressedData.AddRange(nameData);
			decompressedData.Add(0x00); //null termination

			expectedSize += 1; //nameSize
			expectedSize += configuration.Name.Length;
			expectedSize += 1; //null termination

			// RAM-segment parameters go to the commissioning group and all others to tuning.
			// Parameters with no layout entry are left out. Adding the same parameter twice
			// throws.
			Dictionary<Parameter, ParameterLayoutInfo> commissioningParameters = new Dictionary<Parameter, ParameterLayoutInfo>();
			Dictionary<Parameter, ParameterLayoutInfo> tuningParameters = new Dictionary<Parameter, ParameterLayoutInfo>();

			foreach(ConfigurationParameter par in configuration.Parameters)
			{
				var parLayoutInfo = layoutInfo.GetParameter(par.Name);

				if(parLayoutInfo != null)
				{
					if(parLayoutInfo.Segment == SegmentKind.Ram)
						commissioningParameters.Add(par, parLayoutInfo);
					else
						tuningParameters.Add(par, parLayoutInfo);
				}
			}

			// Only the RAM count is written. Tuning records follow the commissioning ones with no
			// count of their own, because the Concat below emits commissioning first.
			var size = BitConverter.GetBytes((ushort)commissioningParameters.Count);
			decompressedData.AddRange(size);
			expectedSize += 2;

			foreach(var item in commissioningParameters.Concat(tuningParameters))
			{
				var par = item.Key;
				var info = item.Value;

				// A record is the first three offset bytes from BitConverter plus a header byte
				// with the bit index in the high nibble and the byte size in the low nibble; e.g.
				// a 16-bit value at bit 0 gets header 0x02.
				uint sizeInData = par.DataKind.GetSizeBit() / 8;

				byte[] offset = BitConverter.GetBytes(info.Offset).Take(3).ToArray();
				byte parHeader = 0;
				parHeader |= (byte)((info.Bit) << 4);
				parHeader |= (byte)(sizeInData & 0x0f);

				byte[] parData = DataTypeConverter.ConvertValue(par.ValueUnion.Value, par.DataKind, 1);

				// String kinds get header 0xff, with their leading byte or bytes stripped (1 for
				// SE_ASCII, 2 for the null-ended kind). The rest is prefixed with a 2-byte length,
				// and the offset moves past the stripped bytes; e.g. 5 payload bytes give 7 data
				// bytes.
				if(par.DataKind.MatchWith(DataKind.SE_ASCII | DataKind.SE_ASCII_NULL_ENDED))
				{
					parHeader = 0xff;

					int removeSize = par.DataKind == DataKind.SE_ASCII ? 1 : 2;
					byte[] payLoad = parData.Skip(removeSize).ToArray();

					parData = (BitConverter.GetBytes((ushort)payLoad.Length).Concat(payLoad)).ToArray();

					offset = BitConverter.GetBytes(info.Offset + removeSize).Take(3).ToArray();
					sizeInData = (uint)parData.Length;
				}

				decompressedData.AddRange(offset);
				decompressedData.Add(parHeader);
				decompressedData.AddRange(parData);

				// Each record adds 4 bytes for offset and header plus its data size. A zero size,
				// which comes from a kind under 8 bits, is counted as one byte.
				expectedSize += 4;
				expectedSize += sizeInData > 0 ? (int)sizeInData : 1;
			}

			// The running total catches any record whose converted data length differs from the
			// size computed for it.
			if(decompressedData.Count != expectedSize)
				throw new Exception(string.Format("Wrong binary configuration size! Expected {0}B instead of {1}B!", expectedSize, decompressedData.Count));

			var decompressedBuffer = decompressedData.ToArray();

			// The CRC is taken over the unwrapped bytes, before CompressionHeader adds its header.
			crc32 = Crc32.GetCrc(decompressedBuffer);

			return CompressionHeader.Compress(decompressedBuffer, Compression.CompressionType.None, CompressionHeader.FileTypes.Configuration_V3, Compression.CompressionLevel.Level4);
		}

		public static byte[] GenerateBinaryConfigurations(IList<Configuration> embeddedConfigurations, CommissioningInfo commissioningInfo, out uint crc)
		{
			crc = 0;
			Crc32 u = new Crc32();
			byte[] confs = new byte[0];
			// An empty list returns null and leaves crc at 0.
			if(embeddedConfigurations.Count > 0)
			{
				// Each block uses the "Parameters" layout. Its CRC comes back through the reused
				// out variable and is fed into the running CRC.
				for(int i = 0; i < embeddedConfigurations.Count; i++)
				{
					byte[] conf = GenerateBinaryConfiguration(
						embeddedConfigurations[i], commissioningInfo.GetLayout("Parameters"), out crc);
					u.Update(crc);
					confs = confs.Append(conf);
				}
				crc = u.Value;

				return CompressionHeader.Compress(confs,
					Compression.CompressionType.None, CompressionHeader.FileTypes.ConfigurationSet_V3, Compression.CompressionLevel.Level4);
			}

			return null;
		}
	}
}
