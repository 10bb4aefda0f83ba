using System;
using System.Windows;
using System.Windows.Controls;

using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Drawing.Imaging;


namespace DragDropLib
{
    /// <summary>
    /// Two ints in this order match the native POINT layout, and the field order must stay as it is
    /// for marshalling.
    /// </summary>
    public struct Win32Point
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// Matches the native SIZE layout, with width before height.
    /// </summary>
    public struct Win32Size
    {
        public int cx;
        public int cy;
    }

    /// <summary>
    /// The fields mirror the native drag image structure in order: size, cursor offset, bitmap
    /// handle and color key. Reordering them breaks the marshalled layout.
    /// </summary>
    public struct ShDragImage
    {
        public Win32Size sizeDragImage;
        public Win32Point ptOffset;
        public IntPtr hbmpDragImage;
        public int crColorKey;
    }
    /// <summary>
    /// The GUID identifies the shell drag source helper interface. Methods are declared in vtable
    /// order, so reordering them calls the wrong slot.
    /// </summary>
    [ComImport(), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("DE5BF786-477A-11D2-839D-00C04FD918D0"), ComVisible(true)]
    public interface IDragSourceHelper
    {
        void InitializeFromBitmap
          (
          // Pointer to the shared Bitmap structure that contains the drag image, 
          // the location of the drag cursor in the image, and the color key. 
          // This method takes ownership of the HBITMAP contained within this 
          // structure, and the caller should not use it after calling this method. 
          [In, MarshalAs(UnmanagedType.Struct)] ref ShDragImage dragImage,
          // Pointer to the IDataObject interface for the data being transferred 
          // via the drag-and-drop operation. 
          [In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject
          );

        void InitializeFromWindow
          (
          // Window handle for the window that the drag image can be created from. 
          // This window should use either the Preview or Print compatibility class. 
          [In] IntPtr hwnd,
          // Position of the mouse in client coordinates when the drag is initiated. 
          [In] ref Win32Point pt,
          // Pointer to the IDataObject interface for the data that is being 
          // transferred via the drag-and-drop operation. 
          [In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject
          );

    }
}
