using System;
using System.Windows;
using GarvoNia.Common.Util.WPF;

namespace GarvoNia.sytaZo.DataViewerPlugin.UISubcontrols
{
    /// <summary>
    /// Shown while a long export runs, then hidden for the next one: it has no close button, since
    /// a closed window cannot be shown again.
    /// </summary>
    public partial class ExportWaitDialog : Window
    {
        public ExportWaitDialog()
        {
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WpfWindowHelper.HideSysMenu(this);
            base.OnSourceInitialized(e);
        }
    }
}
