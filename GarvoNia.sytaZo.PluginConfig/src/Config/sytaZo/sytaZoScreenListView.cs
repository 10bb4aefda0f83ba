/*
 * Shows screen items as a scrolling list in a flow panel, numbers them, keeps at most one
 * selected, and passes item events on to its own listeners. Add hooks an item's check, selection
 * and arrow-key events to the handlers here, appends it, then renumbers the whole list. A
 * selection change clears Selected on every item before marking the sender and caching it for
 * SelectedItem. Clear empties the panel and drops that cache together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GarvoNia.Chassis;
using GarvoNia.sytaZo.PluginConfig.Config.sytaZo.Modules;

namespace GarvoNia.sytaZo.PluginConfig.Config.sytaZo;

public partial class sytaZoScreenListView : UserControl
{
    public sytaZoScreenListView()
    {
        InitializeComponent();
        // The designer places a sample item in the panel; clearing it here makes the list start
        // empty.
        _panelItems.Controls.Clear();
        this.GotFocus += new EventHandler(sytaZoScreenListView_GotFocus);

    }

    #region Public Class Members

    /// <summary>
    /// An exception that indicates a ScreenInfo wasn't found in the list.
    /// </summary>
    /// <remarks>General exception class.  THis should have been already
    /// defined in .NET but we just made our own</remarks>
    public class ItemNotFoundException : Exception {
        public ItemNotFoundException() {}
    }

    #endregion




    #region Public Properties

    /// <summary>
    /// The items in this control.
    /// </summary>
    [Browsable(false)]
    public List<sytaZoScreenListItem> Items {
        get {
            List<sytaZoScreenListItem> screenInfos = new List<sytaZoScreenListItem>();
            // Controls that are not screen items fail the cast and are skipped, so the result
            // holds only items, in panel order, in a new list built on each call.
            foreach (Control ctrl in _panelItems.Controls) {
                try {
                    screenInfos.Add((sytaZoScreenListItem)ctrl);
                }
                catch (Exception) { }
            }

            return screenInfos;
        }
    
    }


    #endregion

    #region Public Methods
    /// <summary>
    ///     Adds an item to our list of items.
    /// </summary>
    /// <param name="item">Item to add.</param>
    public void Add(sytaZoScreenListItem item) {
        // These handlers make the list react to every item it holds, so items should be added
        // through this method rather than straight to the panel.
        item.CheckStateChanged += new EventHandler(item_CheckStateChanged);
        item.SelectedItemChanged += new EventHandler(item_SelectedItemChanged);
        item.ArrowKeyUp += new KeyEventHandler(item_ArrowKeyUp);
        item.ArrowKeyDown += new KeyEventHandler(item_ArrowKeyDown);
        _panelItems.Controls.Add(item);
        // Renumbering after each add keeps numbers matching panel order.
        SetScreenNumbers();
    }

    private void item_ArrowKeyDown(object sender, KeyEventArgs e)
    {
        if (((sytaZoScreenListItem)sender).CanMoveDown) {
            ((sytaZoScreenListItem)sender).FocusDown();
        }
        // The key is marked handled even when the item cannot move, so the arrow press goes no
        // further.
        e.Handled = true;
    }

    private void item_ArrowKeyUp(object sender, KeyEventArgs e)
    {
        if (((sytaZoScreenListItem)sender).CanMoveUp) {
            ((sytaZoScreenListItem)sender).FocusUp();
        }
        e.Handled = true;
    }

    public void SetScreenNumbers()
    {
        // Only the first checked item becomes the home screen. With items A unchecked, B checked
        // and C checked, B gets HomeScreen and A and C do not, while the numbers run 1, 2, 3 over
        // all three, checked or not.
        bool first=false;

        int number = 1;
        for (int i = 0; i < _panelItems.Controls.Count; i++) {
            sytaZoScreenListItem item =  _panelItems.Controls[i] as sytaZoScreenListItem;
        
            if ((item != null) && (!first) && (item.Checked))
            {
                item.HomeScreen = true;
                first = true;
            }
            else
            {
                item.HomeScreen = false;
            }
            if (item != null)
            {
                item.Number = number++;

                // After renumbering, the selected item is scrolled back into view.
                if (item.Selected) {
                    ScrollControlIntoView(_panelItems.Controls[i]);
                }
            }
        }

    }
    #endregion

    #region Public Events

    [Browsable(true)]
    public event EventHandler SelectedItemChanged;

    /// <summary>
    /// Handles a selection change in one of the items from the list of items.
    /// </summary>
    private void item_SelectedItemChanged(object sender, EventArgs e) {
        // Clearing every item first leaves only the sender selected.
        foreach (Control ctrl in _panelItems.Controls) {
            try {
                ((sytaZoScreenListItem)ctrl).Selected = false;
            }
            catch (Exception) { }
        }

        try {
            ((sytaZoScreenListItem)sender).Selected = true;
            _selectedItem = (sytaZoScreenListItem)sender;
        }
        catch (Exception) { }

        EventHandler evtSelectedItem;
        try {
            evtSelectedItem = SelectedItemChanged;
            evtSelectedItem(sender, e);
        }
        catch (Exception) { }
    }




    [Browsable(true)]
    public event EventHandler CheckStateChanged;

    /// <summary>
    /// Handles a check state change in one of the items from the list of items.
    /// </summary>
    private void item_CheckStateChanged(object sender, EventArgs e)
    {
        // Copying the event to a local before the null check means a listener removed between
        // check and call cannot leave a null delegate to invoke.
        EventHandler evt = CheckStateChanged;
        if (evt != null)
        {
            evt(sender, e);
        } 
    }


    /// <summary>
    /// The selected item.
    /// </summary>
    [Browsable(false)]
    public sytaZoScreenListItem SelectedItem {
        get { return _selectedItem; }
    }

    /// <summary>
    ///     Clears the list of items.
    /// </summary>
    public void Clear() {
        _panelItems.Controls.Clear();
        // Resetting the cache keeps SelectedItem from returning a control no longer in the list.
        _selectedItem = null;
    }
    public void ScrollControlIntoView(Control activeControl)
    {

        _panelItems.ScrollControlIntoView(activeControl);
    }
    #endregion

    #region UI State Updates
    private void sytaZoScreenListView_GotFocus(object sender, EventArgs e)
    {
        try {
            // With an empty panel the index throws and the catch swallows it, so focus stays on
            // this control.
            _panelItems.Controls[0].Focus();
        }
        catch {}
    }

    public void CheckAllItems() {

        foreach (Control ctrl in _panelItems.Controls) {
            try {
                // The as-cast yields null for non-item controls, which are left alone.
                sytaZoScreenListItem item = ctrl as sytaZoScreenListItem;
                if(item != null) {
                    item.Checked = true;
                }
            }
            catch (Exception) { }
        }
    }


    #endregion

    #region Private Members
    private sytaZoScreenListItem _selectedItem;
    #endregion

}
