/*
 * Handles item events for the form named in the EnableEvent attribute. Construction loads resize
 * information from a form XML file, and resize events reapply it. Clicks always go through
 * SwitchPanel, and a click on the operation grid's row header also calls
 * OperationGridSelectionChanged. Pressing one of the four add or delete picture buttons swaps that
 * button's image before the click completes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler() : base()=> InitializeFormResizeInfo();

        public void InitializeFormResizeInfo()
        {
            // The path starts from Environment.CurrentDirectory, so the XML is looked up relative
            // to the process working directory at construction time.
            formresizer = new Core.UI.Tools.FormResizeInfo(string.Format(@"{0}\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml", Environment.CurrentDirectory));
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resize events raised while the form is hidden are ignored, so the layout is applied
            // only to a visible form.
            if (form.Visible)
            {
                this.formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(itemEvent);
            // Only the RowsHeader column of OBOpGrd counts as a row selection, so clicks in data
            // cells reach SwitchPanel alone.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    ((PictureBox)form.Items.Item("AddInBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    ((PictureBox)form.Items.Item("AddOutBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\add2.bmp");
                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    ((PictureBox)form.Items.Item("DelInBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    ((PictureBox)form.Items.Item("DelOutBtn").Specific).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Images\del2.bmp");
                }

            }
            catch (Exception)
            {
                // Any failure, such as the item not being a PictureBox, is swallowed, so the click
                // goes ahead without the image change.
                return;
            }
        }
    }
}
