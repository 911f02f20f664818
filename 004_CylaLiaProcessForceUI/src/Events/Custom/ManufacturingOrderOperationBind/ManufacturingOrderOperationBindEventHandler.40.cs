/*
 * Handles item events for one form: it keeps the layout in step with the form's size, routes
 * clicks to panel switching and grid selection handling, and swaps button images on press. The
 * resize layout is read once, in the constructor, from a form definition XML under the working
 * directory, and each later resize reuses it.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System.IO;
using CylaLia.Core;
using CylaLia.Core.UI.Tools;
using IForm = CylaLia.Core.UI.Forms.IForm;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    /// <summary>
    /// Binds this handler to item events of the form type "DORBEFEN_MOROpBind" only.
    /// </summary>
    [EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Must run before any resize event, since OnFormResizeAfter uses the resizer without a
            // null check.
            InitializeFormResizeInfo();
        }


        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Only a visible form is laid out again; resize events on a hidden form are ignored.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public void InitializeFormResizeInfo()
        {
            // The layout file is found relative to the process working directory, so a different
            // working directory changes which file is read.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(itemEvent);
            // SwitchPanel runs for every click, but only a click on the row header column of
            // OBOpGrd counts as a change of the selected operation.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader") OperationGridSelectionChanged(itemEvent.CurrentForm);

        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            // Each of the four buttons gets its pressed image before the click is handled; any
            // exception here is swallowed, so the click still proceeds.
            try
            {
                if (itemEvent.ItemUID == "AddInBtn")
                    ((PictureBox)form.Items.Item("AddInBtn").Specific).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                else if (itemEvent.ItemUID == "AddOutBtn")
                    ((PictureBox)form.Items.Item("AddOutBtn").Specific).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                else if (itemEvent.ItemUID == "DelInBtn")
                    ((PictureBox)form.Items.Item("DelInBtn").Specific).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                else if (itemEvent.ItemUID == "DelOutBtn")
                    ((PictureBox)form.Items.Item("DelOutBtn").Specific).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
            }
            catch (Exception) { }
        }

    }
}
