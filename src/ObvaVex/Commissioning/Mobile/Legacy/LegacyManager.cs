/*
 * Runs a Modbus session with a legacy device and reads its data and files. Connect opens the
 * channel and builds a TCP or RTU master. Load then creates the ModbusManager that every read goes
 * through, so it must run after Connect. Commissioning info and language data both come from file
 * 11 through ReadDataBlocks, which walks header-prefixed compressed blocks and caches each block
 * on disk. When the manager reports a lost connection, control comes back into Disconnect, which
 * stops monitoring and closes the channel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Communication;
using ObvaVex.Components.Services;
using ObvaVex.Modbus.Device;
using ObvaVex.Targeting;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.Legacy
{
  public class LegacyManager
  {
    public const int DEFAULT_MODBUS_SLAVE_ADDRESS = 1;
    public const int STC_FILE_NUMBER = 11;
    public const int LOGS_FILE_NUBER = 1000;
    public const int ALARMS_HISTORY_FILE_NUBER = 3000;

    private IDialogService dialogService;
    /// <summary>
    /// Resolved from IoC on first access and then reused.
    /// </summary>
    public IDialogService DialogService { get { return dialogService ?? (dialogService = IoC.Instance.Resolve<IDialogService>()); } }

    private IPlatformService platformService;
    protected IPlatformService PlatformService { get { return platformService ?? (platformService = IoC.Instance.Resolve<IPlatformService>()); } }

    public ICommChannel Channel { get; set; }
    public ModbusManager ModbusManager { get; private set; }
    public ModbusMaster ModbusMaster { get; set; }
    public ModbusReportSlaveResponse SlaveIDResponse { get; private set; }
    public bool IsInBootMode { get; private set; }

    /// <summary>
    /// False when no channel has been assigned.
    /// </summary>
    public bool Connected => (Channel?.Connected).GetValueOrDefault();

    public event EventHandler<ModbusManager.ModbusExceptionEventArgs> Disconnected;

    public Err Disconnect(ModbusManager.ModbusExceptionEventArgs e)
    {
      // ModbusManager is null until Load has run.
      ModbusManager?.StopMonitoring();

      // Handlers are only notified when exception details are passed, so Disconnect(null) closes
      // the channel without raising the event.
      if (e != null)
        Disconnected?.Invoke(this, e);

      TaskUtils.Delay(200);
      // With no channel there is nothing to close, and the call reports success.
      return Channel?.Disconnect() ?? Err.NoError;
    }

    public Err Connect(ICommChannel channel)
    {
      Channel = channel;
      // Channel is replaced before the connect result is known, so on failure ModbusMaster still
      // belongs to the previous channel.
      Err e = Channel.Connect();
      if (e != Err.NoError)
        return e;

      if (Channel is CommChannelTcp)
      {
        // TCP channels get a receive timeout of 5000 and Modbus TCP framing, and all other channel
        // types get RTU framing.
        Channel.SetReceiveTimeout(5000);
        ModbusMaster = ModbusIpMaster.CreateIp(new ModbusChannelAdapter(Channel));
      }
      else
     
        ModbusMaster = ModbusSerialMaster.CreateRtu(new ModbusChannelAdapter(Channel));

      return Err.NoError;
    }


    //Read DataTime
    public ModbusDateTimeResponse GetDeviceDateTime(byte slaveAddress)
    {
      return ModbusManager.DeviceDateTime(ModbusMaster, slaveAddress);

    }

    //Reads ReportSlaveID
    public ModbusReportSlaveResponse GetReportSlaveID(byte slaveAddress)
    {
      ModbusReportSlaveResponse result = ModbusManager.ReportSlaveID(ModbusMaster, slaveAddress);

      // A reply shorter than 21 bytes counts as no reply, and IsInBootMode keeps its last value.
      if (result == null || result.ByteCount < 21)
        return null;

      // Every valid reply recomputes the flag, so it can switch back to false.
      IsInBootMode = result.Data.HWCode == 0x1e9;

      return result;
    }

    public void Load(ModbusCommandsInfo info, byte slaveAddress, bool useWriteDelay)
    {
      // The size limit handed to the manager is the BLE MTU for Bluetooth LE channels, and
      // otherwise the channel's configured maximum receive message size.
      ModbusManager = new ModbusManager(ModbusMaster, slaveAddress, 
        info.ReadCoils, info.ReadHoldingRegisters, info.WriteSingleCoil, 
        info.WriteSingleRegister, info.WriteMultipleCoils, info.WriteMultipleRegisters, 
        Channel is CommChannelBluetoothLE ? (ushort)((Channel as CommChannelBluetoothLE).BLEConfig.Mtu) : (ushort)Channel.Config.TargetMaxReceiveMessageSize,
        useWriteDelay);
      // Each manager built here reports connection loss into Disconnect.
      ModbusManager.ConnectionLost += ModbusManagerLegacy_ConnectionLost;
    }

    public byte[] ReadLog(int size, int offset, byte slaveAddress, int fileNumber = LOGS_FILE_NUBER)
    {
      return ModbusManager.ReadFile(ModbusMaster, slaveAddress, fileNumber, offset, size, null);
    }

    public byte[] ReadAlarmsHistory(int size, int offset, byte slaveAddress)
    {
      return ModbusManager.ReadFile(ModbusMaster, slaveAddress, ALARMS_HISTORY_FILE_NUBER, offset, size, null);
    }

    public string GetCommissioningInfo(out CommissioningInfo commissioningInfo, byte slaveAddress, LoadingOperation operation = null)
    {
      commissioningInfo = null;
      byte[] dataBlockStc = null;
      // Index 0 selects the first block stored in file 11.
      string result = ReadDataBlocks(STC_FILE_NUMBER, out dataBlockStc, operation, 0, slaveAddress);
      if (!string.IsNullOrWhiteSpace(result))
        return result;

      if (dataBlockStc != null)
      {
        byte[] decompressedData = CompressionHeader.Decompress(dataBlockStc);

        // A block that fails to decompress leaves commissioningInfo null but still returns null,
        // which callers read as success.
        if (decompressedData != null)
          commissioningInfo = CommissioningInfo.Load(decompressedData);
      }
      else
        return ApplicaStrings.UnableToRetrieveFileFromDevice;

      return null;
    }

    public string GetLanguageData(out LanguageData[] languageData, byte slaveAddress, LoadingOperation operation = null)
    {
      languageData = null;
      byte[] dataBlockStc = null;
      // Index 1 skips the first block and reads the second one.
      string result = ReadDataBlocks(STC_FILE_NUMBER, out dataBlockStc, operation, 1, slaveAddress);
      if (!string.IsNullOrWhiteSpace(result))
        return result;
      
      if (dataBlockStc != null)
      {
        byte[] decompressedData = CompressionHeader.Decompress(dataBlockStc);

        if (decompressedData != null)
        {
          TarArchive archive = new TarArchive(decompressedData);
          // Only the first entry of the archive is used.
          TarFile file = archive.Files.FirstOrDefault();

          if (file != null)
          {
            LanguageData data = LanguageData.Load(file.Content);
            if (data != null)
            {
              data.Name = file.Name;
              languageData = new LanguageData[] { data };
            }
          }
        }
      }
      else
        return ApplicaStrings.UnableToRetrieveFileFromDevice;

      return null;
    }

    /// <summary>
    /// Returns null on success with result holding the block's 40-byte header plus its compressed
    /// bytes, or returns an error message with result null.
    /// </summary>
    private string ReadDataBlocks(byte fileID, out byte[] result, LoadingOperation operation, int index, byte slaveAddress)
    {
      result = null;
      FileCacheManager fileCacheManager = new FileCacheManager(PathUtils.Combine(PlatformService.ApplicationDataDirectory, "FileCache"), 30);
      ushort recordOffset = 0;
      for (int i = 0; i <= index; i++)
      {
        // Reads 20 registers, which is 40 bytes, at the current register offset to get the block
        // header.
        ModbusReadFileResponse response = ModbusManager.ReadFileRecord(ModbusMaster, slaveAddress, fileID, recordOffset, 20);
        if (response == null)
          return ApplicaStrings.UnableToRetrieveFileFromDevice;

        CompressionHeader header = CompressionHeader.Parse(response.FirstSubResponseData);

        if (header == null)
          return ApplicaStrings.UnableToRetrieveFileFromDevice;

        if (i < index)
        {
          // Moves past the header and the payload padded to an even length, counted in two-byte
          // registers; for example, CompressedSize 101 gives (40 + 101 + 1) / 2 = 71 registers.
          recordOffset += (ushort)((40u + header.CompressedSize + header.CompressedSize % 2) / 2);
          continue;
        }

        CompressionHeader.FileTypes fileType = (CompressionHeader.FileTypes)header.FileType;
        string extension = string.Empty;
        switch (fileType)
        {
          case CompressionHeader.FileTypes.IECC_FILE:
            extension = ".stc";
            break;

          case CompressionHeader.FileTypes.IECC_ARCHIVE:
            extension = ".tar";
            break;
        }

        // The cache key joins the header GUID, the size and the CRC as hex with no dashes, plus an
        // extension from the file type, so a changed block gets a new key.
        string key = $"{header.Guid.ToString()}#{BitConverter.ToString(BitConverter.GetBytes(header.CompressedSize)).Replace("-", "")}#{BitConverter.ToString(BitConverter.GetBytes(header.Crc)).Replace("-", "")}{extension}";
        string path = fileCacheManager.Retrieve(key);

        if (string.IsNullOrWhiteSpace(path))
        {
          operation?.PushState();
          try
          {
            // ReadFile takes a byte offset, so the register offset is doubled, and Take trims the
            // reply to exactly header plus payload.
            result = ModbusManager.ReadFile(ModbusMaster, slaveAddress, fileID, recordOffset * 2, (int)(header.CompressedSize + 40u), (double progress, double total) => { operation?.UpdateProgress(progress, total); })
             .Take((int)header.CompressedSize + 40).ToArray();
          }
          catch { result = null; }  
         
          operation?.PopState();

          if (result != null)
            fileCacheManager.Store(key, result);
        }
        else
          result = File.ReadAllBytes(path);
      }

      if (result != null)
        return null;

      return ApplicaStrings.UnableToRetrieveFileFromDevice;
    }

    private void ModbusManagerLegacy_ConnectionLost(object sender, ModbusManager.ModbusExceptionEventArgs e)
    {
      Disconnect(e);
    }

  }
}
