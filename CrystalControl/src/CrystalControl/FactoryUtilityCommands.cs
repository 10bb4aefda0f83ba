/*
 * Holds the three routed commands for the factory utilities window as static single instances
 * behind read-only properties, so every reference, such as a command binding, gets the same
 * object.
 */
using System.Windows.Input;

namespace GarvoNia.CrystalControl
{
    class FactoryUtilityCommands
    {
        private static RoutedUICommand _brainRead = new RoutedUICommand();
        public static RoutedUICommand BrainRead { get { return _brainRead; } }

        private static RoutedUICommand _brainWrite = new RoutedUICommand();
        public static RoutedUICommand BrainWrite { get { return _brainWrite; } }

        private static RoutedUICommand _brainErase = new RoutedUICommand();
        public static RoutedUICommand BrainErase { get { return _brainErase; } }
    }
}
