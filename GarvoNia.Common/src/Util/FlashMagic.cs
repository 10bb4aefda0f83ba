/*
 * Drives in-system flash programming of LPC2000-family chips through the native FlashMagicARM.dll
 * over a serial port. A caller connects first, which takes a process-wide static mutex and keeps
 * it while the connection is open; reads, programming and Disconnect follow, and Disconnect
 * releases the mutex. Each native call returns a pointer to a packed results record that is copied
 * into SResults, and Succeeded judges success from its result code. During Program the DLL calls
 * back into Callback, which turns the reported address into a percentage of the hex file's address
 * span and raises ProgressChanged with the caller's state object.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.ComponentModel;

namespace GarvoNia.Common.Util
{
	/// <summary>
	/// Class that encapsulates FlashMagicARM.dll which acts as an interface for in-system programming of LPC2000 devices over a serial port
	/// </summary>
	public class FlashMagic
	{
		#region Constructors

		#endregion // Constructors
		#region Enumerations

		/// <summary>
		/// Each member's value is sent to the DLL as selecteddevice in the connect options, so the
		/// numbers must match what the DLL expects; ARM is an alias sharing LPC2148's value.
		/// </summary>
		public enum Device
		{
			LPC2129 = 1000,
			LPC2194 = 1001,
			LPC2292 = 1002,
			LPC2294 = 1003,
			LPC2119 = 1004,
			LPC2101 = 1005,
			LPC2102 = 1006,
			LPC2103 = 1007,
			LPC2104 = 1008,
			LPC2105 = 1009,
			LPC2106 = 1010,
			LPC2114 = 1011,
			LPC2124 = 1012,
			LPC2212 = 1013,
			LPC2214 = 1014,
			LPC2131 = 1015,
			LPC2132 = 1016,
			LPC2134 = 1017,
			LPC2136 = 1018,
			LPC2138 = 1019,
			LPC2141 = 1020,
			LPC2142 = 1021,
			LPC2144 = 1022,
			LPC2146 = 1023,
			LPC2148 = 1024,
			LPC2210 = 1025,
			LPC2220 = 1026,
			LPC2290 = 1027,
			LPC2364 = 1028,
			LPC2366 = 1029,
			LPC2368 = 1030,
			LPC2378 = 1031,
			LPC2468 = 1032,
			LPC2109 = 1033,
			LPC2365 = 1034,
			LPC2367 = 1035,
			LPC2377 = 1036,
			LPC2387 = 1037,
			LPC2388 = 1038,
			LPC2458 = 1039,
			LPC2478 = 1040,
			LPC2361 = 1041,
			// The chassis' processor, as the factory utilities name it
			ARM = LPC2148,
		};
        /// <summary>
        /// Declared Cdecl so the DLL can call it; Program hands one to _fm_program as its progress
        /// hook.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int ProgressCallback(CallbackStatus status, uint value, uint value2, IntPtr callbackParam);
        /// <summary>
        /// Callback ignores which status is reported, so every phase the DLL reports during
        /// programming produces the same kind of progress event.
        /// </summary>
        private enum CallbackStatus
        {
            ERASING_BLOCK = 1,
            ERASING_DEVICE,  
            PROGRAMMING, 		
            CHECKSUMS,        	    
            FILLING_MEMORY,    	
            VERIFYING,	    	    
            READING,		        
            ERASING_PAGE,	        
            JIT_COMPLETE,	        
        }
        private enum EraseMode
        {
            FM_BLOCKS = -1,         // value=array of valid sectors to erase
            FM_NEEDED = -2,		    // required to program
            FM_DEVICE = -3,	        // whole chip
        };
        private enum ProgrammingOptions
        {
            NONE = 0,
            CODEREADPROTECTION = 1
        };
        private enum FinishingOptions
        {
            NORMAL = 0,
            RETAINBVSB = 1,
        };
        public enum ResetType
        {
            FM_RESET = 0,		    // reset device normally
            FM_EXECUTE = 1,	        // jump to entry point
            RAM = FM_EXECUTE,       // run the image loaded at a RAM address
        };

		/// <summary>
		/// Positive codes are successes and negative codes errors; zero is no member, so a default
		/// SResults has result 0 and Succeeded treats it as failure.
		/// </summary>
		public enum Result
		{
			OK					    = 1,
			OK_BLANK			    = 2,
			OK_NOTBLANK             = 3,
			ERROR					    = -1,
			ERROR_PORT				= -2,
			ERROR_BAUDRATE			= -3,
			ERROR_AUTOBAUD			= -4,
			ERROR_INVALID_PARAMS	    = -5,
			ERROR_UNKNOWN_DEVICE	    = -6,
			ERROR_CONNECT			= -7,
			ERROR_READ				= -8,
			ERROR_FILE				= -9,
			ERROR_PROGRAM			= -10,
			ERROR_HEX_CHECKSUM	    = -11,
			ERROR_CHECKSUMS		    = -12,
			ERROR_GENERATE_CHECKSUMS= -13,
			ERROR_FILL				= -14,
			ERROR_OPEN				= -15,
			ERROR_UNSUPPORTED		= -16,
			ERROR_VERIFY			= -17,
			ERROR_CMD				= -18,
			ERROR_ALLOCATION	    = -19,
			ERROR_CANCELLED         = -20,
			ERROR_SECURITY          = -21,
			ERROR_NACK				= -22,
			ERROR_JIT				= -23,
			ERROR_PASSWORD			= -24,
			ERROR_ALREADYAUTOBAUDED = -25,
		};
        private enum HardwareConfig
        {
            HWNONE = 0,
            HWBOOTEXEC,
            HWBOOTEXECRTS,
            HWASSERT,
            HWKEILMCB900,
        };
        private enum InterfaceType
        {
            NONE = 0,    	// No JIT Interface
            NXPBRIDGE,		// NXP Bridge Chip in the control circuit
            FDIUSBICPLPC9XX,// FDI USB ICP 9xx Chip in the control circuit (Decommissioned)
            FDIUSBDONGLE,	// FDI USB Dongle
            FDIUSBICP80C51ISP,// FDI USB 80C51ISP ICP Chip
            FDIUSBICPLPC2K,	// FDI USB 2k ICP Chip
		}; 

		#endregion // Enumerations

		#region Structures
		/// <summary>
		/// Pack=1 keeps the fields back to back as the DLL's packed struct expects; Connect sends
		/// Marshal.SizeOf of it as the size argument.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		struct SConnectOptions
		{
			public double		osc;
			public int			port;
			public int			baudrate;
			public Device		selecteddevice;
			public int			highspeed;
			public int			clocks;
			public int			halfduplex;
			public HardwareConfig	hwconfig;
			public int			hwt1;
			public int			hwt2;
			public byte			i2caddr;
			public int			maxbaudrate;
			public int			usingicp;
			public InterfaceType interfacetype;
		};
		/// <summary>
		/// Copied from the pointer each native call returns: a 4-byte code, 60 raw bytes, then a
		/// fixed 400-char ANSI string (the default CharSet for a struct), so the layout spans 464
		/// bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack=1)]
		public struct SResults
		{
			[MarshalAs(UnmanagedType.I4)]
			public Result result;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=60)]
			public byte[] data;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=400)]
            public string details;
		};

		#endregion // Structures

		#region DLL Imports

		/// <summary>
		/// Every import returns a pointer to a results record, which callers copy into SResults
		/// with Marshal.PtrToStructure.
		/// </summary>
		[DllImport("FlashMagicARM.dll", EntryPoint = "_fm_connect", CallingConvention = CallingConvention.Cdecl)]
		extern static IntPtr _fm_connect(ref SConnectOptions options, int optionssize);

		[DllImport("FlashMagicARM.dll", EntryPoint = "_fm_disconnect", CallingConvention = CallingConvention.Cdecl)]
		extern static IntPtr _fm_disconnect();

		[DllImport("FlashMagicARM.dll", EntryPoint = "_fm_program", CallingConvention = CallingConvention.Cdecl)]
		extern static IntPtr _fm_program([MarshalAs(UnmanagedType.LPStr)] string hexFile,
										int checksums,
										int fill,
										byte fillbyte,
										int protectisp,
										IntPtr jitcmd,
										IntPtr jitoptions,
										int jittimeout,
										FinishingOptions finishopt,
										ProgrammingOptions options,
                                        ProgressCallback progress,
										IntPtr callbackparam);

		[DllImport("FlashMagicARM.dll", EntryPoint = "_fm_read_signature", CallingConvention = CallingConvention.Cdecl)]
		extern static IntPtr _fm_read_signature();

		[DllImport("FlashMagicARM.dll", EntryPoint="_fm_read_boot_vector_status_byte", CallingConvention=CallingConvention.Cdecl)]
		extern static IntPtr _fm_read_boot_vector_status_byte();

        [DllImport("FlashMagicARM.dll", EntryPoint = "_fm_reset", CallingConvention = CallingConvention.Cdecl)]
        extern static IntPtr _fm_reset(ResetType type, uint address, uint options);

		[DllImport("FlashMagicARM.dll", EntryPoint = "_fm_version", CallingConvention = CallingConvention.Cdecl)]
		extern static IntPtr _fm_version();

		[DllImport("FlashMagicARM.dll", EntryPoint = "_fm_erase", CallingConvention = CallingConvention.Cdecl)]
		extern static IntPtr _fm_erase(EraseMode mode, uint blocks, int protectISP, 
            ProgressCallback progress, IntPtr callbackparam, [MarshalAs(UnmanagedType.LPStr)] string hexFile);

        [DllImport("FlashMagicARM.dll", EntryPoint = "_fm_raw_transmit", CallingConvention = CallingConvention.Cdecl)]
        extern static IntPtr _fm_raw_transmit([MarshalAs(UnmanagedType.LPStr)] string buffer, uint bytesToWrite);

		/// <summary>
		/// The percentage is the reported address's offset into the range Program read from the hex
		/// file; with base 0 and max 0x80000, value 0x40000 gives 50. When max equals base the
		/// float division yields NaN or infinity instead of throwing.
		/// </summary>
		private int Callback(CallbackStatus status, uint value, uint value2, IntPtr callbackParam)
		{
			int result = 1;
			
            float pctDone = (float)((long)value - _baseAddress) / (float)(_maxAddress - _baseAddress) * 100f;

			// Raise the event
			if (ProgressChanged != null)
			{
                // The state is whatever Program stored in _state for the duration of the
                // programming call.
                CEProgressChangedEventArgs e = new CEProgressChangedEventArgs(pctDone, _state);
				ProgressChanged(this, e);
			}

			return result;
		}

		#endregion // DLL Imports
		#region Fields

		/// <summary>
		/// Static, so all instances share it and only one connection can be held in the process at
		/// a time; Connect keeps it on success and Disconnect releases it.
		/// </summary>
		private static Mutex _mutex = new Mutex();
		private object _state;
		private int _comPort;
		/// <summary>
		/// Set by Program from the hex file together with _maxAddress and read by Callback to scale
		/// progress.
		/// </summary>
		private int _baseAddress;
		private int _maxAddress;
		private bool _connected;
		private Device _device = Device.LPC2468;
		private string _version = string.Empty;
		
		#endregion // Fields
		#region Properties
		#endregion // Properties
		#region Method Implementations

		/// <summary>
		/// Defaults to LPC2468 and, through the next overload, 230400 baud.
		/// </summary>
		public SResults Connect(string strCOMPort)
		{
			return Connect(strCOMPort, Device.LPC2468);
		}

		public SResults Connect(string strCOMPort, Device device)
		{
			return Connect(strCOMPort, device, 230400);
		}

		public SResults Connect(string strCOMPort, Device device, int baudRate)
		{
			SResults results = new SResults();
			
			int iCOMport = 0;
            // "COM3", "com3" and a bare "3" all give 3; a name containing ':' or '.' becomes -1
            // and is reported as ERROR without touching the DLL. Non-numeric text after the prefix
            // makes Convert.ToInt32 throw, and that exception reaches the caller.
            if (strCOMPort.StartsWith("COM", System.StringComparison.InvariantCultureIgnoreCase))
                iCOMport = Convert.ToInt32(strCOMPort.Substring(3));
            else if (strCOMPort.Contains(":") || strCOMPort.Contains("."))
                iCOMport = -1;
            else
                iCOMport = Convert.ToInt32(strCOMPort);

            if(iCOMport != -1)
                results = Connect(iCOMport, device, baudRate);
            else
                results.result = Result.ERROR;

			return results;
		}

		public SResults Connect(int nComPort, Device device, int baudRate)
		{
			_comPort = nComPort;
            _device = device;
			SConnectOptions options = new SConnectOptions();

			// Fixed settings: a 12.0 oscillator value, HWBOOTEXEC hardware control with 100 for
			// both hwt timings, and no ICP interface; only port, baud rate and device vary per
			// call.
			options.osc						= 12.0;
			options.port					= nComPort;
			options.baudrate				= baudRate;
			options.selecteddevice			= device; 
			options.highspeed				= 0;
			options.clocks					= 0;
			options.halfduplex				= 0;
			options.hwconfig				= HardwareConfig.HWBOOTEXEC;
			options.hwt1					= 100;
			options.hwt2					= 100;
			options.i2caddr					= 0;
			options.maxbaudrate				= 230400;
			options.interfacetype			= InterfaceType.NONE;
			options.usingicp				= 0;

			SResults results = new SResults();
			results.result = Result.ERROR;

			// Waits up to 20 seconds for the shared mutex; on timeout the method returns ERROR
			// without calling the DLL.
			if (_mutex.WaitOne(20000, false))
			{
				try
				{
					// Up to three attempts: ERROR_PORT or ERROR_CMD stop at once, while any other
					// failure waits 25 ms and tries again.
					for (int retryConnect = 0; retryConnect < 3; retryConnect++)
					{
						IntPtr v = _fm_connect(ref options, Marshal.SizeOf(options));
						results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));

						if (Succeeded(results))
						{
							_connected = true;

							// Get the version
							v = _fm_version();
							// If the version query fails, this failing result replaces the connect
							// result, so the connection is closed again, the finally block releases
							// the mutex and the caller sees an error.
							results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));
						
							if(Succeeded(results))
							{
								_version = results.details;
							}
							else
							{
								// Serious trouble, drop out.
								_fm_disconnect();
								_connected = false;
								break;
							}
							
							break;
						}
						else
						{
							// Check whether there was some other error that we should drop out on
							if (results.result == Result.ERROR_PORT || results.result== Result.ERROR_CMD)
							{
								break;
							}
							else
							{
								// Otherwise sleep for a short while before retrying
								Thread.Sleep(25);
							}
						}
					}
				}
                catch(ThreadAbortException) { }
				catch (Exception ex)
				{
					Trace.TraceError(ex.Message);
				}
				finally
				{
					// On success the mutex stays owned by this thread as the mark of an open
					// connection; only failures release it here.
					if (!Succeeded(results))
					{
						_mutex.ReleaseMutex();
					}
				}
			}

			return results;
		}

		public SResults Disconnect()
		{
			SResults results = new SResults();
			results.result = Result.ERROR;

            // With no open connection, ERROR is returned without touching the DLL or the mutex.
            if (_connected)
            {
                // The mutex is re-entrant for its owning thread, so the thread that connected
                // acquires it at once; any other thread waits only 1 ms.
                if (_mutex.WaitOne(1, false))
                {
                    try
                    {
                        IntPtr v = _fm_disconnect();
                        results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError(ex.Message);
                    }
                    finally
                    {
                        // This release balances the WaitOne just above.
                        _mutex.ReleaseMutex();

                        // This second release balances the ownership Connect kept on success.
                        _mutex.ReleaseMutex();
                        // Cleared in finally, so the instance counts as disconnected even if the
                        // native call or the copy threw.
                        _connected = false;
                    }
                }
            }

			return results;
		}
		public SResults Program(string hexFile, object state)
		{
			// Erases the whole device before programming.
			return Program(hexFile, state, true);
		}
        /// <summary>
        /// Holds int.MinValue until a Program call has read a hex file.
        /// </summary>
        private int _startAddress = int.MinValue;
        public int StartAddress { get { return _startAddress; } }

        public SResults Program(string hexFile, object state, bool erase)
        {
            SResults results = new SResults();
            // Stays ERROR_CONNECT when not connected, or when reading or programming throws, since
            // the exception is only traced.
            results.result = Result.ERROR_CONNECT;

            if (_connected)
            {
                try
                {
                    HEXFileReader reader = new HEXFileReader();
                    // The file is parsed here to learn its address range for progress percentages;
                    // the DLL receives the path separately in _fm_program.
                    reader.Read(hexFile);

                    _baseAddress = reader.BaseAddress;
                    _maxAddress = reader.MaxAddress;
                    _startAddress = reader.StartAddress;

                    if (erase)
                    {
                        // Whole-chip erase with no progress callback; its returned result is not
                        // read, so programming proceeds either way.
                        _fm_erase(EraseMode.FM_DEVICE, 0, 0, null, IntPtr.Zero, string.Empty);
                    }

                    // Passed directly as an argument, so the marshaller keeps the delegate alive
                    // until _fm_program returns.
                    ProgressCallback pcb = new ProgressCallback(Callback);
                    _state = state;

                    // Apart from the callback, only the protectisp argument is non-zero; checksums
                    // and fill are off and no JIT command is given.
                    IntPtr v = _fm_program(hexFile, 0, 0, 0, 1, IntPtr.Zero, IntPtr.Zero, 0, FinishingOptions.NORMAL, ProgrammingOptions.NONE, pcb, IntPtr.Zero);
                    results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));

                    _state = null;
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                }
            }
            return results;
        }

        /// <summary>
        /// Erase device
        /// </summary>
        /// <returns>Result</returns>
        public SResults Erase()
        {
            SResults results = new SResults();
            // Runs without a progress callback, so no ProgressChanged events fire during this
            // erase.
            IntPtr v = _fm_erase(EraseMode.FM_DEVICE, 0, 0, null, IntPtr.Zero, string.Empty);
            results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));
            return results;
        }

		/// <summary>
		/// Only OK, OK_BLANK and OK_NOTBLANK count; every error code and the unassigned value 0
		/// give false.
		/// </summary>
		public static bool Succeeded(SResults results)
		{
			bool succeeded = false;
			switch(results.result)
			{
				case Result.OK:
				case Result.OK_BLANK:
				case Result.OK_NOTBLANK:
					succeeded = true;
					break;
				default:
					succeeded = false;
					break;
			}

			return succeeded;
		}

		public SResults ReadSignature()
		{
			SResults results = new SResults();
			// ERROR_CONNECT is returned unchanged when not connected or when the native call
			// throws.
			results.result = Result.ERROR_CONNECT;

            if (_connected)
            {
                try
                {
                    // What data and details carry is set by the DLL's result record.
                    IntPtr v = _fm_read_signature();
                    results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                }
            }
			return results;
		}

		/// <summary>
		/// Uses the same connection guard and error handling as ReadSignature.
		/// </summary>
		public SResults ReadBootVectorStatusByte()
		{
			SResults results = new SResults();
			results.result = Result.ERROR_CONNECT;

			if (_connected)
			{
				try
				{
					IntPtr v = _fm_read_boot_vector_status_byte();
					results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));
				}
				catch (Exception ex)
				{
					Trace.TraceError(ex.Message);
				}
			}
			return results;
		}
		
		public SResults RawTransmit(string command)
		{
			SResults results = new SResults();
		
			// Length counts chars while LPStr sends ANSI bytes, so the two agree for single-byte
			// text; a null command throws before the DLL is called.
			IntPtr v = _fm_raw_transmit(command, (uint)command.Length);
			results = (SResults)Marshal.PtrToStructure(v, typeof(SResults));

			return results;
	
		}

        /// <summary>
        /// The base class takes an int percentage, so 0 is passed there and the float is kept
        /// separately.
        /// </summary>
        public class CEProgressChangedEventArgs : ProgressChangedEventArgs
        {
            private float _progressPercentage;

            /// <summary>
            /// Hides the base int ProgressPercentage; code holding the base type reads 0, not this
            /// value.
            /// </summary>
            public float ProgressPercentage
            {
                get { return _progressPercentage; }
            }

            public CEProgressChangedEventArgs(float progressPercentage, Object userState) : base(0, userState)
            {
                _progressPercentage = progressPercentage;
            }
        }
        public delegate void CEProgressChangedEventHandler(object sender, CEProgressChangedEventArgs e);

		/// <summary>
		/// Only Program wires up the native callback, so this event fires during programming alone.
		/// </summary>
		public event CEProgressChangedEventHandler ProgressChanged;

		public void Reset()
        {
            // Normal reset with address 0.
            Reset(ResetType.FM_RESET, 0);
        }
		public void Reset(ResetType resetType, uint address)
		{
			// The pointer the DLL returns is discarded, so the caller gets no result from a reset.
			_fm_reset(resetType, address, 0);
		}
		#endregion // Method Implementations
	}
}
