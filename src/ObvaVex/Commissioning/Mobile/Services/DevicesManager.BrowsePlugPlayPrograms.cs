/*
 * Lists the plug-and-play programs on the connected USB pen drive or SD card. It returns an empty
 * list when there is no connection or the device is neither USB nor SD. It reads the PJ folder
 * through SelectFileInfo and ReadObjectFromDevice. Each matching program descriptor adds one
 * entry, flagged by whether its two companion files could also be read.
 */
using File2CFHelper.HighLevel.CF;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class DevicesManager
    {
        /// <summary>
        /// Scan the drive for PJ programs folder
        /// </summary>
        public List<PJProgFolder> BrowsePlugPlayPrograms()
        {
            List<PJProgFolder> folders = new List<PJProgFolder>();
            // Without a connection there is no device to read, so the empty list is returned at
            // once.
            if (!HasConnection) { return folders; }

            // Currently, PnP is not supported by OCM and pCo modules
            bool usb = CurrentDevice.ConnectionString is USBDevice;
            bool sd = CurrentDevice.ConnectionString is SDDevice;
            if (!usb && !sd) { return folders; }

            // Select the correct path
            string path = string.Empty;
            // SD paths stay relative to the empty root; only USB gets the pen drive prefix, so
            // "PJ/" becomes "/UsbPenDrive/PJ/" there.
            if (usb)
            {
                path += @"/UsbPenDrive/";
            }

            // Select the content of the folder in the USB pendrive or SD card
            List<FileInfo> files = SelectFileInfo(path);
            // Checks that the drive root can be listed before the PJ folder is tried; the root
            // list itself is then discarded.
            if (files == null) { return folders; }

            string progPath = path + @"PJ/";
            files = SelectFileInfo(progPath);
            if (files == null) { return folders; }

            // Find all the .prg files
            foreach (FileInfo file in files)
            {
                // The extension loses its leading dots and both sides are lower-cased. A name
                // matches when it contains that text anywhere, not only at its end.
                if (file.FileName.ToLower().Contains(ResourceHelper.PJEXT.TrimStart(new char[] { '.' }).ToLower()))
                {
                    Prg2CfFile prg = new Prg2CfFile(string.Empty, string.Empty, string.Empty, string.Empty);
                    // Only files whose descriptor can be read into prg produce an entry;
                    // unreadable ones are skipped silently.
                    if (ReadObjectFromDevice(file.FileName + ResourceHelper.MEMORY, progPath, prg, out string grr))
                    {
                        bool exist = true;
                        // The &= does not short-circuit, so both companion reads always run.
                        // HasCompleteFiles is true only if both succeed.
                        exist &= ReadObjectFromDevice(prg.NSCTFileName, progPath, new byte[] { }, out grr);
                        exist &= ReadObjectFromDevice(prg.PSCTFileName, progPath, new byte[] { }, out grr);

                        folders.Add(new PJProgFolder()
                        {
                            PrgName = prg.PRGName,
                            Description = prg.Description,
                            HasCompleteFiles = exist
                        });
                    }
                }
            }

            return folders;
        }
    }
}
