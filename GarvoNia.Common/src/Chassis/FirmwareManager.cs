using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarvoNia.Common.Util;

namespace GarvoNia.Chassis.Common.Util
{
    /// <summary>
    /// Catalogue of the firmware files in the folders added to it: Intel HEX files, or zip files
    /// holding one. Each image names its product and version after sytaZoProtocol's
    /// FirmwareInfoMarker. StartScan reads the folders on a background thread and keeps watching
    /// them; every pass raises FirmwareChanged(Refreshed), and Updated first when the catalogue
    /// changed.
    /// </summary>
    public class FirmwareManager
    {
        /// <summary>
        /// One firmware file. ModuleNumber and ModuleSerialNumber name the slot it is meant for
        /// when it is queued on a chassis (0 the chassis itself).
        /// </summary>
        public class FirmwareFileInfo
        {
            private readonly string _fileName;
            private readonly ProductIDs _productID;
            private readonly int _majorVersion;
            private readonly int _minorVersion;

            public FirmwareFileInfo(string fileName, ProductIDs productID, int majorVersion, int minorVersion)
            {
                _fileName = fileName;
                _productID = productID;
                _majorVersion = majorVersion;
                _minorVersion = minorVersion;
                ModuleSerialNumber = string.Empty;
            }

            public FirmwareFileInfo(FirmwareFileInfo other)
                : this(other._fileName, other._productID, other._majorVersion, other._minorVersion)
            {
                ModuleNumber = other.ModuleNumber;
                ModuleSerialNumber = other.ModuleSerialNumber;
            }

            public string FileName
            {
                get { return _fileName; }
            }

            public ProductIDs ProductID
            {
                get { return _productID; }
            }

            public int MajorVersion
            {
                get { return _majorVersion; }
            }

            public int MinorVersion
            {
                get { return _minorVersion; }
            }

            public int ModuleNumber { get; set; }

            public string ModuleSerialNumber { get; set; }

            /// <summary>
            /// True when this file's version is newer than major.minor.
            /// </summary>
            public bool IsNewerThan(int major, int minor)
            {
                return _majorVersion > major || (_majorVersion == major && _minorVersion > minor);
            }

            public override string ToString()
            {
                return string.Format("{0}.{1:D2}", _majorVersion, _minorVersion);
            }

            /// <summary>
            /// Reads the product and version from the image in fileName; null when it is not a
            /// firmware file.
            /// </summary>
            public static FirmwareFileInfo FromFile(string fileName)
            {
                if (!HEXFileReader.IsHEXFile(fileName))
                    return null;
                HEXFileReader reader = new HEXFileReader();
                if (!reader.Read(fileName))
                    return null;
                int index = reader.IndexOf(sytaZoProtocol.FirmwareInfoMarker);
                if (index < 0)
                    return null;
                string[] fields = reader.GetString(index + sytaZoProtocol.FirmwareInfoMarker.Length, 40).Split(',');
                int product, major, minor;
                if (fields.Length != 3 || !int.TryParse(fields[0], out product) || !int.TryParse(fields[1], out major) || !int.TryParse(fields[2], out minor))
                    return null;
                return new FirmwareFileInfo(fileName, (ProductIDs)product, major, minor);
            }
        }

        public class FirmwareEventArgs : EventArgs
        {
            public enum FirmwareEvent
            {
                Refreshed,
                Updated,
                UpdateFailed,
            }

            public FirmwareEventArgs(FirmwareEvent firmwareEvent)
            {
                Event = firmwareEvent;
            }

            public FirmwareEvent Event { get; private set; }
        }

        public delegate void FirmwareEventHandler(object sender, FirmwareEventArgs e);

        /// <summary>
        /// Raised on the scanning thread.
        /// </summary>
        public event FirmwareEventHandler FirmwareChanged;

        private const int kRescanDelay = 500; // ms after the last change in a folder

        private readonly object _sync = new object();
        private readonly List<string> _folders = new List<string>();
        private readonly List<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
        private List<FirmwareFileInfo> _files = new List<FirmwareFileInfo>();
        private Timer _rescanTimer;
        private bool _allowAllFirmwareUpdates;

        public FirmwareManager()
        {
            _rescanTimer = new Timer(state => Scan(), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// When false, only the newest version of each product is listed; when true every version
        /// found, so older ones can be chosen too.
        /// </summary>
        public bool AllowAllFirmwareUpdates
        {
            get { return _allowAllFirmwareUpdates; }
            set { _allowAllFirmwareUpdates = value; }
        }

        public void Add(string folder)
        {
            lock (_sync)
            {
                if (!_folders.Contains(folder))
                    _folders.Add(folder);
            }
        }

        /// <summary>
        /// Reads the folders in the background and then watches them for new, changed or removed
        /// files.
        /// </summary>
        public void StartScan()
        {
            lock (_sync)
            {
                foreach (string folder in _folders)
                {
                    if (_watchers.Exists(w => w.Path == folder) || !Directory.Exists(folder))
                        continue;
                    try
                    {
                        FileSystemWatcher watcher = new FileSystemWatcher(folder);
                        watcher.Created += Folder_Changed;
                        watcher.Changed += Folder_Changed;
                        watcher.Deleted += Folder_Changed;
                        watcher.Renamed += Folder_Changed;
                        watcher.EnableRaisingEvents = true;
                        _watchers.Add(watcher);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(string.Format("Watching {0}: {1}", folder, ex.Message));
                    }
                }
            }
            _rescanTimer.Change(0, Timeout.Infinite);
        }

        private void Folder_Changed(object sender, FileSystemEventArgs e)
        {
            // A file being written raises many events; one scan follows the last of them.
            _rescanTimer.Change(kRescanDelay, Timeout.Infinite);
        }

        private void Scan()
        {
            FirmwareEventArgs.FirmwareEvent result = FirmwareEventArgs.FirmwareEvent.Refreshed;
            bool changed = false;
            try
            {
                string[] folders;
                lock (_sync)
                    folders = _folders.ToArray();
                List<FirmwareFileInfo> files = new List<FirmwareFileInfo>();
                foreach (string folder in folders)
                {
                    if (!Directory.Exists(folder))
                        continue;
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        try
                        {
                            FirmwareFileInfo info = FirmwareFileInfo.FromFile(file);
                            if (info != null)
                                files.Add(info);
                        }
                        catch (Exception ex)
                        {
                            Trace.TraceError(string.Format("Reading {0}: {1}", file, ex.Message));
                        }
                    }
                }
                files.Sort((a, b) => a.MajorVersion != b.MajorVersion ? a.MajorVersion.CompareTo(b.MajorVersion) : a.MinorVersion.CompareTo(b.MinorVersion));
                lock (_sync)
                {
                    changed = !SameFiles(_files, files);
                    _files = files;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(string.Format("Firmware scan: {0}", ex.Message));
                result = FirmwareEventArgs.FirmwareEvent.UpdateFailed;
            }
            if (changed)
                OnFirmwareChanged(FirmwareEventArgs.FirmwareEvent.Updated);
            OnFirmwareChanged(result);
        }

        private static bool SameFiles(List<FirmwareFileInfo> a, List<FirmwareFileInfo> b)
        {
            if (a.Count != b.Count)
                return false;
            for (int i = 0; i < a.Count; i++)
                if (a[i].FileName != b[i].FileName || a[i].ProductID != b[i].ProductID || a[i].ToString() != b[i].ToString())
                    return false;
            return true;
        }

        private void OnFirmwareChanged(FirmwareEventArgs.FirmwareEvent firmwareEvent)
        {
            FirmwareEventHandler handler = FirmwareChanged;
            if (handler != null)
                handler(this, new FirmwareEventArgs(firmwareEvent));
        }

        /// <summary>
        /// The files of a product from the oldest version to the newest; only the newest unless
        /// AllowAllFirmwareUpdates.
        /// </summary>
        public ReadOnlyCollection<FirmwareFileInfo> GetFirmwareList(ProductIDs productID)
        {
            List<FirmwareFileInfo> list;
            lock (_sync)
                list = _files.FindAll(f => f.ProductID == productID);
            if (!_allowAllFirmwareUpdates && list.Count > 1)
                list.RemoveRange(0, list.Count - 1);
            return list.AsReadOnly();
        }

        /// <summary>
        /// True when a file of the product is newer than major.minor.
        /// </summary>
        public bool UpdateAvailable(ProductIDs productID, int major, int minor)
        {
            lock (_sync)
                return _files.Exists(f => f.ProductID == productID && f.IsNewerThan(major, minor));
        }

        public bool FirmwareAvailable(ProductIDs productID)
        {
            lock (_sync)
                return _files.Exists(f => f.ProductID == productID);
        }
    }
}
