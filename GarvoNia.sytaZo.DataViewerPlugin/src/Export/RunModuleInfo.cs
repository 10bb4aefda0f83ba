/*
 * Bundles the export settings for one module's run: its samples, labels, source and target units,
 * a scale and flags that choose what to write.
 */
using GarvoNia.Chassis;

namespace GarvoNia.sytaZo.DataViewerPlugin.Export
{
    public struct RunModuleInfo
    {
        public string strPrecision;
        /// <summary>
        /// List is a reference type, so copies of this struct share the same sample list.
        /// </summary>
        public System.Collections.Generic.List<float> samples;
        public string strModulePosition;
        public string strDataType;
        public int iModuleNumber;
        public int iPosition;
        public Common.Unit toUnit;
        public Common.Unit fromUnit;
        public bool exportData;
        public bool bMeasurement; 
        public bool bDiff;
        public bool bAvg;
        public DownloadChassisRunsForm.ExportScale scale;
		public bool bRaw;
    };
}
