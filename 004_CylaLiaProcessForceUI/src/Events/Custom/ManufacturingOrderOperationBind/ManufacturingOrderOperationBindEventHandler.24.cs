/*
 * Handles item events for the operation-binding form: it rescales the form's items from a layout
 * XML file, swaps button images when they are pressed, and routes clicks to panel switching and
 * operation-grid selection handling. The resizer is built once in the constructor and reused on
 * every resize event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is based on the process's current directory, so the layout file must sit
            // under that directory.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\" + "UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Resizing is skipped while the form is still hidden.
            if (form.Visible)
                formresizer.Resize(ref form);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(itemEvent);
            
            // Only a click on the row-header column of the operations grid counts as a selection
            // change.
            if(itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID== "RowsHeader")
            {
                OperationGridSelectionChanged(itemEvent.CurrentForm);
                
            }


        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            // Any exception here is discarded, so a failed image swap never blocks the click.
            try
            {
                if (itemEvent.ItemUID == "AddInBtn") (form.Items.Item("AddInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI" + @"\" + "Images" + @"\" + "add2.bmp");
                if (itemEvent.ItemUID == "AddOutBtn") (form.Items.Item("AddOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI" + @"\" + "Images" + @"\" + "add2.bmp");
                if (itemEvent.ItemUID == "DelInBtn") (form.Items.Item("DelInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI" + @"\" + "Images" + @"\" + "del2.bmp");
                if (itemEvent.ItemUID == "DelOutBtn") (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI" + @"\" + "Images" + @"\" + "del2.bmp");

            }
            catch (Exception) { }
        }
    }
}
