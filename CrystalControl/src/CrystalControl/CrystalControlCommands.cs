/*
 * Holds a fixed set of routed UI commands, each created once when the class is first used and
 * handed out through a read-only static property. Most take their display text from the resource
 * strings, while the chassis-connect and unlock-code commands carry literal text. Because each
 * property always returns the same stored instance, every binding or input source that uses a
 * property refers to one object, so a handler registered for it serves all of them.
 */
namespace GarvoNia.CrystalControl {
    using System.Windows.Input;

    using GarvoNia.CrystalControl.Properties;

    /// <summary>
    /// Has no instance members; all access goes through the static properties.
    /// </summary>
    internal class CrystalControlCommands {

        /// <summary>
        /// Each constructor call takes the display text, the command name and the owning type; the
        /// owning type is this class for every command.
        /// </summary>
        private static RoutedUICommand _settings =
            new RoutedUICommand(
                Resources.CmdSettings,
                "Settings", typeof(CrystalControlCommands));
        private static RoutedUICommand _firmwareUpdate =
            new RoutedUICommand(
                Resources.CmdFirmwareUpdate,
                "FirmwareUpdate", typeof(CrystalControlCommands));
        private static RoutedUICommand _checkForUpdates =
            new RoutedUICommand(
                Resources.CmdCheckForUpdates,
                "CheckForUpdates", typeof(CrystalControlCommands));
        private static RoutedUICommand _updateGauge =
            new RoutedUICommand(
                Resources.CmdUpdateGauge,
                "UpdateGauge", typeof(CrystalControlCommands));
        private static RoutedUICommand _backToCrystalControl =
            new RoutedUICommand(
                Resources.CmdBack,
                "BackToCrystalControl", typeof(CrystalControlCommands));
        private static RoutedUICommand _findGauges =
            new RoutedUICommand(
                Resources.CmdFindGauges,
                "FindGauges", typeof(CrystalControlCommands));
        /// <summary>
        /// Text and name are both the literal "ConnectChassis", so this command shows that string
        /// rather than a resource entry.
        /// </summary>
        private static RoutedUICommand _connectChassis =
            new RoutedUICommand(
                "ConnectChassis",
                "ConnectChassis", typeof(CrystalControlCommands));
        private static RoutedUICommand _disconnectChassis =
            new RoutedUICommand(
                Resources.CmdDisconnect,
                "DisconnectChassis", typeof(CrystalControlCommands));
        private static RoutedUICommand _downloadUpdates =
            new RoutedUICommand(
                Resources.CmdDownloadUpdates,
                "DownloadUpdates", typeof(CrystalControlCommands));
        private static RoutedUICommand _ignoreUpdates =
            new RoutedUICommand(
                Resources.CmdIgnoreUpdates,
                "IgnoreUpates", typeof(CrystalControlCommands));
        private static RoutedUICommand _aboutBox =
            new RoutedUICommand(
               Resources.CmdAbout,
                "AboutBox", typeof(CrystalControlCommands));
        /// <summary>
        /// Uses literal display text, not a resource entry, and a command name that differs from
        /// the property name GenUnlockCode.
        /// </summary>
        private static RoutedUICommand _generateUnlockCode =
            new RoutedUICommand(
                "Generate Unlock Code...",
                "GenUnlockCode", typeof(CrystalControlCommands));

        /// <summary>
        /// Getter only, so callers cannot replace the command, and bindings made against it keep
        /// pointing at the same object.
        /// </summary>
        public static RoutedUICommand Settings {
            get {
                return _settings;
            }
        }
        public static RoutedUICommand FirmwareUpdate {
            get {
                return _firmwareUpdate;
            }
        }
        public static RoutedUICommand CheckForUpdates {
            get {
                return _checkForUpdates;
            }
        }
        public static RoutedUICommand UpdateGauge {
            get {
                return _updateGauge;
            }
        }
        public static RoutedUICommand BackToCrystalControl {
            get {
                return _backToCrystalControl;
            }
        }
        public static RoutedUICommand FindGauges {
            get {
                return _findGauges;
            }
        }
        public static RoutedUICommand ConnectChassis {
            get {
                return _connectChassis;
            }
        }
        public static RoutedUICommand DisconnectChassis {
            get {
                return _disconnectChassis;
            }
        }
        public static RoutedUICommand DownloadUpdates {
            get {
                return _downloadUpdates;
            }
        }
        public static RoutedUICommand IgnoreUpdates {
            get {
                return _ignoreUpdates;
            }
        }
        public static RoutedUICommand AboutBox {
            get {
                return _aboutBox;
            }
        }

        /// <summary>
        /// Never returns null, since the field is set in its initializer and nothing assigns it
        /// again.
        /// </summary>
        public static RoutedUICommand GenUnlockCode {
            get {
                return _generateUnlockCode;
            }
        }
    }
}
