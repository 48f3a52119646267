/*
 * Drives ISO 15693 tags through Android's NfcV with raw block commands. ReadEEPROM sends
 * multi-block reads cut at 32-block boundaries and appends each reply without its status byte.
 * WriteEEPROM sends one WriteBlock per four-byte block. Both treat a first reply byte of 0 as
 * success, count an exception or any other reply as a failed attempt followed by a pause, and
 * throw after MAXIMUM_RETRY failures in a row. Nothing here connects or closes the NfcV, so the
 * caller must do that.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Nfc.Tech;

namespace ObvaVex.Mobile.NFC.Extensions {
    /// <summary>
    /// Block numbers go out as two bytes, so only the low 16 bits of startBlock or blockAddress
    /// reach the tag.
    /// </summary>
    public static class NfcVExtensions {
        /// <summary>
        /// Data is separated into blocks of 32-bits (4 bytes) on NfcV.
        /// </summary>
        public const int BLOCK_SIZE = 4;

        /// <summary>
        /// The taga always responds a multiple of 32 (Unless blocks lowers that amount).
        /// </summary>
        public const byte BLOCKS_ALIGNMENT = 32;

        /// <summary>
        /// Max retries to read tag.
        /// </summary>
        public const int MAXIMUM_RETRY = 5;

        /// <summary>
        /// Convert a byte offset to block address.
        /// </summary>
        public static int GetBlockNumber(this int byteOffset) {
            // Example: byte offset 10 is block 2. No base page is added, unlike
            // NTAGI2C.GetPageAddress.
            return (byteOffset / BLOCK_SIZE);
        }

        /// <summary>
        /// Read data from specified Blocks..
        /// </summary>
        /// <param name="startBlock">Starting block address</param>
        /// <param name="blocksCount">The total amount of blocks to read.</param>
        /// <param name="onProgress">Callback for each time atleast a block is read, return the total amount of blocks read.</param>
        /// <remarks>Each block contains 4 bytes of data.</remarks>
        public static byte[] ReadEEPROM(this NfcV nfcv, int startBlock, int blocksCount, Action<int> onProgress = default(Action<int>)) {
            // bytesLeft counts blocks: it starts at blocksCount, and each successful reply
            // subtracts the blocks it requested.
            int bytesLeft = blocksCount;
            int retry = 0;
            List<byte> data = new List<byte>();
            // Ends when every block has been read or after MAXIMUM_RETRY consecutive failures.
            while (bytesLeft > 0 && retry < MAXIMUM_RETRY) {
                byte blockQuantityRequest;
                // Check if we are able to send a request for 32 blocks at a time from the starting location. Example 0, 32, 64.
                // If the reading is outside of this range we need to send smaller requests from a 32 block boundary to the end of the blocks.
                // Example starting location = 57, 57 % 32 = 25, because the tags naturally always respond with 32 block chunks we need
                // to read the remaining 7 blocks, from this request.
                // Max responce size per request is 0x1F (31) or 32 blocks.
                // OPT  READ MULTIPLE BLOCK command can return more blocks than the IC can send back in one reply
                if((startBlock % BLOCKS_ALIGNMENT) == 0 && bytesLeft > BLOCKS_ALIGNMENT) {
                    // Aligned start with more than 32 blocks left, so it asks for all 32 (count
                    // byte 0x1F, which is blocks minus one). For example, start 0 with 40 blocks
                    // reads 32 and then 8.
                    blockQuantityRequest = 0x1F;
                }
                else if((startBlock % BLOCKS_ALIGNMENT) + bytesLeft > BLOCKS_ALIGNMENT) {
                    // The request would cross a 32-block boundary, so it reads up to that
                    // boundary. For example, start 57 gives 57 % 32 = 25, and 32 - 25 - 1 = 6 asks
                    // for 7 blocks, 57 to 63.
                    blockQuantityRequest = (byte)((BLOCKS_ALIGNMENT - (startBlock % BLOCKS_ALIGNMENT)) - 1);
                }
                else {
                    // The rest fits before the boundary, so it asks for exactly what is left; 3
                    // blocks left gives count byte 2.
                    blockQuantityRequest = (byte)(bytesLeft - 1);
                }

                // The block number comes from BitConverter, low byte first on little-endian
                // devices, and the count byte is blocks minus one.
                byte[] commandReadMulti = {
                    0x02, //Request ISO 15693 Tags mode is addressed (with UID)
                    0x33,
                    BitConverter.GetBytes(startBlock)[0],
                    BitConverter.GetBytes(startBlock)[1],
                    blockQuantityRequest,
                    0x00
                };

                byte[] response = new byte[0];
                try {
                    // An exception leaves response empty, so it is counted as a failed attempt
                    // below.
                    response = nfcv.Transceive(commandReadMulti);
                }
                catch (Exception) { }
                if (response.Length > 0 && response[0] == 0) {
                    // retry resets on every success, so only consecutive failures stop the read.
                    retry = 0;
                    startBlock += blockQuantityRequest + 1;
                    bytesLeft -= blockQuantityRequest + 1;
                    // Byte 0 is the status and is dropped. onProgress then gets the running byte
                    // count, four per block, not a block count.
                    data.AddRange(response.Skip(1));

                    // Notify progress
                    onProgress?.Invoke(data.Count);
                }
                else {
                    // Retry while trying to read
                    ++retry;
                    // Delay before retry
                    ObvaVex.Utils.TaskUtils.Delay(100);
                }
            }

            // retry reaches MAXIMUM_RETRY only when the loop stopped on failures; a complete read
            // returns all its bytes normally.
            if (retry == MAXIMUM_RETRY) {
                // Reached maximum retry. TAG lost
                throw new Exception(Mobile.Resources.MobileStrings.MaxRetryException);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Write data to specified Block.
        /// </summary>
        /// <param name="startBlock">Starting block address</param>
        /// <param name="data">Absolute address to write</param>
        /// <remarks>
        /// OPTION State: Tag respects RF collision avoidance when programming multiple blocks.
        /// Tag prevents executing 2 blocks programming cycles at the same time. This can slow
        /// the request when reporting progress on every block write. OPT required to be submited
        /// in every block request.
        /// </remarks>
        public static void WriteEEPROM(this NfcV nfcv, int startBlock, byte[] data, Action<int> onProgress = default(Action<int>)) {
            // Calculate block count based on data length
            int blockCount = ((data.Length + BLOCK_SIZE - 1) / BLOCK_SIZE);

            // blockCount rounds up: a 10-byte array gives 3 blocks, and the last block keeps the
            // tag's current bytes past the data. onProgress gets the bytes written so far: 4, 8 and so on.
            for (int currentStartBlock = startBlock; currentStartBlock < (startBlock + blockCount); currentStartBlock++) {
                byte[] dataToWrite = new byte[BLOCK_SIZE];
                int length = Math.Min(BLOCK_SIZE, data.Length - ((currentStartBlock - startBlock) * BLOCK_SIZE));
                if (length < BLOCK_SIZE) {
                    dataToWrite = nfcv.ReadEEPROM(currentStartBlock, 1).Take(BLOCK_SIZE).ToArray();
                }
                // Copies block n from byte offset n * 4 of data into a fresh array, because
                // WriteBlock requires exactly BLOCK_SIZE bytes.
                Array.Copy(data, (currentStartBlock - startBlock) * BLOCK_SIZE, dataToWrite, 0, length);
                WriteBlock(nfcv, currentStartBlock, dataToWrite);

                // Notify about progress
                onProgress?.Invoke(((currentStartBlock - startBlock) * BLOCK_SIZE) + length);
            }
        }

        /// <summary>
        /// Throws once its retries are used up. Inside WriteEEPROM that stops at the failing block,
        /// and the earlier blocks stay written.
        /// </summary>
        public static void WriteBlock(this NfcV nfcv, int blockAddress, byte[] data) {
            if (data.Length != BLOCK_SIZE) {
                throw new Exception(string.Format(Mobile.Resources.MobileStrings.WrongLengthException, BLOCK_SIZE));
            }

            int retry = 0;
            while (retry < MAXIMUM_RETRY) {
                // Rebuilt on every attempt with the same bytes: flags 2, command 0x31, two address
                // bytes, then the four data bytes.
                byte[] cmd = new byte[] {
                    2,
                    0x31,
                    BitConverter.GetBytes(blockAddress)[0],
                    BitConverter.GetBytes(blockAddress)[1],
                    data[0],
                    data[1],
                    data[2],
                    data[3]
                };

                // Send command
                byte[] response = new byte[0];
                try {
                    response = (nfcv.Transceive(cmd));
                }
                catch (Exception) { }

                // Evaluate response and check if tag was lost
                if(response.Length > 0 && response[0] == 0) {
                    // A status byte of 0 ends the loop. Any other reply, an empty one, or an
                    // exception counts as a failed attempt.
                    break;
                }
                else {
                    ++retry;
                    // Delay before retry
                    ObvaVex.Utils.TaskUtils.Delay(100);
                }
            }

            if (retry == MAXIMUM_RETRY) {
                // Reached maximum retry. TAG lost
                throw new Exception(Mobile.Resources.MobileStrings.MaxRetryException);
            }
        }
    }
}
