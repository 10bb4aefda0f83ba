using System;
using System.Windows;
using System.Windows.Input;
using GarvoNia.Common.Util.WPF;

namespace GarvoNia.CrystalControl
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();


            // The title comes from the executing assembly, while the version and build below come
            // from the entry assembly.
            this.Title = String.Format("About {0}", AssemblyTitle);

            //Get SubVersion last saved value
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetEntryAssembly();
            // Version parts come from the file version of the entry assembly, not from
            // AssemblyVersion.
            var fv = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
            char revision = ' ';
            if (fv.FilePrivatePart > 0)
            {
                revision = Convert.ToChar((Convert.ToChar(fv.FilePrivatePart) - 1) + 'a');
            }

            _lblVersion.Content = String.Format("Version {0}.{1}{2}", fv.FileMajorPart, fv.FileMinorPart, revision);
            _lblCopyright.Content = this.AssemblyCopyright;

            // No time-zone conversion is applied here. Formatting uses the current culture.
            DateTime linkTimeUtc = GarvoNia.Common.Util.Helpers.RetrieveLinkerTimestamp();
            string dateTime = linkTimeUtc.ToShortDateString() + " - " + linkTimeUtc.ToShortTimeString();
            _lblBuild.Content = String.Format("Build #{0}, built on {1}", fv.FileBuildPart, dateTime);
        }

        /// <summary>
        /// The build label starts Collapsed in XAML. Ctrl+B reveals it.
        /// </summary>
        private void CmdBuildNumber_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _lblBuild.Visibility = Visibility.Visible;
        }

        private void CmdClose_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult closes the window. WPF throws if the window was opened with
            // Show rather than ShowDialog.
            this.DialogResult = false;
        }

        #region Assembly Attribute Accessors

        /// <summary>
        /// Falls back to the file name from CodeBase, a URI whose last segment is the file name.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    System.Reflection.AssemblyTitleAttribute titleAttribute = (System.Reflection.AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public string AssemblyDescription
        {
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyDescriptionAttribute), false);
                // If there aren't any Description attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Description attribute, return its value
                return ((System.Reflection.AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                // Get all Product attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyProductAttribute), false);
                // If there aren't any Product attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Product attribute, return its value
                return ((System.Reflection.AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), false);
                // If there aren't any Copyright attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Copyright attribute, return its value
                return ((System.Reflection.AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                // Get all Company attributes on this assembly
                object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Reflection.AssemblyCompanyAttribute), false);
                // If there aren't any Company attributes, return an empty string
                if (attributes.Length == 0)
                    return "";
                // If there is a Company attribute, return its value
                return ((System.Reflection.AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion

        /// <summary>
        /// The window handle exists only from OnSourceInitialized on, so the system menu can be
        /// hidden no earlier.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            WpfWindowHelper.HideSysMenu(this);
            base.OnSourceInitialized(e);
        }
    }
}
