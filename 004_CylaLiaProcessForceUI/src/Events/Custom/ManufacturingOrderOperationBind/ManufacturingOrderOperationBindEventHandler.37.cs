/*
 * Handles item events for the form tied to the attribute's event id: it lays out the form from an
 * XML definition, refreshes panels and the operation grid on clicks, and swaps button pictures
 * before a click is handled.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    internal partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            // The path starts from the current working directory, so the XML is found relative to
            // where the process runs.
            formresizer = new CylaLia.Core.UI.Tools.FormResizeInfo(Environment.CurrentDirectory + "\\" + "UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
        }

        public override void OnFormResizeAfter(string FormUID,ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            // Hidden forms are skipped, so layout is applied only once the form is shown.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(itemEvent);
            // Only a click on the operation grid's row header counts as a selection change, while
            // every click goes to SwitchPanel.
            if (itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
            {
                this.OperationGridSelectionChanged(itemEvent.CurrentForm);
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;

            try
            {
                // Each branch gives the clicked button an alternate bitmap, and other items leave
                // pictures unchanged.
                if (itemEvent.ItemUID == "AddInBtn")
                {
                    (frm.Items.Item("AddInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                }
                else if (itemEvent.ItemUID == "AddOutBtn")
                {
                    (frm.Items.Item("AddOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");

                }
                else if (itemEvent.ItemUID == "DelInBtn")
                {
                    (frm.Items.Item("DelInBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");

                }
                else if (itemEvent.ItemUID == "DelOutBtn")
                {
                    (frm.Items.Item("DelOutBtn").Specific as PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
