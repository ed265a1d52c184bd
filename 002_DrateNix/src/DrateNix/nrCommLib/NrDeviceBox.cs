/*
 * Links a ComboBox to an NrBaseIO object and keeps the two in step in both directions. Assigning
 * nrComm fills the items from the object's devices, selects its DeviceIndex and subscribes to its
 * OnUpdateState event. That event either reselects the current device or rebuilds the list. Going
 * the other way, a new selection writes DeviceIndex back, and typed text writes DeviceName when
 * DirectInput is on. Every sync step runs under objLock with fHandleState set, so the events it
 * raises itself return early instead of echoing back.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DrateNix.nrCommLib
{
    /// <summary>
    /// Usual combobox - shows the device list of the linked object
    /// </summary>
    [ToolboxItem(true)]
    [LicenseProvider(typeof(Licensing.DecryptingLicenseProvider))]
    [ToolboxBitmapAttribute(typeof(NrDeviceBox), "Resources.nrDeviceBox.bmp")]
    [System.ComponentModel.Description("Common ComboBox control shows device list for most specific nrComm Lib objects")]
    public class NrDeviceBox : ComboBox
    {
        /// <summary>
        /// Linked device source; while it is null the list is empty and no handler is attached.
        /// </summary>
        NrBaseIO fObject;
        Object objLock;   // for multithreaded access on objects
        /// <summary>
        /// Re-entry guard. Setting SelectedIndex inside a sync step raises OnSelectedIndexChanged,
        /// which sees this flag and returns instead of writing the index straight back to the
        /// object.
        /// </summary>
        bool fHandleState;
        /// <summary>
        /// Built once in the constructor, so the same delegate instance can later be removed from
        /// the old object's event.
        /// </summary>
        DeviceUpdateEventHandler fDeviceUpdate;


        void nrIO1_OnUpdateState(object sender, DeviceState state)
        {
            // Ignores updates while unlinked, or while this box is itself writing to the object.
            if (fObject == null || fHandleState) return;
            lock (objLock)
            {
                fHandleState = true;
                if (state == DeviceState.DeviceChanged)
                {
                    SelectedIndex = fObject.DeviceIndex;
                    // In editable mode the object's free-form name replaces the shown item text,
                    // but only when it is not empty.
                    if (DirectInput && !String.IsNullOrEmpty(fObject.DeviceName))
                        this.Text = fObject.DeviceName;
                }
                else if (state == DeviceState.DeviceListChanged)
                    UpdateList();
                fHandleState = false;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // During a sync step base.OnSelectedIndexChanged is also skipped, so
            // SelectedIndexChanged subscribers do not see programmatic changes.
            if (fHandleState) return;
            lock (objLock)
            {
                fHandleState = true;
                if (fObject != null) fObject.DeviceIndex = this.SelectedIndex;
                fHandleState = false;
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // In list-only mode, or during a sync step, typed text is not forwarded and
            // TextChanged is not raised.
            if (!DirectInput || fHandleState) return;
            lock (objLock)
            {
                fHandleState = true;
                if (fObject != null)
                    fObject.DeviceName = this.Text;
                fHandleState = false;
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Items are added in index order, so an item's position equals the device index. The
        /// SelectedIndex and DeviceIndex exchange depends on that.
        /// </summary>
        private void UpdateList()
        {
            Items.Clear();
            if (fObject != null)
            {
                for (int I = 0; I < fObject.DeviceCount; I++)
                    Items.Add(fObject[I].NameFriendly);
            }
        }

        static NrDeviceBox()
        {
            LicenseManager.Validate(typeof(NrDeviceBox));
        }

        public NrDeviceBox() : base()
        {
            objLock = new Object();
            fDeviceUpdate = new DeviceUpdateEventHandler(nrIO1_OnUpdateState);
            DirectInput = false;
        }

        public NrBaseIO nrComm
        {
            get { return fObject; }
            set
            {
                if (fHandleState) return;
                lock (objLock)
                {
                    fHandleState = true;
                    // The old selection is cleared while the guard is set, so the old object is
                    // not sent -1.
                    SelectedIndex = -1;
                    if (value != null)
                    {
                        // Unsubscribes from the previous object before switching, so it stops
                        // calling into this box.
                        if (fObject != null) fObject.OnUpdateState -= fDeviceUpdate;
                        fObject = value;
                        UpdateList();
                        SelectedIndex = fObject.DeviceIndex;
                        fObject.OnUpdateState += fDeviceUpdate;
                    }
                    else
                    {
                        Items.Clear();
                        if (fObject != null) fObject.OnUpdateState -= fDeviceUpdate;
                        fObject = null;
                    }
                    fHandleState = false;
                }
            }
        }

        /// <summary>
        /// True maps to the editable DropDown style and false to the pick-only DropDownList style.
        /// </summary>
        public Boolean DirectInput
        {
            get { return (base.DropDownStyle != ComboBoxStyle.DropDownList); }
            set
            {
                if (value) 
                    base.DropDownStyle = ComboBoxStyle.DropDown;
                else
                    base.DropDownStyle = ComboBoxStyle.DropDownList;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new ComboBox.ObjectCollection Items
        {
            get { return base.Items; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new ComboBoxStyle DropDownStyle
        {
            get { return base.DropDownStyle; }
            // The value is ignored; the style can be changed only through DirectInput.
            set { ; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }


    }
}
