/*
 * Holds a module's model text and product ID, which subclasses set through the protected fields
 * and expose read-only. Subclasses call OnLANMEREX_PropertyChanged to raise
 * LANMEREX_PropertyChanged with the module as its source.
 */
using GarvoNia.Chassis.Common;
using GarvoNia.Common;

namespace GarvoNia.Modules
{
    /// <summary>
    /// A module of any chassis: its model, product and the event raised when one of its settings
    /// changes.
    /// </summary>
    public abstract class ModuleBase : Module
    {
        public enum ModuleFirmwareState
        {
            Valid,
            Corrupt,
        }

        /// <summary>
        /// Both fields start with defaults, so Model and ToString return an empty string, not null,
        /// until a subclass sets them.
        /// </summary>
        protected string _model = string.Empty;
        protected ProductIDs _productID = ProductIDs.Unknown;

        public event LANMEREX_PropertyChangedEventHandler LANMEREX_PropertyChanged;

        public string Model
        {
            get { return _model; }
        }

        public ProductIDs ProductID
        {
            get { return _productID; }
        }

        protected void OnLANMEREX_PropertyChanged(Prop prop, object value)
        {
            // The handler is copied to a local so that unsubscribing on another thread cannot
            // cause a null call.
            LANMEREX_PropertyChangedEventHandler handler = LANMEREX_PropertyChanged;
            if (handler != null)
                handler(new LANMEREX_PropChangedEventArgs(this, prop, value));
        }

        public override string ToString()
        {
            return _model;
        }
    }
}
