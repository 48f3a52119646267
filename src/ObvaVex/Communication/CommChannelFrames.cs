using System;
using System.Text;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Protokół drugiego poziomu realizujący komunikację w formie ramek.
    /// </summary>
    /// <remarks>
    /// Ramka sequenceId(1) + type(1) + payloadLength(2) + payload.
    /// </remarks>
    class CommChannelFrames : CommChannel2ndLevelBase
    {
        #region Consts

        #region Header fields

        private const int HEADER_SEQUENCEID_SIZE = 1; //byte
        private const int HEADER_TYPE_SIZE = 1; //byte
        private const int HEADER_SIZE_SIZE = 2; //short

        #endregion

        #region Offsets

        private const int HEADER_TYPE_OFFSET = HEADER_SEQUENCEID_SIZE;
        private const int HEADER_SIZE_OFFSET = HEADER_TYPE_OFFSET + HEADER_TYPE_SIZE;

        #endregion

        //Nagłówek frame'u.
        protected const int HEADER_SIZE = HEADER_SEQUENCEID_SIZE + HEADER_TYPE_SIZE + HEADER_SIZE_SIZE;

        //Stopka frame'u.
        private const int FOOTER_SIZE = 0;

        //Ilość bajtów zajętych przez informację o długości message
        private const int MSG_LEN_SIZE = 4;
        #endregion

        const int DEFAULT_RETRIES = 0;

        /// <summary>
        /// Nowe wystąpienie klasy.
        /// </summary>
        public CommChannelFrames(ICommChannel channel)
        {
            messageLengthSize = MSG_LEN_SIZE;

            this.channel = channel;
            //narazie nierograniczone
            ReceiveBufferSize = 0;
            SendBufferSize = 0;

            receiveMsgBuffer = new byte[0];
            specs = new Specs()
            {
                DefaultRetries = DEFAULT_RETRIES,
                HeaderSize = HEADER_SIZE,
                PayloadSizeOffset = HEADER_SIZE_OFFSET,
                PayloadSizeSize = HEADER_SIZE_SIZE,
                FooterSize = FOOTER_SIZE
            };

            configured = false;
        }

        #region Frame Box and Unbox

        /// <summary>
        /// Zakłada ramkę na ładunek.
        /// </summary>
        /// <param name="sequenceId">Iodentyfikator sekwencji.</param>
        /// <param name="frameType">Typ ramki.</param>
        /// <param name="payload">Ładunek.</param>
        /// <returns>Ramka ze zdefiniowanym typem i ładunkiem.</returns>
        protected override byte[] Box(byte sequenceId, FrameType frameType, byte[] payload)
        {
            byte[] frame = new byte[HEADER_SIZE + payload.Length];

            int index = 0;

            System.Buffer.BlockCopy(BitConverter.GetBytes((short)sequenceId), 0, frame, index, HEADER_SEQUENCEID_SIZE);
            index += HEADER_SEQUENCEID_SIZE;

            System.Buffer.BlockCopy(BitConverter.GetBytes((short)frameType), 0, frame, index, HEADER_TYPE_SIZE);
            index += HEADER_TYPE_SIZE;

            System.Buffer.BlockCopy(BitConverter.GetBytes(payload.Length), 0, frame, index, HEADER_SIZE_SIZE);
            index += HEADER_SIZE_SIZE;

            System.Buffer.BlockCopy(payload, 0, frame, index, payload.Length);

            return frame;
        }

        /// <summary>
        /// Zdejmuje ramkę.
        /// </summary>
        /// <param name="frame">Ramka do rozpakowania.</param>
        /// <param name="sequenceId">Identyfikator sekwencji (zwracany).</param>
        /// <param name="frameType">Typ ramki (zwracany).</param>
        /// <returns>Rozpakowany ładunek lub null.</returns>
        protected override byte[] UnBox(byte[] frame, out byte sequenceId, out FrameType frameType)
        {
            sequenceId = 0x00;
            frameType = FrameType.Busy;

            if (frame.Length < HEADER_SIZE)
                return null;

            int index = 0;

            sequenceId = frame[index];
            index += HEADER_SEQUENCEID_SIZE;

            frameType = (FrameType)frame[index];
            index += HEADER_TYPE_SIZE;

            int length = BitConverter.ToUInt16(frame, index);
            index += HEADER_SIZE_SIZE;

            //test end for Ack and Nak
            if (length == 0 && index == frame.Length)
                return new byte[0];

            if ((frame.Length - index) < length)
                return null;

            byte[] payload = new byte[length];
            System.Buffer.BlockCopy(frame, index, payload, 0, length);

            return payload;
        }
        
        #endregion

        /// <summary>
        /// Zwraca ramkę z określonego źródła.
        /// </summary>
        /// <param name="frameInfo">Informacje z frame'a z określonego źródła (zwracane).</param>
        /// <returns>Kod błędu.</returns>
        protected override Err ReceiveFrame(out FrameInfo frameInfo)
        {
            var result = base.ReceiveFrame(out frameInfo);

            if (result != Err.Ok)
                return result;

            if (frameInfo.Payload == null)
                return CommErr.SetErr(Err.Layer2ndLevel_InvalidResponse, frameInfo.PayloadSize); //Problem z rozmiarem bloku danych.


            return result;
        }
    }
}
