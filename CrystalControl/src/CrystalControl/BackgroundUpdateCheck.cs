/*
 * Checks an update service for newer device firmware and a newer build of the running application,
 * then downloads the files it finds, resuming partial files and checking each one's MD5. Callers
 * register model codes through Add or AddRange. A check runs synchronously, in a task, or when the
 * firmware manager refreshes. It sends the codes as a Models query, parses the XML reply and fills
 * two lists: firmware newer than every local firmware file, and a software entry newer than the
 * entry assembly. DownloadAllAsync first sizes every file, then downloads software before
 * firmware, reporting through DownloadProgress and DownloadComplete. The product list and the
 * update lists are each locked on themselves, and a check holds the firmware-list lock for both
 * lists while it briefly takes the product lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;
using GarvoNia.Common.Util;
using GarvoNia.CrystalControl.Properties;

namespace GarvoNia.CrystalControl
{
    /// <summary>
    /// Implements IDisposable so that disposing cancels a running download.
    /// </summary>
    public class BackgroundUpdateCheck : IDisposable
    {
        #region Delegates
        /// <summary>
        /// Raised after every check, whether it succeeded, failed or was cancelled, from
        /// DoUpdateCheck's finally block on the thread that ran the check.
        /// </summary>
        public delegate void UpdatesCheckCompleteHandler(BackgroundUpdateCheck sender);
        /// <summary>
        /// Receives the shared MultipartProgress that DownloadAll built, after SetCurrent has
        /// recorded the current release name and the byte count on disk.
        /// </summary>
        public delegate void DownloadUpdatesProgressHandler(MultipartProgress progress);
        #endregion

        #region Events
        public event UpdatesCheckCompleteHandler UpdatesCheckComplete;
        public event DownloadUpdatesProgressHandler DownloadProgress;
        /// <summary>
        /// Raised once when DownloadAll ends, whether by completion, cancel or error, always with
        /// null EventArgs.
        /// </summary>
        public event EventHandler<EventArgs> DownloadComplete;
        #endregion

        /// <summary>
        /// When true, both download loops sleep whenever the average rate since the stage began
        /// exceeds 8 KiB per second.
        /// </summary>
        private bool _limitDownloadSpeed;
        private FirmwareManager _firmwareManager;
        /// <summary>
        /// Firmware updates found by the last check. Its lock also guards _listSoftware during a
        /// check, and DownloadFirmware holds it for its whole pass.
        /// </summary>
        private List<UpdateInfo> _listFirmware = new List<UpdateInfo>();
        private List<UpdateInfo> _listSoftware = new List<UpdateInfo>();
        /// <summary>
        /// Model codes sent to the service. Add and AddRange keep them free of duplicates, and
        /// every access locks the list itself.
        /// </summary>
        private List<string> _products = new List<string>();
        /// <summary>
        /// Maps the Model attribute of each reply node to a ProductIDs value. A model missing from
        /// the map yields null, the unboxing cast in DoUpdateCheck throws, and only that node is
        /// skipped.
        /// </summary>
        private Hashtable _htProductIDMap = new Hashtable();
        private string _userAgent = "CrystalControl ?.?.?.?";
        /// <summary>
        /// Stays DateTime.MaxValue until a check reaches the end of its locked block. A check that
        /// returns early for an empty product list, or fails with an exception, leaves the previous
        /// value in place.
        /// </summary>
        private DateTime _dtLastCheck = DateTime.MaxValue;
        /// <summary>
        /// Token source for update checks. CheckForUpdates reuses it while it is uncancelled, and
        /// CheckForUpdatesAsync always replaces it.
        /// </summary>
        private CancellationTokenSource _cancelUpdateCheck;
        /// <summary>
        /// Non-null only from CheckForUpdatesAsync until DoUpdateCheck's finally clears it.
        /// </summary>
        private Task _task;
        /// <summary>
        /// Created by DownloadAllAsync and signalled by CancelDownload. DownloadAll's finally sets
        /// it back to null together with _taskDownloadAll.
        /// </summary>
        private CancellationTokenSource _cancelDownload;
        private Task _taskDownloadAll;

        public BackgroundUpdateCheck(FirmwareManager firmwareManager)
        {
            this._firmwareManager = firmwareManager;

            // Get a string to use as our UserAgent so the server can figure out what we are and update if needed.
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            this._userAgent = string.Format("{0} {1}", fvi.ProductName, fvi.ProductVersion);

            // Initialize Model to ProductIDs map.
            this._htProductIDMap.Add("CC", ProductIDs.CrystalControl);
            this._htProductIDMap.Add("NV", ProductIDs.NV4444);
            this._htProductIDMap.Add("PM", ProductIDs.PM3333);
            this._htProductIDMap.Add("RTD100", ProductIDs.RTD100);
            this._htProductIDMap.Add("MA20", ProductIDs.MA20);
            this._htProductIDMap.Add("BARO", ProductIDs.BARO);
            this._htProductIDMap.Add("NVA5", ProductIDs.NVA5);

            // If firmware changes, check for updates based on new firmware list.
            firmwareManager.FirmwareChanged += new FirmwareManager.FirmwareEventHandler(firmwareManager_FirmwareChanged);
            Settings.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        #region Product Control
        /// <summary>
        /// Adds every code that isn't already present under a single lock, so a check building its
        /// query sees either none or all of the new codes.
        /// </summary>
        public void AddRange(IEnumerable<string> collection)
        {
            lock (_products)
            {
                foreach (string productID in collection)
                {
                    if (!_products.Contains(productID))
                    {
                        _products.Add(productID);
                    }
                }
            }
        }

        /// <summary>
        /// Single-code form of AddRange. A code already in the list is ignored.
        /// </summary>
        public void Add(string product)
        {
            lock (_products)
            {
                if (!_products.Contains(product))
                {
                    _products.Add(product);
                }
            }
        }

        /// <summary>
        /// Removing a code that isn't present does nothing. The change only affects the query of
        /// the next check.
        /// </summary>
        public void Remove(string product)
        {
            lock (_products)
            {
                if (_products.Contains(product))
                {
                    _products.Remove(product);
                }
            }
        }

        /// <summary>
        /// After Clear, a check empties both update lists and returns without contacting the
        /// service.
        /// </summary>
        public void Clear()
        {
            lock (_products)
            {
                _products.Clear();
            }
        }
        #endregion

        /// <summary>
        /// Only a Refreshed event triggers a check, and only with auto-check on and at least one
        /// code registered. The count is read here without the lock, and DoUpdateCheck tests it
        /// again under the lock.
        /// </summary>
        private void firmwareManager_FirmwareChanged(object sender, FirmwareManager.FirmwareEventArgs e)
        {
            if (e.Event == FirmwareManager.FirmwareEventArgs.FirmwareEvent.Refreshed)
            {
                if (Settings.Default.AutoCheckForUpdates && this._products.Count > 0)
                {
                    CheckForUpdates();
                }
            }
        }

        /// <summary>
        /// Runs the check on the calling thread and returns only after UpdatesCheckComplete has
        /// fired. _task stays null, so CheckForUpdatesInProgress reads false throughout.
        /// </summary>
        public void CheckForUpdates()
        {
            // A cancelled source would make the first token check throw at once, so it is replaced
            // with a fresh one. An uncancelled source is kept.
            if (_cancelUpdateCheck == null || _cancelUpdateCheck.IsCancellationRequested)
            {
                _cancelUpdateCheck = new CancellationTokenSource();
            }
            DoUpdateCheck(null);
        }

        public void CheckForUpdatesAsync()
        {
            // Always a new source, so a cancel aimed at an earlier check cannot stop this one.
            _cancelUpdateCheck = new CancellationTokenSource();
            // The field is set before the task starts, so a check that ends at once clears it.
            this._task = new Task(() => DoUpdateCheck(null));
            this._task.Start();
        }

        /// <summary>
        /// Only signals the token. DoUpdateCheck notices at its next ThrowIfCancellationRequested,
        /// and a web request already waiting is not interrupted because the token is never passed
        /// to it. UpdatesCheckComplete still fires afterwards.
        /// </summary>
        public void Cancel()
        {
            try
            {
                // Cancel only if the task wasn't already stopped.
                if (_task != null && _cancelUpdateCheck != null) _cancelUpdateCheck.Cancel();
            }
            catch
            {
                // Eat all exceptions during cancel and just shutdown.
            }
        }

        /// <summary>
        /// True only between CheckForUpdatesAsync assigning the task and DoUpdateCheck's finally
        /// clearing it.
        /// </summary>
        public bool CheckForUpdatesInProgress
        {
            get { return _task != null; }
        }

        /// <summary>
        /// Clears both lists and builds a query from the product codes, then fetches the reply. For
        /// each update node it decides by product whether the release is newer than what is
        /// installed, and fetches release notes for each hit. Any failure ends the pass quietly,
        /// keeping whatever was added before it, and the completion event always fires.
        /// </summary>
        private void DoUpdateCheck(object state)
        {
            try
            {
                // Make sure all access to list objects are synchronized.
                lock (_listFirmware)
                {
                    // First clear the list if we were called before.
                    this._listFirmware.Clear();
                    this._listSoftware.Clear();

                    // Use the UriBuilder to guarantee the URL is valid. The service's address is a
                    // setting.
                    UriBuilder uriBuilder = new UriBuilder(new Uri(new Uri(Settings.Default.UpdateServiceAddress), "Updates.ashx"));

                    // Work out the query we should send.
                    lock (_products)
                    {
                        if (_products.Count == 0)
                        {
                            // Nothing connected so nothing to check for updates.
                            return;
                        }
                        // Codes are joined with commas in list order; for example, NV and PM give
                        // "Models=NV,PM".
                        string query = "Models=";
                        for (int i = 0; i < this._products.Count; i++)
                        {
                            if (i > 0)
                            {
                                query += ",";
                            }
                            query += _products[i];
                        }
                        uriBuilder.Query = query;
                    }

                    // The last cancel point before the network call. Cancelling here leaves both
                    // lists empty and LastCheck unchanged.
                    _cancelUpdateCheck.Token.ThrowIfCancellationRequested();

                    // Get the update list from the web server.
                    HttpWebResponse response = GetResponse(uriBuilder.Uri.ToString());

                    // GetResponse returns null when the request fails. The ContentType access
                    // below then throws, and the outer catch ends the pass with empty lists.
                    _cancelUpdateCheck.Token.ThrowIfCancellationRequested();

                    // We should get an xml response document.
                    if (response.ContentType.StartsWith("text/xml", StringComparison.InvariantCultureIgnoreCase))
                    {
                        XmlDocument document = new XmlDocument();
                        // With no resolver, the loader fetches no external DTDs or entities that
                        // the reply names.
                        document.XmlResolver = null;
                        document.Load(response.GetResponseStream());
                        // A response left open keeps its connection, and the next requests to the
                        // service wait for a free one.
                        response.Close();

                        // Each child element of the root Updates element is one release. Its
                        // element name is the release name, used by the decline list and stored in
                        // UpdateInfo.ReleaseName.
                        XmlNodeList updatesNodes = document.SelectNodes("/Updates/*");

                        foreach (XmlNode updateNode in updatesNodes)
                        {
                            _cancelUpdateCheck.Token.ThrowIfCancellationRequested();

                            // Per-node try: a missing attribute, a non-numeric version or an
                            // unmapped model drops only this node. A cancel raised inside it is
                            // also caught here; the next node's token check then throws to the
                            // outer catch, or, if this was the last node, the loop ends and
                            // LastCheck is still updated.
                            try
                            {
                                // Check to see if this update was on our decline list. In that case ignore and move to the next one.
                                if (Settings.Default.UpdatesDeclined == null ||
                                    (Settings.Default.UpdatesDeclined != null && !Settings.Default.UpdatesDeclined.Contains(updateNode.Name)))
                                {
                                    // An unknown Model yields null from the map; unboxing it
                                    // throws, and the catch below skips this node.
                                    ProductIDs updatePID = (ProductIDs)_htProductIDMap[updateNode.Attributes["Model"].Value];

                                    // Compare versions.
                                    switch (updatePID)
                                    {
                                        // All device models share one rule: an update is offered
                                        // only when no local firmware file for that product is at
                                        // the same or a higher major.minor version.
                                        case ProductIDs.NV4444:
                                        case ProductIDs.PM3333:
                                        case ProductIDs.RTD100:
                                        case ProductIDs.MA20:
                                        case ProductIDs.BARO:
                                        case ProductIDs.NVA5:
                                            {
                                                int updateMajor = Convert.ToInt32(updateNode.Attributes["MajorVersion"].Value);
                                                int updateMinor = Convert.ToInt32(updateNode.Attributes["MinorVersion"].Value);

                                                // See if we match the firmware we have locally, otherwise we need to prompt the user about an update.
                                                bool found = true;
                                                ReadOnlyCollection<FirmwareManager.FirmwareFileInfo> firmwareList = _firmwareManager.GetFirmwareList(updatePID);
                                                for (int i = 0; i < firmwareList.Count; i++)
                                                {
                                                    // Take update 2.3 as an example. A local 2.5 passes
                                                    // the second test and suppresses the update, and a
                                                    // local 3.0 passes the first. Local 2.1 or 1.9
                                                    // passes neither, so if only such files exist the
                                                    // update is kept. An empty firmware list also keeps
                                                    // it.
                                                    if (firmwareList[i].MajorVersion > updateMajor || (firmwareList[i].MajorVersion >= updateMajor && firmwareList[i].MinorVersion >= updateMinor))
                                                    {
                                                        found = false;
                                                        break;
                                                    }
                                                }

                                                // found stays true only when the loop met no local
                                                // file as new as the update.
                                                if (found)
                                                {
                                                    UpdateInfo update = new UpdateInfo();
                                                    update.DownloadURL = updateNode.Attributes["DownloadURL"].Value;
                                                    update.ReleaseName = updateNode.Name;
                                                    update.productID = updatePID;
                                                    update.MajorVersion = Convert.ToInt32(updateNode.Attributes["MajorVersion"].Value);
                                                    update.MinorVersion = Convert.ToInt32(updateNode.Attributes["MinorVersion"].Value);
                                                    update.MD5 = updateNode.Attributes["MD5"].Value;

                                                    _cancelUpdateCheck.Token.ThrowIfCancellationRequested();

                                                    // Release notes are optional. Any failure, including
                                                    // a null response from GetResponse, leaves
                                                    // ReleaseNotesRTF empty and the update is still
                                                    // listed.
                                                    try
                                                    {
                                                        // Try and get the release notes.
                                                        response = GetResponse(updateNode.Attributes["ReleaseNotesURL"].Value);
                                                        // Read as text with StreamReader's default UTF-8
                                                        // decoding and byte-order-mark detection.
                                                        StreamReader reader = new StreamReader(response.GetResponseStream());
                                                        update.ReleaseNotesRTF = reader.ReadToEnd();
                                                        response.Close();
                                                    }
                                                    catch (Exception)
                                                    {
                                                        update.ReleaseNotesRTF = string.Empty;
                                                    }

                                                    // A cancel here drops this update before it is added
                                                    // to the list.
                                                    _cancelUpdateCheck.Token.ThrowIfCancellationRequested();

                                                    this._listFirmware.Add(update);
                                                }
                                            }
                                            break;
                                        // The application update is compared against the entry
                                        // assembly's own version rather than against the firmware
                                        // list.
                                        case ProductIDs.CrystalControl:
                                            {
                                                int updateMajor = Convert.ToInt32(updateNode.Attributes["MajorVersion"].Value);
                                                int updateMinor = Convert.ToInt32(updateNode.Attributes["MinorVersion"].Value);
                                                int updatePatch = Convert.ToInt32(updateNode.Attributes["PatchVersion"].Value);

                                                // Compare to our version.
                                                bool foundUpdate = false;
                                                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                                                // Compares major, then minor, then patch, using the
                                                // assembly's file major and file minor parts but its
                                                // product private part for the patch. For example,
                                                // with file version 1.4 and product private part 7,
                                                // update 1.4.8 is newer, while 1.4.7 and 1.3.9 are
                                                // not.
                                                if (updateMajor > fvi.FileMajorPart ||
                                                    (updateMajor == fvi.FileMajorPart && updateMinor > fvi.FileMinorPart) ||
                                                    (updateMajor == fvi.FileMajorPart && updateMinor == fvi.FileMinorPart && updatePatch > fvi.ProductPrivatePart))
                                                {
                                                    foundUpdate = true;
                                                }

                                                if (foundUpdate)
                                                {
                                                    UpdateInfo update = new UpdateInfo();
                                                    update.DownloadURL = updateNode.Attributes["DownloadURL"].Value;
                                                    update.ReleaseName = updateNode.Name;
                                                    update.productID = updatePID;
                                                    update.MajorVersion = Convert.ToInt32(updateNode.Attributes["MajorVersion"].Value);
                                                    update.MinorVersion = Convert.ToInt32(updateNode.Attributes["MinorVersion"].Value);
                                                    // PatchVersion is set only for the application
                                                    // update; firmware entries keep 0.
                                                    update.PatchVersion = Convert.ToInt32(updateNode.Attributes["PatchVersion"].Value);
                                                    update.MD5 = updateNode.Attributes["MD5"].Value;

                                                    _cancelUpdateCheck.Token.ThrowIfCancellationRequested();

                                                    try
                                                    {
                                                        // Try and get the release notes.
                                                        response = GetResponse(updateNode.Attributes["ReleaseNotesURL"].Value);
                                                        StreamReader reader = new StreamReader(response.GetResponseStream());
                                                        update.ReleaseNotesRTF = reader.ReadToEnd();
                                                        response.Close();
                                                    }
                                                    catch (Exception)
                                                    {
                                                        update.ReleaseNotesRTF = string.Empty;
                                                    }

                                                    _cancelUpdateCheck.Token.ThrowIfCancellationRequested();

                                                    this._listSoftware.Add(update);
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Skip any errors.
                            }
                        }
                    }

                    // Also reached when the reply isn't XML or lists nothing newer, so LastCheck
                    // marks a completed round trip, not a found update.
                    this._dtLastCheck = DateTime.Now;
                }
            }
            catch (Exception)
            {
                // Eat all exceptions.
            }
            finally
            {
                // Cleared before the event fires, so handlers see CheckForUpdatesInProgress as
                // false and may start another check.
                _task = null;

                // Fire event (if someone is listening...they should be)
                var tmpEvent = this.UpdatesCheckComplete;
                if (tmpEvent != null)
                {
                    tmpEvent(this);
                }
            }
        }

        /// <summary>
        /// Local time of the last completed check, or DateTime.MaxValue before any check has
        /// completed.
        /// </summary>
        public DateTime LastCheck
        {
            get
            {
                return this._dtLastCheck;
            }
        }

        public ReadOnlyCollection<UpdateInfo> FirmwareUpdateList
        {
            get
            {
                // Returns a read-only copy of the list as it is at the moment of the call; later
                // checks do not change it.
                return Array.AsReadOnly(this._listFirmware.ToArray());
            }
        }

        /// <summary>
        /// UpdateInfo is a struct, so a copy taken before DownloadSoftware finishes lacks
        /// LocalFileName. Read this property again after DownloadComplete to get it.
        /// </summary>
        public ReadOnlyCollection<UpdateInfo> SoftwareUpdateList
        {
            get
            {
                return Array.AsReadOnly(this._listSoftware.ToArray());
            }
        }

        /// <summary>
        /// Downloads each software update into App.SoftwarePath, resuming from any partial file of
        /// the same name, and verifies it by MD5. A match records LocalFileName in the list entry,
        /// and a mismatch deletes the file. The _listSoftware lock is held throughout. A cancel or
        /// any other exception stops all remaining files without rethrowing.
        /// </summary>
        private void DownloadSoftware(MultipartProgress progress, CancellationTokenSource cancelToken)
        {
            // Declared outside the loop so the finally can close the file in progress when an
            // exception leaves the loop.
            FileStream fileStream = null;
            try
            {
                lock (_listSoftware)
                {
                    // Total bytes downloaded for download rate calculation
                    int totalBytesRead = 0;
                    // Stopwatch for download speed calculation
                    Stopwatch sw = new Stopwatch();
                    // One stopwatch and one byte count cover every file, so the rate used for
                    // throttling is the average since the first file began.
                    sw.Start();

                    for (int i = 0; i < this._listSoftware.Count; i++)
                    {
                        cancelToken.Token.ThrowIfCancellationRequested();

                        // Get just the filename.
                        string filename = this._listSoftware[i].DownloadURL.Substring(this._listSoftware[i].DownloadURL.LastIndexOf('/') + 1);

                        // Create the request so we are able to support resume.
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this._listSoftware[i].DownloadURL);
                        request.UserAgent = this._userAgent;

                        // lExistLen counts the bytes in the local file, and lFirstPos is its
                        // length before this request. For example, a 3000-byte partial file sets
                        // both to 3000 and makes the request ask for the range starting at byte
                        // 3000.
                        long lExistLen = 0;
                        long lFirstPos = 0;

                        // The file name is the URL text after its last "/"; for example,
                        // "dl/Setup.exe" gives "Setup.exe". Software files have no temporary
                        // suffix, so a partial download sits under the final name.
                        string filename_tmp = App.SoftwarePath + filename;

                        // Does a partial file already exist?
                        if (File.Exists(filename_tmp))
                        {
                            // Append mode puts new writes after the existing bytes, and the range
                            // header asks the server only for the missing part.
                            fileStream = File.Open(filename_tmp, FileMode.Append);
                            request.AddRange((int)fileStream.Length);
                            lFirstPos = lExistLen = fileStream.Length;
                        }
                        else
                        {
                            fileStream = File.Create(filename_tmp);
                        }

                        bool retVal = false;
                        try
                        {
                            using (WebResponse response = request.GetResponse())
                            {
                                cancelToken.Token.ThrowIfCancellationRequested();
                                progress.SetCurrent(this._listSoftware[i].ReleaseName, lExistLen);
                                FireProgress(progress);
                                Stream stream = response.GetResponseStream();
                                byte[] buffer = new byte[1024];
                                // Counts only this response's bytes. With a 3000-byte partial file
                                // and a ContentLength of 7000, the loop reads until lExistLen
                                // reaches 10000.
                                while ((lExistLen - lFirstPos) < response.ContentLength)
                                {
                                    cancelToken.Token.ThrowIfCancellationRequested();
                                    // Never asks for more than the bytes still due, so the file
                                    // cannot grow past the announced length.
                                    int bytes = stream.Read(buffer, 0, (int)Math.Min(response.ContentLength - (lExistLen - lFirstPos), buffer.Length));
                                    cancelToken.Token.ThrowIfCancellationRequested();
                                    // A connection closed early ends the read; the length check below fails.
                                    if (bytes == 0) break;
                                    fileStream.Write(buffer, 0, bytes);
                                    fileStream.Flush();
                                    lExistLen += bytes;
                                    progress.SetCurrent(this._listSoftware[i].ReleaseName, lExistLen);
                                    FireProgress(progress);

                                    // Calculate download speed
                                    totalBytesRead += bytes;
                                    // Average rate over all files so far; for example, 20480 bytes
                                    // after 2 seconds is 10240 bytes per second.
                                    double bytesPerSecond = totalBytesRead / sw.Elapsed.TotalSeconds;
                                    // 8 << 10 is 8192. With limiting on, the sleep in milliseconds
                                    // equals the excess rate: 10240 bytes per second sleeps 2048
                                    // ms, which lowers the average seen by the next reads.
                                    if (_limitDownloadSpeed && bytesPerSecond > (8 << 10))
                                    {
                                        int delay = (int)(bytesPerSecond - (8 << 10)); // scale down by 8k for each second above 8k
                                        Thread.Sleep(delay);
                                    }
                                }
                                stream.Close();
                                // Success requires that the old part plus the whole response equal
                                // the file length, for example 3000 + 7000 = 10000. A short read
                                // leaves retVal false and keeps the partial file for a later
                                // resume.
                                retVal = (lFirstPos + response.ContentLength == fileStream.Length);
                                fileStream.Close();
                            }
                        }
                        catch (WebException ex)
                        {
                            // An HTTP error status counts as finished, and the file already on
                            // disk goes to the MD5 check. Any other web failure deletes the
                            // partial file, so the next attempt starts from zero.
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                retVal = true;
                                if (fileStream != null) fileStream.Close();
                            }
                            else
                            {
                                if (File.Exists(filename_tmp))
                                {
                                    if (fileStream != null)
                                    {
                                        fileStream.Close();
                                    }
                                    File.Delete(filename_tmp);
                                }
                            }
                        }

                        // Download successful. Check MD5.
                        if (retVal)
                        {
                            // The hash is formatted as uppercase hex pairs, for example bytes 0x0A
                            // and 0xFF give "0AFF". The string comparison is case-sensitive, so
                            // the service's MD5 attribute must be uppercase to match.
                            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
                            FileStream fileCheck = File.OpenRead(filename_tmp);
                            byte[] calculatedMd5 = md5.ComputeHash(fileCheck);
                            fileCheck.Close();

                            // Convert to string.
                            string calculatedMd5AsString = string.Empty;
                            foreach (byte b in calculatedMd5)
                            {
                                calculatedMd5AsString += b.ToString("X2");
                            }

                            if (calculatedMd5AsString != this._listSoftware[i].MD5)
                            {
                                // A mismatch deletes the file, so the next run downloads it again
                                // from the start.
                                File.Delete(filename_tmp);
                                // no need to fire, did not rename file.
                            }
                            else
                            {
                                // Store the temporary local filename for use after the download later.
                                UpdateInfo updateInfo = this._listSoftware[i];
                                updateInfo.LocalFileName = filename_tmp;
                                // UpdateInfo is a struct, so the local is a copy; writing it back
                                // into the list is what makes LocalFileName stick.
                                this._listSoftware[i] = updateInfo;

                                // Marked as done for this release.
                                progress.SetCurrent(updateInfo.ReleaseName, lExistLen);
                                FireProgress(progress);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Eat the exception.
            }
            catch (Exception)
            {
                // Eat other exceptions.
            }
            finally
            {
                // Closes a file left open by an exception. After a normal pass it is already
                // closed, and closing it again has no effect.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Reports progress to subscribers on the downloading thread, so a throwing handler cannot
        /// stop the download.
        /// </summary>
        private void FireProgress(MultipartProgress progress)
        {
            try
            {
                var tmpEvent = this.DownloadProgress;
                if (tmpEvent != null)
                {
                    tmpEvent(progress);
                }
            }
            catch (Exception)
            {
                // Swallow the exception. User event should have their own try/catch.
            }
        }

        /// <summary>
        /// True from DownloadAllAsync until DownloadAll's finally clears the task field.
        /// </summary>
        public bool DownloadInProgress
        {
            get { return _taskDownloadAll != null; }
        }

        /// <summary>
        /// If a downloaded is in process, call this method to cancel it. 
        /// Files already successfully downloaded will not be deleted.
        /// Download will terminate at first block inspection.
        /// </summary>
        public void CancelDownload()
        {
            try
            {
                // The lock is taken on the source object itself. When no download is running the
                // field is null, lock throws ArgumentNullException, and the catch turns the call
                // into a no-op.
                lock (_cancelDownload)
                {
                    if (_cancelDownload != null) _cancelDownload.Cancel();
                }
            }
            catch
            {
                // Eat cancellation exception.
            }
        }

        public void DownloadAllAsync()
        {
            // Starts a download only when none is running; a call made during a download does
            // nothing.
            if (_taskDownloadAll == null)
            {
                // A fresh source each time, since DownloadAll's finally sets the previous one to
                // null.
                this._cancelDownload = new CancellationTokenSource();
                // The field is set before the task starts, so a download that ends at once clears it.
                this._taskDownloadAll = new Task(() => DownloadAll());
                this._taskDownloadAll.Start();
            }
        }

        /// <summary>
        /// Sizes every download first, then runs DownloadSoftware and DownloadFirmware with the
        /// shared progress and token. All errors are swallowed, and completion is always signalled.
        /// </summary>
        private void DownloadAll()
        {
            try
            {
                // Use the multipart progress class to know a combined total of all downloads files.
                MultipartProgress progress = new MultipartProgress();

                // This first pass issues a GET for each file only to read ContentLength and then
                // closes the response, so the combined total is known before any bytes are saved.
                // A failure here, such as an unreachable URL, ends the whole download before
                // anything is written.
                foreach (UpdateInfo update in this._listSoftware)
                {
                    _cancelDownload.Token.ThrowIfCancellationRequested();

                    // Get just the filename.
                    string filename = update.DownloadURL.Substring(update.DownloadURL.LastIndexOf('/') + 1);

                    // Create the request so we are able to support resume.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(update.DownloadURL);
                    request.UserAgent = this._userAgent;

                    WebResponse response = ((HttpWebRequest)WebRequest.Create(update.DownloadURL)).GetResponse();

                    // Create a normal progress and add it to the multipart progress.
                    Progress p = new Progress(update.ReleaseName, filename, response.ContentLength, update);
                    // Progress parts are keyed by release name, the same key that DownloadSoftware
                    // and DownloadFirmware pass to SetCurrent.
                    progress.Add(update.ReleaseName, p);
                    response.Close();
                }

                foreach (UpdateInfo update in this._listFirmware)
                {
                    _cancelDownload.Token.ThrowIfCancellationRequested();

                    // Get just the filename.
                    string filename = update.DownloadURL.Substring(update.DownloadURL.LastIndexOf('/') + 1);

                    WebResponse response = ((HttpWebRequest)WebRequest.Create(update.DownloadURL)).GetResponse();

                    // Create a normal progress and add it to the multipart progress.
                    Progress p = new Progress(update.ReleaseName, filename, response.ContentLength, update);
                    progress.Add(update.ReleaseName, p);
                    response.Close();
                }

                // Download the software first.
                _cancelDownload.Token.ThrowIfCancellationRequested();
                // Software runs first, then firmware. Both stages check the same token, so one
                // cancel stops both.
                DownloadSoftware(progress, this._cancelDownload);
                _cancelDownload.Token.ThrowIfCancellationRequested();
                DownloadFirmware(progress, this._cancelDownload);
            }
            catch (OperationCanceledException)
            {
                // Eat exception when cancel happens.
            }
            catch
            {
            }
            finally
            {
                // The task and the source are cleared before DownloadComplete fires, so a handler
                // sees DownloadInProgress as false and can start a new download.
                lock (_taskDownloadAll)
                {
                    _taskDownloadAll = null;
                }
                lock (_cancelDownload)
                {
                    _cancelDownload = null;
                }

                // Notify.
                if (this.DownloadComplete != null) this.DownloadComplete(this, null);
            }
        }

        /// <summary>
        /// Downloads each firmware update to App.FirmwarePath under its name plus ".tmp", resuming
        /// a partial temp file. After a matching MD5 it replaces any existing file of the final
        /// name. A mismatch or failure touches only the temp file. It holds the _listFirmware lock,
        /// so it waits for a running check to finish.
        /// </summary>
        private void DownloadFirmware(MultipartProgress progress, CancellationTokenSource cancelToken)
        {
            try
            {
                lock (_listFirmware)
                {
                    // Total bytes downloaded for download rate calculation
                    int totalBytesRead = 0;
                    // Stopwatch for download speed calculation
                    Stopwatch sw = new Stopwatch();
                    // As in the software stage, the rate is averaged over all firmware files since
                    // this stage began.
                    sw.Start();

                    foreach (UpdateInfo update in this._listFirmware)
                    {
                        cancelToken.Token.ThrowIfCancellationRequested();

                        // Figure out the filename.
                        string filename = update.DownloadURL.Substring(update.DownloadURL.LastIndexOf('/') + 1);

                        // Create the request so we are able to support resume.
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(update.DownloadURL);
                        request.UserAgent = this._userAgent;

                        // Downloads the file to a temporary location first in case the download is interrupted.
                        long existLen = 0;
                        long firstPos = 0;

                        // Does a partial file already exist?
                        FileStream fileStream = null;
                        // For example, a URL ending in "NV_2_3.bin" downloads to "NV_2_3.bin.tmp"
                        // and is renamed only after verification.
                        string filename_tmp = App.FirmwarePath + filename + ".tmp";
                        if (File.Exists(filename_tmp))
                        {
                            fileStream = File.Open(filename_tmp, FileMode.Append);
                            // Resumes from the temp file's current length, and firstPos records
                            // where this response's bytes begin.
                            request.AddRange((int)fileStream.Length);
                            firstPos = existLen = fileStream.Length;
                        }
                        else
                        {
                            fileStream = File.Create(filename_tmp);
                        }

                        bool retVal = false;
                        try
                        {
                            WebResponse response = request.GetResponse();
                            Stream stream = response.GetResponseStream();
                            progress.SetCurrent(update.ReleaseName, existLen);
                            FireProgress(progress);
                            byte[] buffer = new byte[512];
                            // A resumed response holds only the rest of the file.
                            while (existLen - firstPos < response.ContentLength)
                            {
                                cancelToken.Token.ThrowIfCancellationRequested();
                                // Each read is capped both by the 512-byte buffer and by the bytes
                                // still due from this response.
                                int bytes = stream.Read(buffer, 0, (int)Math.Min(response.ContentLength - (existLen - firstPos), buffer.Length));
                                // A connection closed early ends the read; the length check below fails.
                                if (bytes == 0) break;
                                fileStream.Write(buffer, 0, bytes);
                                fileStream.Flush();
                                existLen += bytes;
                                progress.SetCurrent(update.ReleaseName, existLen);
                                FireProgress(progress);

                                // Calculate download speed
                                totalBytesRead += bytes;
                                double bytesPerSecond = totalBytesRead / sw.Elapsed.TotalSeconds;
                                // Same throttle rule as for software: an average of 9216 bytes per
                                // second sleeps 1024 ms.
                                if (_limitDownloadSpeed && bytesPerSecond > (8 << 10))
                                {
                                    int delay = (int)(bytesPerSecond - (8 << 10));     // scale down by 8k for each second above 8k
                                    Thread.Sleep(delay);
                                }
                            }
                            stream.Close();
                            // Same completeness test as for software: the bytes kept before the
                            // request plus this response's length must equal the temp file's
                            // length.
                            retVal = (firstPos + response.ContentLength == fileStream.Length);
                            fileStream.Close();
                        }
                        catch (WebException ex)
                        {
                            // An HTTP error status sends the existing temp file to the MD5 check;
                            // any other web failure deletes it so the next attempt starts over.
                            if (ex.Status == WebExceptionStatus.ProtocolError)
                            {
                                retVal = true;
                                if (fileStream != null) fileStream.Close();
                            }
                            else
                            {
                                if (File.Exists(filename_tmp))
                                {
                                    if (fileStream != null)
                                    {
                                        fileStream.Close();
                                    }
                                    File.Delete(filename_tmp);
                                }
                            }
                        }
                        finally
                        {
                            // A cancel or other failure leaves the loop by an exception; the temp file is released.
                            fileStream.Close();
                        }

                        // Download successful. Check MD5.
                        if (retVal)
                        {
                            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
                            FileStream fileCheck = File.OpenRead(filename_tmp);
                            byte[] calculatedMd5 = md5.ComputeHash(fileCheck);
                            fileCheck.Close();

                            // Convert to string.
                            string calculatedMd5AsString = string.Empty;
                            foreach (byte b in calculatedMd5)
                            {
                                calculatedMd5AsString += b.ToString("X2");
                            }

                            // Compared against the uppercase hex string; a mismatch deletes only
                            // the temp file and leaves any installed file alone.
                            if (calculatedMd5AsString != update.MD5)
                            {
                                File.Delete(filename_tmp);
                            }
                            else
                            {
                                // Temp download successful. Move it to its permanent location.
                                string filenamePermanent = App.FirmwarePath + filename;
                                // File.Move throws when the target exists, so the old firmware
                                // file is deleted first; between the delete and the move no file
                                // of that name exists.
                                if (File.Exists(filenamePermanent))
                                {
                                    File.Delete(filenamePermanent);
                                }
                                File.Move(filename_tmp, App.FirmwarePath + filename);
                            }
                        }
                    }

                    sw.Stop();
                }
            }
            catch (OperationCanceledException)
            {
                // Eat the exception.
            }
            catch (Exception)
            {
                // Ignore any other errors.
            }
        }

        /// <summary>
        /// Sends one ICMP echo to the host part of the service address; any exception or
        /// non-success reply gives false. The update service itself is not contacted, so true means
        /// only that the host answered.
        /// </summary>
        public bool CanConnect()
        {
            bool canPing = false;
            try
            {
                // Ping the host to see if we have connectivity.
                Ping ping = new Ping();
                PingReply reply = ping.Send(new Uri(Settings.Default.UpdateServiceAddress).Host);
                if (reply.Status == IPStatus.Success)
                {
                    canPing = true;
                }
            }
            catch (Exception)
            {
                // Eat all errors.
            }

            return canPing;
        }

        /// <summary>
        /// Returns a request carrying the user agent, or null if creation throws, for example for a
        /// malformed URI or one whose request isn't an HttpWebRequest.
        /// </summary>
        private HttpWebRequest GetRequest(string uri)
        {
            HttpWebRequest request = null;
            try
            {
                // Create the request so we are able to support resume.
                request = (HttpWebRequest)WebRequest.Create(uri);
                request.UserAgent = this._userAgent;
            }
            catch (Exception)
            {
                // Eat errors.
            }
            return request;
        }

        /// <summary>
        /// Returns null on any failure, including HTTP error statuses, since
        /// HttpWebRequest.GetResponse throws WebException for those. Callers deal with null through
        /// their own catch blocks, and a non-null response belongs to the caller to close.
        /// </summary>
        private HttpWebResponse GetResponse(string uri)
        {
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.UserAgent = this._userAgent;
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (Exception)
            {
                // Eat errors.
            }
            return response;
        }

        /// <summary>
        /// A value type, so entries copied out of the lists or snapshots are independent; this is
        /// why DownloadSoftware writes its modified copy back.
        /// </summary>
        public struct UpdateInfo
        {
            public string ReleaseName;
            public string ReleaseNotesRTF;
            public string DownloadURL;
            public ProductIDs productID;
            public int MajorVersion;
            public int MinorVersion;
            /// <summary>
            /// Set only for application updates.
            /// </summary>
            public int PatchVersion;
            /// <summary>
            /// Expected as uppercase hex so it can equal the hash computed after download.
            /// </summary>
            public string MD5;
            /// <summary>
            /// Set by DownloadSoftware after a verified software download; firmware entries never
            /// receive it.
            /// </summary>
            public string LocalFileName;
        }

        /// <summary>
        /// Cancel any download that is in progress.
        /// </summary>
        public void Dispose()
        {
            // Cancels only a running download; a check in progress keeps running.
            CancelDownload();
        }
    }
}
