using ObvaVex.Communication;
using ObvaVex.Modbus.Device;
using ObvaVex.Modbus.IO;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.Modbus
{
    /// <summary>
    /// Writes a legacy firmware into a device through its bootloader, with the bootloader frames sent by the Modbus master:
    /// remain in bootload, protocol capability, then for each area select, request to send, the data segments, stop,
    /// CRC check (CRC-16 Modbus of the image) and control check; at last reset. The firmware folder holds one image per
    /// area, named by the area number ("1.bin"), written from address 0.
    /// </summary>
    public class BootLoaderManager
    {
        #region Nested types

        public class ProgressEventArgs : EventArgs
        {
            public long UploadedBytes { get; }

            public long TotalBytes { get; }

            public ProgressEventArgs(long uploadedBytes, long totalBytes)
            {
                UploadedBytes = uploadedBytes;
                TotalBytes = totalBytes;
            }
        }

        public class Result
        {
            public OperationResponse Response { get; }

            public string Message { get; }

            public Result(OperationResponse response, string message = null)
            {
                Response = response;
                Message = message;
            }
        }

        /// <summary>
        /// The answer to a command without data: [slave][function code][command]
        /// </summary>
        private class Acknowledge : BootLoaderMessage
        {
            public Acknowledge()
            {
                responseLength = 2;
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// The function code of the bootloader frames (a user-defined Modbus function code)
        /// </summary>
        public const byte FUNCTION_CODE = 0x41;

        private const int MAX_SEGMENT = 240;

        #endregion

        #region Fields

        private readonly ModbusMaster master;
        private readonly byte slaveAddress;

        #endregion

        public event EventHandler<ProgressEventArgs> Progress;

        public BootLoaderManager(ModbusMaster master, byte slaveAddress = 1)
        {
            this.master = master;
            this.slaveAddress = slaveAddress;
        }

        /// <summary>
        /// Writes the images of <paramref name="directory"/>; Request if the device refuses a step, ModbusError if it does not
        /// answer, UnhandledException on any other failure
        /// </summary>
        public Result Start(string directory)
        {
            var images = Directory.GetFiles(directory, "*.bin", SearchOption.AllDirectories)
                .Where(path => ushort.TryParse(Path.GetFileNameWithoutExtension(path), out _))
                .ToDictionary(path => ushort.Parse(Path.GetFileNameWithoutExtension(path)), File.ReadAllBytes);
            if (images.Count == 0)
                return new Result(OperationResponse.Request, "No firmware image");

            long total = images.Values.Sum(image => (long)image.Length);
            long uploaded = 0;
            try
            {
                Execute<Acknowledge>(new RemainInBootloadRequest());
                int segment = Math.Min(MAX_SEGMENT, (int)Execute<ProtocolCapabilityResponse>(new ProtocolCapabilityRequest()).MaxNByteInRX);
                if (segment <= 0)
                    return new Result(OperationResponse.Request, "No data segment size");

                foreach (var image in images.OrderBy(item => item.Key))
                {
                    if (Execute<SelectTheAreaResponse>(new SelectTheAreaRequest(image.Key)).Area != image.Key)
                        return new Result(OperationResponse.Request, $"Area {image.Key} not selected");
                    Thread.Sleep((int)Execute<RequestToSendResponse>(new RequestToSendRequest()).Time);

                    for (int offset = 0; offset < image.Value.Length; offset += segment)
                    {
                        int length = Math.Min(segment, image.Value.Length - offset);
                        var response = Execute<SendDataSegmentResponse>(new SendDataSegmentRequest((uint)offset, image.Value, offset, length));
                        if (response.StartingAddress != offset || response.NOfByte != length)
                            return new Result(OperationResponse.Request, $"Segment at {offset} of area {image.Key} refused");
                        Thread.Sleep((int)response.Time);
                        uploaded += length;
                        Progress?.Invoke(this, new ProgressEventArgs(uploaded, total));
                    }

                    Execute<StopDataResponse>(new StopDataRequest());
                    if (!Execute<GetCRCDefinedAreaResponse>(new CRCDefinedAreaRequest(CRCAreaType.CRC16Modbus)).Compare(CommUtils.Crc16Modbus.Crc16(image.Value.Length, image.Value)))
                        return new Result(OperationResponse.Request, $"Wrong CRC of area {image.Key}");
                    Thread.Sleep((int)Execute<ControlCheckResponse>(new ControlCheckRequest()).Time);
                }

                Execute<Acknowledge>(new ResetIDRequest());
                return new Result(OperationResponse.Ok);
            }
            catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is SlaveException)
            {
                return new Result(OperationResponse.ModbusError, ex.Message);
            }
            catch (Exception ex)
            {
                return new Result(OperationResponse.UnhandledException, ex.Message);
            }
        }

        /// <summary>
        /// Sends a bootloader frame; the answer must repeat its command
        /// </summary>
        private T Execute<T>(BootLoaderMessage request) where T : BootLoaderMessage, new()
        {
            request.SlaveAddress = slaveAddress;
            request.FunctionCode = FUNCTION_CODE;
            T response = master.ExecuteCustomMessage<T>(request);
            if (response.MessageFrame[2] != request.MessageFrame[2])
                throw new IOException($"Answer to command {request.MessageFrame[2]} is for command {response.MessageFrame[2]}");
            return response;
        }
    }
}
