using ObvaVex.Modbus.Message;
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    /// <summary>
    /// A frame of the bootloader protocol, sent through the Modbus master:
    /// [slave address][function code][command][data...], without checksum.
    /// A request builds its frame in its constructor; a response is filled from the received frame by <see cref="Initialize"/>.
    /// </summary>
    public abstract class BootLoaderMessage : ModbusMessage
    {
        private const int COMMAND_INDEX = 2;

        /// <summary>
        /// Number of bytes of the expected response after the slave address, without checksum;
        /// 0 when the response gives its own length
        /// </summary>
        protected int responseLength;

        public int ResponseLength => responseLength;

        protected Exception WrongFrameExp
        {
            get { return new FormatException("Wrong bootloader frame"); }
        }

        /// <summary>
        /// Creates the frame of a request: <paramref name="length"/> bytes after the slave address, the command at index 2
        /// </summary>
        protected void BuildFrame(int length, byte command)
        {
            MessageFrame = new byte[length + 1];
            MessageFrame[COMMAND_INDEX] = command;
        }

        public override void Initialize(byte[] frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof(frame));
            }
            MessageFrame = frame;
            FillResponse();
        }

        /// <summary>
        /// Reads the fields of a response from <see cref="MessageFrame"/>
        /// </summary>
        protected virtual void FillResponse()
        {
            if (MessageFrame.Length <= COMMAND_INDEX)
            {
                throw WrongFrameExp;
            }
        }
    }
}
