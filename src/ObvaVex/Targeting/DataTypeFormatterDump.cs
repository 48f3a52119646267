/*
 * Turns a byte array into a row of two-digit hexadecimal pairs and reads such a row back. Only the
 * byte-array ToString is overridden. Parsing splits the text into pairs and converts each pair
 * with the inherited ValueBase of 16. One shared instance is built lazily through Instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ObvaVex.Targeting.Resources;
using ObvaVex.Utils;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and parses byte array values to a set of hexadecimal numbers separated by spaces.
    /// </summary>
    public sealed class DataTypeFormatterDump : DataTypeFormatterInteger
    {
        /// <summary>
        /// Cache behind Instance, filled on the first access; the private constructor leaves
        /// Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterDump instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterDump"/> class.
        /// </summary>
        public static DataTypeFormatterDump Instance =>
            instance ?? (instance = new DataTypeFormatterDump());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.MemoryDump;

        /// <summary>
        /// Gets the value base.
        /// </summary>
        public override int ValueBase => 16;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterDump"/> class.
        /// </summary>
        DataTypeFormatterDump() { }
       
        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(byte[] value)
        {
            // Each byte becomes two upper-case digits plus a space, trailing space included:
            // {0x01, 0xAB} gives "01 AB " and an empty array gives an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (byte v in value)
                sb.AppendFormat("{0:X2} ", v);
            return sb.ToString();
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Byte[]"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out Byte[] result)
        {
            // The try also catches a null text, which fails in the foreach, and any Convert
            // failure. Both are reported with the memory-dump message and a null result.
            try
            {
                List<string> list = new List<string>();

                // True while the last token holds one digit and may still take a second.
                bool separate = false;
                foreach (char c in text)
                {
                    if (char.IsWhiteSpace(c))
                    {
                        // Whitespace closes the current token, so the text 1 2 yields two
                        // one-digit bytes, 0x01 and 0x02.
                        separate = false;
                        continue;
                    }

                    if (!c.IsHexadecimal())
                    {
                        // A character the IsHexadecimal check rejects stops the parse with a null
                        // result and its own dump-format message.
                        result = null;
                        return TargetingStrings.InvalidDumpFormat;
                    }

                    if (separate)
                    {
                        // The second digit completes the pair and closes it, so a third digit
                        // starts a new byte: ABC gives 0xAB and 0x0C, and 01AB gives 0x01 and
                        // 0xAB.
                        list[list.Count - 1] += c.ToString();
                        separate = false;
                    }
                    else
                    {
                        list.Add(c.ToString());
                        separate = true;
                    }
                }

                // Empty or all-whitespace text yields a zero-length array and success. The
                // trailing space that ToString writes is skipped the same way, so its output
                // parses back.
                result = new byte[list.Count];
                for (int i = 0; i < list.Count; i++)
                    result[i] = Convert.ToByte(list[i], this.ValueBase);

                return null;
            }
            catch
            {
                result = null;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.MemoryDump);
            }
        }
    }
}
