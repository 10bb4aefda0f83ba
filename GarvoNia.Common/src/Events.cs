/*
 * Event argument classes that carry a sender plus a payload to handlers: a changed Prop with its
 * new value, a ConnectionState with an accompanying value, and firmware update progress. Each is
 * filled once through its constructor and exposes only getters, so handlers cannot alter what they
 * receive. The firmware update arguments pair an operation and a state with a percentage, module
 * number, firmware version string and message.
 */
using System;

namespace GarvoNia.Common
{
	public class LANMEREX_PropChangedEventArgs : EventArgs
	{
		public LANMEREX_PropChangedEventArgs(Object sender, Prop prop, object value)
		{
			_sender = sender;
			_prop = prop;
			_value = value;
		}
		private Object _sender;
		public Object Sender
		{
			get
			{
				return _sender;
			}
		}
		private Prop _prop;
		public Prop Property
		{
			get
			{
				return _prop;
			}
		}
		private object _value;
		public object Value
		{
			get
			{
				return _value;
			}
		}
	}

	public class ConnectionChangedEventArgs : EventArgs
	{
		public ConnectionChangedEventArgs(Object sender, ConnectionState state, object value)
		{
			_sender = sender;
			_state = state;
			_value = value;
		}
		private Object _sender;
		public Object Sender
		{
			get
			{
				return _sender;
			}
		}
		private ConnectionState _state;
		/// <summary>
		/// Exposes the connection state under the name Property, matching the property-change
		/// arguments.
		/// </summary>
		public ConnectionState Property
		{
			get
			{
				return _state;
			}
		}
		private object _value;
		public object Value
		{
			get
			{
				return _value;
			}
		}
	}

	public class FirmwareUpdateEventArgs : EventArgs
	{
        public enum FirmwareUpdateOperation
        {
            Erase,
            SavingData,
            Program,
            Reset,
            // Names the firmware update form uses for the same operations
            Write = Program,
            Save = SavingData,
        }

        public enum FirmwareUpdateState
        {
            //Message from UPDATE_START operation. This is not for all transport
            StartUpdateProcess,
            Start,
            Progress,
            Finish,
            FinishUpdateProcess,
            Failed,
            // Progress of one part, told apart by ModuleNumber, and its restart
            UpdateChassis,
            UpdateModule,
            Rebooting,
            // Names the firmware update form uses for the whole process
            Starting = StartUpdateProcess,
            UpdateComplete = FinishUpdateProcess,
            UpdateCancelled = Failed,
        }

		public FirmwareUpdateEventArgs(object sender, float percentComplete, int moduleNumber, FirmwareUpdateState state, FirmwareUpdateOperation operation, string firmwareVersion, string msg)
		{
            _operation = operation;
            _state = state;
			_sender = sender;
			_percentComplete = percentComplete;
			_moduleNumber = moduleNumber;
			_firmwareVersion= firmwareVersion;
			_message = msg;
		}

        FirmwareUpdateOperation _operation;
        FirmwareUpdateState _state;
		Object _sender;
		float _percentComplete;
		int _moduleNumber;
        /// <summary>
        /// The empty default is always overwritten by the constructor, which stores whatever it is
        /// passed, including null.
        /// </summary>
        string _firmwareVersion= string.Empty;
		string _message;

        public FirmwareUpdateOperation Operation
        {
            get
            {
                return _operation;
            }
        }
        public FirmwareUpdateState State
        {
            get
            {
                return _state;
            }
        }

		public Object Sender
		{
			get
			{
				return _sender;
			}
		}
		public float PercentComplete
		{
			get
			{
				return _percentComplete;
			}
		}
		public int ModuleNumber
		{
			get
			{
				return _moduleNumber;
			}
		}

		public string FirmwareVersion
		{
			get
			{
				return _firmwareVersion;
			}
		}

		public string Message
		{
			get
			{
				return _message;
			}
		}
	}
}
