// Stand-in for the vendor's update web service: an HTTP service on this machine that lists the
// releases found in a folder as the Updates.ashx XML CrystalControl reads, and serves their files
// (with range requests) and release notes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using GarvoNia.Chassis.Common;
using GarvoNia.Chassis.Common.Util;

namespace GarvoNia.UpdateServer
{
    /// <summary>
    /// Serves a folder of releases: firmware images (Intel HEX or zipped HEX; product and version
    /// read from the image) and CrystalControl installers (.exe or .msi; version from the file).
    /// GET Updates.ashx?Models=CC,NV,... lists the releases of those models; files/NAME and
    /// notes/NAME serve a release's file and its release notes (NAME.rtf beside it).
    /// </summary>
    public class UpdateService
    {
        private static readonly Dictionary<ProductIDs, string> _models = new Dictionary<ProductIDs, string>
        {
            { ProductIDs.sytaZo, "NV" },
            { ProductIDs.PM, "PM" },
            { ProductIDs.RTD100, "RTD100" },
            { ProductIDs.MA20, "MA20" },
            { ProductIDs.BARO, "BARO" },
        };

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _folder;
        private Thread _thread;

        public UpdateService(string folder, int port)
        {
            _folder = folder;
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve);
            _thread.IsBackground = true;
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            string name = Path.GetFileName(Uri.UnescapeDataString(path));
            if (path.Equals("Updates.ashx", StringComparison.OrdinalIgnoreCase))
            {
                byte[] xml = Encoding.UTF8.GetBytes(ListReleases(request.QueryString["Models"] ?? string.Empty,
                    request.Url.GetLeftPart(UriPartial.Authority) + "/"));
                response.ContentType = "text/xml; charset=utf-8";
                response.ContentLength64 = xml.Length;
                response.OutputStream.Write(xml, 0, xml.Length);
            }
            else if (path.StartsWith("files/") && File.Exists(Path.Combine(_folder, name)))
                SendFile(request, response, Path.Combine(_folder, name));
            else if (path.StartsWith("notes/") && File.Exists(Path.Combine(_folder, name + ".rtf")))
                SendFile(request, response, Path.Combine(_folder, name + ".rtf"));
            else
                response.StatusCode = 404;
        }

        /// <summary>
        /// The file from the first byte a "Range: bytes=N-" header asks for.
        /// </summary>
        private static void SendFile(HttpListenerRequest request, HttpListenerResponse response, string file)
        {
            byte[] data = File.ReadAllBytes(file);
            long first = 0;
            string range = request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                first = long.Parse(range.Substring(6).Split('-')[0]);
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", first, data.Length - 1, data.Length));
            }
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = data.Length - first;
            response.OutputStream.Write(data, (int)first, (int)(data.Length - first));
        }

        /// <summary>
        /// The Updates XML: one element per release of the asked models, named after the model
        /// and version.
        /// </summary>
        public string ListReleases(string models, string baseAddress)
        {
            List<string> wanted = new List<string>(models.Split(','));
            XmlDocument document = new XmlDocument();
            XmlElement updates = document.CreateElement("Updates");
            document.AppendChild(updates);
            foreach (string file in Directory.GetFiles(_folder))
            {
                string model;
                int[] version = Version(file, out model);
                if (version == null || !wanted.Contains(model))
                    continue;
                string elementName = XmlConvert.EncodeName(string.Join("_", model, version[0], version[1], version[2]));
                if (updates[elementName] != null)
                    continue;
                XmlElement release = document.CreateElement(elementName);
                string fileName = Uri.EscapeDataString(Path.GetFileName(file));
                release.SetAttribute("Model", model);
                release.SetAttribute("MajorVersion", version[0].ToString());
                release.SetAttribute("MinorVersion", version[1].ToString());
                if (model == "CC")
                    release.SetAttribute("PatchVersion", version[2].ToString());
                release.SetAttribute("DownloadURL", baseAddress + "files/" + fileName);
                release.SetAttribute("MD5", MD5Text(file));
                release.SetAttribute("ReleaseNotesURL", baseAddress + "notes/" + fileName);
                updates.AppendChild(release);
            }
            return document.OuterXml;
        }

        /// <summary>
        /// Major, minor and patch of a release file and its model; null for other files.
        /// </summary>
        private static int[] Version(string file, out string model)
        {
            model = null;
            string extension = Path.GetExtension(file).ToLowerInvariant();
            if (extension == ".exe" || extension == ".msi")
            {
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(file);
                model = "CC";
                return new[] { info.FileMajorPart, info.FileMinorPart, info.FilePrivatePart };
            }
            FirmwareManager.FirmwareFileInfo firmware = FirmwareManager.FirmwareFileInfo.FromFile(file);
            if (firmware == null || !_models.TryGetValue(firmware.ProductID, out model))
                return null;
            return new[] { firmware.MajorVersion, firmware.MinorVersion, 0 };
        }

        private static string MD5Text(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
        }
    }
}
