/*
 * Handles item events for one custom form, registered under the key given in the EnableEvent
 * attribute. The constructor loads resize layout data from the form's XML definition, and resize
 * events apply it to the form. Click-after events go to panel switching, and row-header clicks on
 * the operation grid also go to selection handling in another part of this partial class.
 * Click-before events swap the images of four picture-box buttons.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.CustomControls.Tools;
using CylaLia.ProcessForce.UI.Events.ManufacturingOrderEvents;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Built once per handler so every later resize event reuses the same layout data.
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path is resolved against the process's current working directory at construction
            // time.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // Hidden forms are skipped, so layout is applied only while the form is shown.
            if (form.Visible)
            {
                formresizer.Resize(ref form);
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs for every click, whatever the item, before the grid check below.
            SwitchPanel(itemEvent);
            // Only a click on the row header column of OBOpGrd counts as a selection change;
            // clicks on data cells do not.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                this.OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // If an item is missing or is not a PictureBox, the cast gives null and the exception
            // is swallowed, so the click still goes ahead.
            try
            {
                // Each branch returns after its swap, so at most one image changes per click.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (form.Items.Item("AddInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    return;
                }
                if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (form.Items.Item("AddOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    return;
                }
                if (itemEvent.ItemUID == "DelInBtn")
                {
                    (form.Items.Item("DelInBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                    return;
                }

                if (itemEvent.ItemUID == "DelOutBtn")
                {
                    (form.Items.Item("DelOutBtn").Specific as PictureBox).Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                    return;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
