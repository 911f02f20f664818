/*
 * Handles item events for one form type, named in the attribute. Resize layout data is loaded from
 * the form's XML file at construction and reapplied after each resize while the form is visible.
 * After a click, SwitchPanel runs first, then OperationGridSelectionChanged runs when the click
 * was on the operation grid's row header. Before a click on one of four add or delete picture
 * buttons, that button's image is replaced with a bitmap from the images folder.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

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
            try
            {
                // The path is built from the process working directory, so the XML is only found
                // when the application runs from the folder that contains the UI directory.
                formresizer = new FormResizeInfo($"{Environment.CurrentDirectory}\\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace, so a failed
                // load stops construction.
                throw;
            }

        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Hidden forms are skipped.
                if (form.Visible)
                {
                    formresizer.Resize(ref form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(itemEvent);
                // Only clicks on the row header column count as a selection change; clicks in grid
                // cells do nothing more after SwitchPanel.
                if(itemEvent.ItemUID == "OBOpGrd" && itemEvent.ColUID == "RowsHeader")
                {
                    OperationGridSelectionChanged(itemEvent.CurrentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID,ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                // Any failure while setting the picture is swallowed here, so the click still goes
                // ahead.
                try
                {
                    if (itemEvent.ItemUID == "AddInBtn")
                        (form.Items.Item("AddInBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    else if (itemEvent.ItemUID == "AddOutBtn")
                        (form.Items.Item("AddOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\add2.bmp");
                    else if (itemEvent.ItemUID == "DelInBtn")
                        (form.Items.Item("DelInBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                    else if (itemEvent.ItemUID == "DelOutBtn")
                        (form.Items.Item("DelOutBtn").Specific as SAPbouiCOM.PictureBox).Picture = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\del2.bmp");
                }
                catch (Exception){ }
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
