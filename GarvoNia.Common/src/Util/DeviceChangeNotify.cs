/*
 * Uses a hidden native window to receive Windows device change broadcasts and turn device arrival
 * and removal-complete notifications into .NET events. The constructor creates the window handle,
 * without which no messages are delivered. WndProc filters WM_DEVICECHANGE and raises
 * DeviceChanged for both kinds, then DeviceAdded or DeviceRemoved by the WParam code. Every
 * message, handled or not, is then passed to base processing. Events carry null as their
 * EventArgs.
 */
using System;
using System.Windows.Forms;

namespace GarvoNia.Common.Util
{
    public class DeviceChangeNotify : NativeWindow
    {

        private const int WM_DEVICECHANGE = 0x0219;       // device change event      
        private const int DBT_DEVICEARRIVAL = 0x8000;       // system detected a new device        
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;   // device is gone      

        public event EventHandler DeviceChanged;
        public event EventHandler DeviceAdded;
        public event EventHandler DeviceRemoved;

        public DeviceChangeNotify()
        {
            // create the handle for the window.  
            this.CreateHandle(new CreateParams());

        }

        protected override void WndProc(ref Message m)
        {

            // check if we got a device change message      
            if (m.Msg == WM_DEVICECHANGE)
            {
                // The kind of device event arrives in WParam; other codes of WM_DEVICECHANGE fall
                // through the switch without raising any event.
                switch ((int)m.WParam)
                {

                    case DBT_DEVICEARRIVAL:
                    case DBT_DEVICEREMOVECOMPLETE:
                        if (DeviceChanged != null)
                        {
                            DeviceChanged(this, null);
                        }
                        
                            // DeviceChanged has already fired by this point, so its subscribers
                            // hear of each change before the specific add or remove event.
                            if (m.WParam == (IntPtr)DBT_DEVICEARRIVAL)
                            {
                                if (DeviceAdded != null)
                                {
                                    DeviceAdded(this, null);
                                }
                            }
                            else if (m.WParam == (IntPtr)DBT_DEVICEREMOVECOMPLETE)
                            {
                                if (DeviceRemoved != null)
                                {
                                    DeviceRemoved(this, null);
                                }
                            }                       
                        
                       
                        break;
                }
            }

            // Let the form do it's own processing.        
            base.WndProc(ref m);
            
        }
    }
}
