/*
 * Handles the sales order form's load, deactivate and close events, and copies header date and
 * time values into a line of matrix "38". Before load, the form is patched from an XML definition,
 * and the delivery and receive fields are either stacked under existing header fields or hidden.
 * After load, a folder holding the "asgMorMtx" grid and an off-screen choose-from-list button is
 * added beside folder "138", and resizing is registered on a background task. Deactivation after a
 * quantity change stores the changed row's item and revision codes in FormDataHolder. Close drops
 * the form's MatrixRows entry and resets SalesOrderForm.Data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Forms.SAP.SalesOrder;

namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    internal partial class SalesOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Copies the header receive date, receive time and delivery time into row rowToBeModified
        /// of matrix "38"; with deliveryDateToo it also copies header field "12" into column "25".
        /// The form stays frozen while the cells are written, and the finally block restores the
        /// pane, unfreezes the form and releases the COM objects.
        /// </summary>
        internal void SetTimesFromHeaderIntoLine(Form form, int rowToBeModified, bool deliveryDateToo = false)
        {

            var oForm = form;
            Item recDateItem = null;
            EditText recDateItemSpec = null;
            Item recTimeItem = null;
            EditText recTimeItemSpec = null;
            Item delTimeItem = null;
            EditText delTimeItemSpec = null;
            Item matrixItem = null;
            Matrix mtx = null;
            Item delDateItem = null;
            // The current pane is captured before it is switched to 1, so the finally block can
            // return the user to the pane they were on.
            var paneLevel = form.PaneLevel;
            try
            {
                form.Freeze(true);

                form.PaneLevel = 1;
                recDateItem = oForm.Items.Item("recDateE");
                recDateItemSpec = recDateItem.Specific as EditText;
                recTimeItem = oForm.Items.Item("recTimeE");
                recTimeItemSpec = recTimeItem.Specific as EditText;
                delTimeItem = oForm.Items.Item("delTimeE");
                delTimeItemSpec = delTimeItem.Specific as EditText;
                matrixItem = oForm.Items.Item("38");
                mtx = matrixItem.Specific as Matrix;
                // The receive date is written through SetCellWithoutValidation, while both times
                // are assigned through the cell's edit control Value.
                mtx.SetCellWithoutValidation(rowToBeModified, "U_RecDate", recDateItemSpec.Value);
                mtx.GetCellSpecific("U_DelTime", rowToBeModified).Value = delTimeItemSpec.Value;
                mtx.GetCellSpecific("U_RecTime", rowToBeModified).Value = recTimeItemSpec.Value;
                if (deliveryDateToo)
                {
                    delDateItem = oForm.Items.Item("12");
                    var deliveryDateEditSpecific = delDateItem.Specific as EditText;
                    mtx.SetCellWithoutValidation(rowToBeModified, "25", deliveryDateEditSpecific.Value);
                    // delDateItem is released here because the release list in the finally block
                    // does not include it.
                    Memory.ReleaseComObject(delDateItem);
                }

                // The user's pane is put back in the finally block, even when a step above throws.




            }
            catch (Exception ex)
            {
                // A failure leaves any cells already written in place and is reported to the user.
                var msg = ex.Message;
                ExceptionHandler.RegisterErrorAndDisplay(msg, true, ex);
            }
            finally
            {
                form.PaneLevel = paneLevel;
                form.Freeze(false);
                Memory.ReleaseComObject(new object[]
                {
                    recDateItem,
                recDateItemSpec,
                recTimeItem,
                recTimeItemSpec,
                delTimeItem,
                delTimeItemSpec,
                matrixItem,
                mtx });

            }
        }
        /// <summary>
        /// If HideProcessForceControls returns false, the delivery and receive controls are
        /// positioned and the method returns. Otherwise HideDeliveryReceiveControls runs, and any
        /// failure it throws is ignored.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                FormUpdater.UpdateFormEx(oForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SalesOrder\\DORBEFEN_SalesOrderForm.xml", "SalesOrder");

                var hasHideF = HideProcessForceControls();
                if (!hasHideF)
                {
                    // The calls run in pairs, one label and one edit, and each places its item
                    // below the one placed before it: delTime goes under "13"/"12", "86"/"46"
                    // under delTime, recDate under "86"/"46", and recTime under recDate.
                    // Reordering them would measure from positions that are not yet set.
                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "delTimeL", "13");
                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "delTimeE", "12");

                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "86", "delTimeL");
                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "46", "delTimeE");

                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "recDateL", "86");
                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "recDateE", "46");

                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "recTimeL", "recDateL");
                    ItemPositioning.PositionFirstItemUnderTheSecond(oForm, "recTimeE", "recDateE");

                    // Returning here still runs the finally block, so oForm is released on this
                    // path as well.
                    return;
                }

                try
                {
                    // hasHideF is always true at this point, because the false case has already
                    // returned.
                    HideDeliveryReceiveControls(oForm, hasHideF);
                }
                catch
                {
                }

            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            try
            {
                oForm.Freeze(true);

                Item tabItem = oForm.Items.Add("asgMorTab", SAPbouiCOM.BoFormItemTypes.it_FOLDER);
                Item prodOrderFolderItem = oForm.Items.Item("138");
                tabItem.Top = prodOrderFolderItem.Top;
                tabItem.Height = prodOrderFolderItem.Height;
                tabItem.Width = prodOrderFolderItem.Width;
                // The new tab sits directly to the right of folder "138". For example, Left 100
                // and Width 80 give the new tab Left 180.
                tabItem.Left = prodOrderFolderItem.Left + prodOrderFolderItem.Width;
                tabItem.AffectsFormMode = false;

                SAPbouiCOM.Folder folderSpecific = tabItem.Specific as SAPbouiCOM.Folder;
                folderSpecific.Caption = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderTabCaption");
                // Grouping with "138" makes the new tab a member of the same folder set as the
                // existing tabs.
                folderSpecific.GroupWith("138");
                CreateChooseFromList(oForm, MorChooseFromListUID, "DORBEFEN_ManufacOrd", true); // Add CFL
                // The button is placed at -500,-500, off the visible form. It exists only so that
                // the choose-from-list can be attached to it on the next lines.
                CreateItem(oForm, SAPbouiCOM.BoFormItemTypes.it_BUTTON, MorButtonUID, MorButtonUID, -500, -500, false); // Add button for CFL (is not well visible on form)
                SAPbouiCOM.Button btn = oForm.Items.Item(MorButtonUID).Specific as SAPbouiCOM.Button;
                btn.ChooseFromListUID = MorChooseFromListUID;

                Item productionOrderMatrixItem = oForm.Items.Item("38"); // Get main Matrix control
                // The grid is looked up, not added, so it must already exist on the form when this
                // runs. It is given the same bounds as matrix "38" so the two overlay each other
                // on their separate tabs.
                Item matrixItem = oForm.Items.Item("asgMorMtx"); // Place the grid on the same position on different tab
                matrixItem.Left = productionOrderMatrixItem.Left;
                matrixItem.Top = productionOrderMatrixItem.Top;
                matrixItem.Height = productionOrderMatrixItem.Height;
                matrixItem.Width = productionOrderMatrixItem.Width;

                Grid grid = matrixItem.Specific as Grid;
                grid.Columns.Item("sOrLnNCol").RightJustified = true;
                grid.Columns.Item("sOrLnCol").RightJustified = true;

                UITools.AddYellowArrowToGrid(oForm, "asgMorMtx", "morDcNCol", "DORBEFEN_ManufacOrd");
                UITools.AddYellowArrowToGrid(oForm, "asgMorMtx", "morItCCol", "4");

                // Pane 1 is selected once setup is finished.
                oForm.PaneLevel = 1;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                // Resizing is registered on a separate Task after the form is unfrozen. Scaling
                // data is applied only when GetScalingData returns a list, and any exception
                // inside the task is swallowed.
                var resizingTask = new Task(() =>
                {
                    try
                    {
                        FormResizer.AddForm(oForm);
                        var scalingData = GetScalingData();
                        if (scalingData != null)
                        {
                            FormResizer.LoadScalingData(oForm, scalingData);
                        }
                    }
                    catch
                    {
                    }
                });
                resizingTask.Start();
            }
        }

        /// <summary>
        /// Builds a one-entry list that describes "asgMorMtx" with both flags set to true. It
        /// returns null if construction throws, and OnFormLoadAfter then skips LoadScalingData.
        /// </summary>
        private List<Core.UI.Resizing.Control> GetScalingData()
        {
            try
            {
                var morMatrix = new Core.UI.Resizing.Control("asgMorMtx", true, true);
                var res = new List<Core.UI.Resizing.Control>
                {
                    morMatrix
                };

                return res;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Acts only while _qtyChanging is set. It reads the item code from column "1" and the
        /// revision from "U_Revision" at _rowNumber. It then clears the flag, resets the row to -1
        /// and stores atpqty, itemCode and revisionCode under FormType.
        /// </summary>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (_qtyChanging)
            {
                _qtyChanging = false;
                var mx = (itemEvent.CurrentForm.Items.Item("38").Specific as SAPbouiCOM.Matrix);
                var itemCode = (mx.Columns.Item("1").Cells.Item(_rowNumber).Specific as SAPbouiCOM.EditText).Value;
                var revisionCode = (mx.Columns.Item("U_Revision").Cells.Item(_rowNumber).Specific as SAPbouiCOM.EditText).Value;
                _rowNumber = -1;
                FormDataHolder.SetResource(FormType, "atpqty", true);
                FormDataHolder.SetResource(FormType, "itemCode", itemCode);
                FormDataHolder.SetResource(FormType, "revisionCode", revisionCode);
            }
        }

        /// <summary>
        /// Removes this form's MatrixRows entry if one exists, then resets SalesOrderForm.Data to
        /// SalesOrderForm.Empty.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (MatrixRows.ContainsKey(FormUID))
            {
                MatrixRows.Remove(FormUID);
            }


            SalesOrderForm.Data = SalesOrderForm.Empty;
        }


    }
}
