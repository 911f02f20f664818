/*
 * Adds behaviour to the form type registered through EnableEvent("139"): before load it rebuilds
 * the form from an XML layout and then either stacks the delivery and receive fields under
 * existing header fields or hides them; after load it adds a tab grouped with item "138", a
 * choose-from-list and its button, and sizes the grid "asgMorMtx" over matrix "38". Resizing for
 * that grid is registered on a background task once the form is unfrozen.
 * SetTimesFromHeaderIntoLine copies the header date and time fields into one row of matrix "38".
 */
#pragma warning disable CS0162 // Unreachable code detected

using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Exceptions.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Configuration;
using CylaLia.ProcessForce.UI.Tools.DI;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Resizing;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.ManufacturingOrderForms.Fillers;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Forms.ManufacturingOrderForms.Updaters;
using DocumentObjects = SAPbobsCOM.Documents;


namespace CylaLia.ProcessForce.UI.Events.SAP.SalesOrder
{
    [EnableEvent("139")]
    internal partial class SalesOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        /// <summary>
        /// Copies recDateE, delTimeE and recTimeE into columns U_RecDate, U_DelTime and U_RecTime
        /// of the given row; with deliveryDateToo the value of item "12" also goes into column
        /// "25". The date columns are written through SetCellWithoutValidation, while the two time
        /// columns are set through the cell's Value.
        /// </summary>
        internal void SetTimesFromHeaderIntoLine(Form form, int rowToBeModified, bool deliveryDateToo = false)
        {
            Item recDateI = form.Items.Item("recDateE");
            EditText recDateE = recDateI.Specific as EditText;
            Item recTimeI = form.Items.Item("recTimeE");
            EditText recTimeE = recTimeI.Specific as EditText;
            Item deliveryTimeI = form.Items.Item("delTimeE");
            EditText deliveryTimeE = deliveryTimeI.Specific as EditText;
            Item matrixI = form.Items.Item("38");
            Matrix mtx = matrixI.Specific as Matrix;
            int currentPaneLevel = form.PaneLevel;
            try
            {

                // Freezing stops the form from repainting while the pane and cells change; the
                // finally block always unfreezes it.
                form.Freeze(true);

                // Matrix cells are written while pane 1 is active; the caller's pane is restored
                // in the finally block, also after an exception.
                form.PaneLevel = 1;

                mtx.SetCellWithoutValidation(rowToBeModified, "U_RecDate", recDateE.Value);
                mtx.GetCellSpecific("U_DelTime", rowToBeModified).Value = deliveryTimeE.Value;
                mtx.GetCellSpecific("U_RecTime", rowToBeModified).Value = recTimeE.Value;
                if (deliveryDateToo)
                {
                    var itemForm = form.Items.Item("12");

                    var deliveryDateE = itemForm.Specific as EditText;

                    mtx.SetCellWithoutValidation(rowToBeModified, "25", deliveryDateE.Value);
                    Memory.ReleaseComObject(itemForm);
                }

                form.PaneLevel = currentPaneLevel;
            }
            catch (Exception exc)
            {
                // Errors are passed on to the caller, so a failed copy that leaves the row partly
                // filled is reported.
                var msg = exc.Message;
                // A bare throw rethrows with the original stack trace.
                throw;
            }
            finally
            {
                form.PaneLevel = currentPaneLevel;
                form.Freeze(false);
                // Every COM wrapper fetched above is released here, whether the copy succeeded or
                // failed.
                Memory.ReleaseComObject(recDateI, recDateE, recTimeI, recTimeE, deliveryTimeI, deliveryTimeE, matrixI, mtx);
            }

        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            try
            {
                // The layout update runs first, because the positioning and hiding below refer to
                // items such as delTimeE and recDateE.
                FormUpdater.UpdateFormEx(currentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SalesOrder\\DORBEFEN_SalesOrderForm.xml", "SalesOrder");
                var result = HideProcessForceControls();
                if (!result)
                {
                    // The order matters: each item is placed under one moved by an earlier call.
                    // Labels chain as "13" → delTimeL → "86" → recDateL → recTimeL, and edit
                    // fields as "12" → delTimeE → "46" → recDateE → recTimeE.
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "delTimeL", "13", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "delTimeE", "12", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "86", "delTimeL", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "46", "delTimeE", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "recDateL", "86", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "recDateE", "46", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "recTimeL", "recDateL", true, true);
                    ItemPositioning.PositionFirstItemUnderTheSecond(currentForm, "recTimeE", "recDateE", true, true);
                }
                else
                {
                    try
                    {
                        // Any exception from hiding is swallowed, so form loading continues.
                        HideDeliveryReceiveControls(currentForm, result);

                    }
                    catch
                    {

                    }
                }
            }
            finally
            {
                // Runs on both paths, so the form wrapper is released even if the update throws.
                Memory.ReleaseComObject(currentForm);
            }

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                // The new folder has the same size as folder "138", sits just to its right and is
                // grouped with it, so both act as one tab set. AffectsFormMode false keeps a click
                // on it from changing the form mode.
                var folderItem = form.Items.Add("asgMorTab", BoFormItemTypes.it_FOLDER);
                var aSheet = form.Items.Item("138");
                folderItem.Top = aSheet.Top;
                folderItem.Height = aSheet.Height;
                folderItem.Width = aSheet.Width;
                folderItem.Left = aSheet.Left + aSheet.Width;
                folderItem.AffectsFormMode = false;
                var folder = folderItem.Specific as Folder;
                folder.Caption = Translation.GetTranslatedSAPMessage("DORBEFEN_SalesOrderTabCaption");
                folder.GroupWith("138");


                // Creates the choose-from-list and then a button bound to it through
                // ChooseFromListUID.
                CreateChooseFromList(form, MorChooseFromListUID, "DORBEFEN_ManufacOrd", true);
                (CreateItem(form, BoFormItemTypes.it_BUTTON, MorButtonUID, MorButtonUID, -500, -500, false).Specific as Button).ChooseFromListUID = MorChooseFromListUID;


                var matrix = form.Items.Item("38");
                // The grid is looked up, not added, so it must already exist on the form when this
                // runs.
                Item gridItem = form.Items.Item("asgMorMtx");
                gridItem.Left = matrix.Left;
                gridItem.Top = matrix.Top;
                gridItem.Height = matrix.Height;
                gridItem.Width = matrix.Width;

                var grid = gridItem.Specific as Grid;
                grid.Columns.Item("sOrLnNCol").RightJustified = true;
                grid.Columns.Item("sOrLnCol").RightJustified = true;

                // Adds link arrows to the two grid columns, with the linked object types passed
                // exactly as given.
                UITools.AddYellowArrowToGrid(form, "asgMorMtx", "morDcNCol", "DORBEFEN_ManufacOrd");
                UITools.AddYellowArrowToGrid(form, "asgMorMtx", "morItCCol", "4");

                form.PaneLevel = 1;

            }
            catch (Exception E)
            {

                // The error is shown instead of rethrown; the finally block still unfreezes the
                // form and starts resizing.
                ExceptionHandler.RegisterErrorAndDisplay(E.Message, true, E);


            }
            finally
            {
                form.Freeze(false);
                // The task is started but never awaited, and its errors are discarded, so load
                // handling returns before resizing is set up.
                new System.Threading.Tasks.Task(() =>
                {
                    try
                    {
                        FormResizer.AddForm(form);
                        var scalingData = GetScalingData();
                        if (scalingData != null)
                            FormResizer.LoadScalingData(form, scalingData);
                    }
                    catch { }
                }).Start();
            }

        }



        /// <summary>
        /// Builds a one-entry scaling list holding only the grid "asgMorMtx", with both flags set
        /// to true; the capacity of 1 matches that single entry.
        /// </summary>
        private List<Core.UI.Resizing.Control> GetScalingData()
        {
            List<Core.UI.Resizing.Control> data = new List<Core.UI.Resizing.Control>(1);



            data.Add(new Core.UI.Resizing.Control("asgMorMtx", true, true));

            return data;
        }
    }
}
