/*
 * Keeps a queue of firmware files keyed by target, guarded by _sync, which AddFirmware and
 * RemoveFirmware change and HasFirmwareUpdateChanges reports on. WriteFirmware takes a snapshot
 * and empties the queue, puts the chassis last, marks the chassis InUse and runs WriteImage for
 * each entry over the port given by WithPort. WriteImage reads a HEX file, erases room for the
 * image and writes it in 1024-byte pieces at their offsets, then saves and resets the target. It
 * raises ImageEvent as well only when the target is the chassis. An exception from any target ends
 * the run: it is traced, reported as cancelled, and the earlier state is restored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common;
using GarvoNia.Common.Communication;
using GarvoNia.Common.Util;
using GarvoNia.Modules.sytaZoModules;

namespace GarvoNia.Chassis
{
    /// <summary>
    /// Firmware queued for the chassis and its modules, written by UpdateGauge: each image is
    /// erased, written, the target's calibration saved and the target reset, the modules first
    /// and the chassis last, with FirmwareUpdateProgress telling each step.
    /// </summary>
    public partial class ChassissytaZo
    {
        /// <summary>
        /// Progress of reading or writing the chassis' own memories.
        /// </summary>
        public class ImageEventArgs : EventArgs
        {
            /// <summary>
            /// Of these kinds, only ERASE and WRITE_FLASH are raised by this class.
            /// </summary>
            public enum ImageEventType
            {
                ERASE,
                INFO,
                READ_EE,
                READ_FLASH,
                READ_NVRAM,
                WFT,
                WRITE_EE,
                WRITE_FLASH,
                WRITE_NVRAM,
            }

            public ImageEventArgs(ImageEventType status, int value, int limit)
            {
                Status = status;
                Value = value;
                Limit = limit;
            }

            public ImageEventType Status { get; private set; }

            /// <summary>
            /// Done so far; equal to Limit when the step ends.
            /// </summary>
            public int Value { get; private set; }

            public int Limit { get; private set; }
        }

        public delegate void ImageEventHandler(object sender, ImageEventArgs e);

        /// <summary>
        /// Raised while the chassis' own flash is erased and written.
        /// </summary>
        public event ImageEventHandler ImageEvent;

        public event FirmwareUpdateEventHandler FirmwareUpdateProgress;

        /// <summary>
        /// This is the byte count of each FirmwareWrite request. A 2500-byte image goes out as
        /// 1024, 1024 and 452 bytes at offsets 0, 1024 and 2048.
        /// </summary>
        private const int kFirmwareChunk = 1024;

        /// <summary>
        /// Queued firmware by target: 0 the chassis, else a module slot number.
        /// </summary>
        private readonly Dictionary<int, FirmwareManager.FirmwareFileInfo> _firmware = new Dictionary<int, FirmwareManager.FirmwareFileInfo>();

        /// <summary>
        /// Queues firmware for the target its ModuleNumber names, replacing an earlier choice.
        /// </summary>
        public void AddFirmware(FirmwareManager.FirmwareFileInfo firmware)
        {
            // A null argument is ignored and raises no HasChanges.
            if (firmware == null)
                return;
            // The entry is keyed by ModuleNumber, so a second file for the same target overwrites
            // the first. HasChanges is raised after the lock is released.
            lock (_sync)
                _firmware[firmware.ModuleNumber] = new FirmwareManager.FirmwareFileInfo(firmware);
            OnPropertyChanged("HasChanges");
        }

        public void RemoveFirmware(int moduleNumber)
        {
            bool removed;
            // Remove returns false for a target that was never queued, and then no notification
            // follows.
            lock (_sync)
                removed = _firmware.Remove(moduleNumber);
            if (removed)
                OnPropertyChanged("HasChanges");
        }

        public override bool HasFirmwareUpdateChanges()
        {
            lock (_sync)
                return _firmware.Count > 0;
        }

        private void ClearFirmware()
        {
            // This method takes no lock on _sync, unlike the other members that touch the queue.
            _firmware.Clear();
        }

        /// <summary>
        /// Puts the unit into its ROM boot loader, for the factory tools; it stops answering until
        /// it is reset.
        /// </summary>
        public void EnableBootloadMode()
        {
            // The command is sent with an empty payload.
            Send(sytaZoProtocol.Command.Bootload, new byte[0]);
        }

        private void OnFirmwareUpdateProgress(FirmwareUpdateEventArgs.FirmwareUpdateState state, FirmwareUpdateEventArgs.FirmwareUpdateOperation operation,
            int target, float percent, string version)
        {
            // The handler is copied to a local first, so one removed on another thread between the
            // test and the call cannot leave a null to invoke.
            FirmwareUpdateEventHandler handler = FirmwareUpdateProgress;
            if (handler != null)
                handler(new FirmwareUpdateEventArgs(this, percent, target, state, operation, version, string.Empty));
        }

        private void OnImageEvent(ImageEventArgs.ImageEventType status, int value, int limit)
        {
            ImageEventHandler handler = ImageEvent;
            if (handler != null)
                handler(this, new ImageEventArgs(status, value, limit));
        }

        /// <summary>
        /// Writes the queued firmware, State InUse meanwhile; true when there was none or all of it
        /// was taken. The queue is emptied either way.
        /// </summary>
        private bool WriteFirmware()
        {
            // The snapshot and the clear happen under one lock. A file added while writing goes
            // into the next run and never joins this loop.
            List<KeyValuePair<int, FirmwareManager.FirmwareFileInfo>> queue;
            lock (_sync)
            {
                queue = new List<KeyValuePair<int, FirmwareManager.FirmwareFileInfo>>(_firmware);
                _firmware.Clear();
            }
            if (queue.Count == 0)
                return true;
            // The chassis restarts last, so the modules are written while it still runs.
            queue.Sort((a, b) => (a.Key == 0 ? int.MaxValue : a.Key).CompareTo(b.Key == 0 ? int.MaxValue : b.Key));

            // The catch does not rethrow, so the state taken here is restored on success and on
            // failure alike.
            ChassisState before = State;
            State = ChassisState.InUse;
            OnFirmwareUpdateProgress(FirmwareUpdateEventArgs.FirmwareUpdateState.Starting, FirmwareUpdateEventArgs.FirmwareUpdateOperation.Erase, 0, 0, string.Empty);
            bool success;
            try
            {
                // One exception from any target ends the foreach, so later targets are not
                // written. Because the queue was already emptied, they are not tried again either.
                success = WithPort(port =>
                {
                    foreach (KeyValuePair<int, FirmwareManager.FirmwareFileInfo> item in queue)
                        WriteImage(port, item.Key, item.Value);
                    return true;
                });
            }
            catch (Exception ex)
            {
                // Only the message is traced, and the caller learns of the failure through the
                // false result.
                Trace.TraceError(string.Format("{0} firmware update: {1}", _portName, ex.Message));
                success = false;
            }
            State = before;
            Identify();
            // The final event always names target 0. It reports UpdateComplete at 100 or
            // UpdateCancelled at 0.
            OnFirmwareUpdateProgress(success ? FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateComplete : FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateCancelled,
                FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset, 0, success ? 100 : 0, string.Empty);
            return success;
        }

        private void WriteImage(CommBase port, int target, FirmwareManager.FirmwareFileInfo firmware)
        {
            // A module's slot number is cast to ModulePosition. An empty ModuleSerialNumber
            // accepts whatever module sits in the slot, and a non-empty one must match it.
            if (target != 0)
            {
                ModulesytaZo module = GetModule((ModulesytaZo.ModulePosition)target);
                if (module == null || (!string.IsNullOrEmpty(firmware.ModuleSerialNumber) && firmware.ModuleSerialNumber != module.SerialNumber))
                    throw new InvalidOperationException(string.Format("The module in slot {0} is not the one the firmware was chosen for", target));
            }
            HEXFileReader reader = new HEXFileReader();
            if (!reader.Read(firmware.FileName))
                throw new InvalidOperationException(string.Format("{0} is not a firmware image", firmware.FileName));
            // The image runs from BaseAddress up to MaxAddress. For example, a base of 4096 and a
            // maximum of 36864 give 32768 bytes.
            byte[] image = reader.GetBytes(reader.BaseAddress, reader.MaxAddress - reader.BaseAddress);

            string version = firmware.ToString();
            // Slot 0 addresses the chassis itself in every request below.
            byte slot = (byte)target;
            bool chassis = target == 0;
            FirmwareUpdateEventArgs.FirmwareUpdateState state = chassis ? FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateChassis : FirmwareUpdateEventArgs.FirmwareUpdateState.UpdateModule;

            OnFirmwareUpdateProgress(state, FirmwareUpdateEventArgs.FirmwareUpdateOperation.Erase, target, 0, version);
            if (chassis)
                OnImageEvent(ImageEventArgs.ImageEventType.ERASE, 0, 1);
            // The erase request carries the image length, so the target knows how much room to
            // clear.
            sytaZoProtocol.Request(port, sytaZoProtocol.Command.FirmwareErase, slot, new sytaZoProtocol.Writer().Int(image.Length).ToArray());
            if (chassis)
                OnImageEvent(ImageEventArgs.ImageEventType.ERASE, 1, 1);

            // Progress after each piece is written bytes over length. A 2500-byte image reports
            // 40.96, 81.92 and 100.
            for (int offset = 0; offset < image.Length; offset += kFirmwareChunk)
            {
                byte[] chunk = new byte[Math.Min(kFirmwareChunk, image.Length - offset)];
                Array.Copy(image, offset, chunk, 0, chunk.Length);
                sytaZoProtocol.Request(port, sytaZoProtocol.Command.FirmwareWrite, slot, new sytaZoProtocol.Writer().Int(offset).Bytes(chunk).ToArray());
                int written = offset + chunk.Length;
                OnFirmwareUpdateProgress(state, FirmwareUpdateEventArgs.FirmwareUpdateOperation.Write, target, 100f * written / image.Length, version);
                if (chassis)
                    OnImageEvent(ImageEventArgs.ImageEventType.WRITE_FLASH, written, image.Length);
            }

            // Save is reported at 100 before the request, since the writing has finished.
            OnFirmwareUpdateProgress(state, FirmwareUpdateEventArgs.FirmwareUpdateOperation.Save, target, 100, version);
            sytaZoProtocol.Request(port, sytaZoProtocol.Command.FirmwareSave, slot);

            // Rebooting is raised before the reset request, and the target's own state is raised
            // again once that request returns.
            OnFirmwareUpdateProgress(FirmwareUpdateEventArgs.FirmwareUpdateState.Rebooting, FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset, target, 100, version);
            sytaZoProtocol.Request(port, sytaZoProtocol.Command.FirmwareReset, slot);
            OnFirmwareUpdateProgress(state, FirmwareUpdateEventArgs.FirmwareUpdateOperation.Reset, target, 100, version);
        }
    }
}
