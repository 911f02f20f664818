/*
 * Handles item events for one form: the constructor loads resize layout from a form XML file,
 * resize events re-lay out visible forms, and clicks drive panel switching, operation grid
 * selection and button images. SwitchPanel runs on every click after it is handled, and
 * OperationGridSelectionChanged runs only for row-header clicks on grid OBOpGrd. Before a click on
 * one of four add/delete picture buttons, its image is replaced with another bitmap.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public ManufacturingOrderOperationBindEventHandler()
        {
            // Runs in the constructor so that formresizer is set before any resize event arrives;
            // if the XML cannot be loaded, construction fails.
            this.InitializeFormResizeInfo();
        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The path depends on the process working directory and mixes backslash and
                // forward-slash separators.
                this.formresizer =
                    new FormResizeInfo($@"{Environment.CurrentDirectory}\UI/Forms/Custom/ManufacturingOrderOperationBind/ManufacturingOrderOperationBindForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Hidden forms are not resized.
                if (form.Visible)
                    formresizer.Resize(ref form);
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
                // SwitchPanel runs for every click, including clicks on the grid.
                SwitchPanel(itemEvent);
                // Only clicks on the RowsHeader column of OBOpGrd count as a change of operation
                // selection; cell clicks are ignored here.
                if (itemEvent.ItemUID == "OBOpGrd" &&
                    itemEvent.ColUID == "RowsHeader")
                {
                    OperationGridSelectionChanged(itemEvent.CurrentForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                // Any failure in item lookup or image assignment is swallowed, so a missing item
                // or bitmap does not block the click.
                try
                {
                    // Each branch returns after setting its image because only one button can
                    // match.
                    if (itemEvent.ItemUID == "AddInBtn")
                    {
                        ((PictureBox)form.Items.Item("AddInBtn").Specific).Picture =
                            Path.Combine(Environment.CurrentDirectory,
                                "UI\\Images\\add2.bmp");
                        return;
                    }

                    if (itemEvent.ItemUID == "AddOutBtn")
                    {
                        ((PictureBox)form.Items.Item("AddOutBtn").Specific).Picture =
                            Path.Combine(Environment.CurrentDirectory,
                                "UI\\Images\\add2.bmp");
                        return;
                    }

                    if (itemEvent.ItemUID == "DelInBtn")
                    {
                        ((PictureBox)form.Items.Item("DelInBtn").Specific).Picture =
                            Path.Combine(Environment.CurrentDirectory,
                                "UI\\Images\\del2.bmp");
                        return;
                    }

                    if (itemEvent.ItemUID == "DelOutBtn")
                    {
                        ((PictureBox)form.Items.Item("DelOutBtn").Specific).Picture =
                            Path.Combine(Environment.CurrentDirectory,
                                "UI\\Images\\del2.bmp");
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
