/*
 * Hosts a Windows Forms gauge-selection form inside a WPF user control and passes on its
 * chassis-connect notification as a standard EventArgs event. The constructor builds the form from
 * the given chassis manager, subscribes to it and places it in the _wfHost host. When the form
 * reports a chassis, form_ConnectChassisEvent raises ConnectChassisEvent again with this control
 * as the sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace GarvoNia.CrystalControl
{
    /// <summary>
    /// Interaction logic for SelectGauges.xaml
    /// </summary>
    public partial class SelectGauges : UserControl
    {
        public class ChassisConnectedEventArgs : EventArgs
        {
            public Chassis.ChassisBase Chassis;
            public ChassisConnectedEventArgs(Chassis.ChassisBase chassis)
            {
                this.Chassis = chassis;
            } // ChassisConnectedEventArgs
        } // ChassisConnectedEventArgs class
        public event EventHandler<ChassisConnectedEventArgs> ConnectChassisEvent;

        public SelectGauges(Chassis.Common.ChassisManager chassisManager)
        {
            InitializeComponent();

            // create form
            try
            {
                SelectGaugeForm form = new SelectGaugeForm(chassisManager);
                form.ConnectChassisEvent += new SelectGaugeForm.ConnectChassisEventHandler(form_ConnectChassisEvent);
                // A Windows Forms Form must be non-top-level before it can be placed as a child
                // control inside the host.
                form.TopLevel = false;
                _wfHost.Child = form;
            } // try
            catch (Exception)
            {
            }
        } // SelectGauges

        void form_ConnectChassisEvent(object sender, Chassis.ChassisBase chassis)
        {
            // With no subscribers, the chassis notification is dropped.
            if (null != ConnectChassisEvent)
            {
                ConnectChassisEvent(this, new ChassisConnectedEventArgs(chassis));
            } // if
        } // form_ConnectChassisEvent
    } // SelectGauges class
} // GarvoNia.CrystalControl namespace
