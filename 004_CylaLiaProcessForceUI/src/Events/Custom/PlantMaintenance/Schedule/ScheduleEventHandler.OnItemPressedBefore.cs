/*
 * Handles the before-press event for items on the maintenance schedule form. Every case first
 * rebuilds an ISchedule document from the form's current values. The link cases then open a
 * related form only when the matching field on that document is non-empty. The three attachment
 * buttons work on the matrix "CT_PFPMS11". Browse and display double-click a cell in column 2, and
 * delete removes an attachment line and writes the document back to the form. The form stays
 * frozen during the attachment work and is unfrozen in finally blocks. Every COM object taken from
 * the form is released, and the form itself is released last.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.MaintenanceTasks;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core;

using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Model;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.MasterData;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    partial class ScheduleEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Routes the press by item ID. An ID that matches no case does nothing except release the
        /// form in the outer finally.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form comes from the event and is released at the end of the outer finally, so
            // nothing after that point may use it.
            var form = itemEvent.CurrentForm;
            {
                try
                {
                    switch (itemEvent.ItemUID)
                    {

                        case ("PMClassLnk"):
                            {
                                // Each case builds its own document and loads it from the form, so
                                // it sees the values as they are at the moment of the press,
                                // including unsaved edits.
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // The link does nothing when the field is empty. The code passes
                                // null to LoadForm, so the field value itself is not handed to the
                                // class form.
                                if (!string.IsNullOrEmpty(doc.U_PMClassCode))
                                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                            }
                            break;
                        case ("SuperLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // The supervisor field is passed as the key to the built-in user
                                // form, so that user's record is opened directly.
                                if (!string.IsNullOrEmpty(doc.U_Supervisor))
                                    ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_User, "", doc.U_Supervisor);
                                break;
                            }
                        case ("MiClassLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // This follows the same rule as the other class links: an empty
                                // field does nothing, and a non-empty one opens the class form
                                // without a key.
                                if (!string.IsNullOrEmpty(doc.U_MIClassCode))
                                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                            }
                            break;
                        case ("MiCategLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // The category link opens the category form with a null argument,
                                // just as the class links do.
                                if (!string.IsNullOrEmpty(doc.U_MICategoryCode))
                                    FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm(null);
                            }
                            break;
                        case ("MiCodeLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // Unlike the class and category links, this one passes the item
                                // code and object type to OpenMasterDataForm, so the linked
                                // maintenance item record is shown.
                                if (!string.IsNullOrEmpty(doc.U_MICode))
                                {
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", doc.U_MICode, ObjectTypes.otMaintenanceItem, false);
                                }
                            }
                            break;
                        case ("MetTypeLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // The meter type link only opens the type form, with a null
                                // argument, when a meter type is set.
                                if (!string.IsNullOrEmpty(doc.U_MeterType))
                                    FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm(null);
                            }
                            break;
                        case ("MoTemplLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // The order template code is passed with its object type, so the
                                // matching template record is opened.
                                if (!string.IsNullOrEmpty(doc.U_MOTemplate))
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", doc.U_MOTemplate, ObjectTypes.otMaintenanceOrderTemplate, false);
                            }
                            break;
                        case ("MoClassLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                if (!string.IsNullOrEmpty(doc.U_MOClassCode))
                                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                            }
                            break;
                        case ("MoCategLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // This uses the same category form as the maintainable item
                                // category link but checks the maintenance order category field.
                                if (!string.IsNullOrEmpty(doc.U_MOCategoryCode))
                                    FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm(null);
                            }
                            break;
                        case ("MatLCodLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                // The material list code is passed so the matching list record
                                // opens. The class link below only opens the class form.
                                if (!string.IsNullOrEmpty(doc.U_MaterialListCode))
                                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_MatList", doc.U_MaterialListCode, ObjectTypes.otMaterialList, false);
                            }
                            break;
                        case ("MatLClsLnk"):
                            {
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                if (!string.IsNullOrEmpty(doc.U_MaterialListClass))
                                    FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm(null);
                            }
                            break;
                        // Browse double-clicks a cell in the attachment matrix. The double-click
                        // on that cell is what does the browsing.
                        case ("BrowseBtn"):
                            try
                            {
                                // Freezing stops the form from redrawing while the matrix is
                                // handled. The outer finally unfreezes it even if a step throws.
                                form.Freeze(true);
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);
                                var items = form.Items;
                                var item = items.Item("CT_PFPMS11");
                                var matrix = item.Specific as Matrix;
                                var columns = matrix.Columns;
                                // Column index 2 is the column whose cells are double-clicked. The
                                // display case uses the same column.
                                var lastColumn = columns.Item(2);
                                var cells = lastColumn.Cells;
                                // The row index is the attachment count itself. For example, 3
                                // attachments target row 3, because the matrix rows are one-based
                                // where the attachment lines are zero-based (see the actRow - 1
                                // mapping below).
                                var linkedCell = cells.Item(doc.Attachments.Count);
                                try
                                {
                                    // Focus is set on the same row and column before the
                                    // double-click, so the click lands on the cell just fetched.
                                    matrix.SetCellFocus(doc.Attachments.Count, 2);
                                    linkedCell.Click(BoCellClickType.ct_Double);
                                }
                                finally
                                {
                                    // The COM objects are released from innermost to outermost in
                                    // a finally block, so they are freed even when Click throws.
                                    Memory.ReleaseComObject(linkedCell);
                                    Memory.ReleaseComObject(cells);
                                    Memory.ReleaseComObject(lastColumn);
                                    Memory.ReleaseComObject(columns);
                                    Memory.ReleaseComObject(matrix);
                                    Memory.ReleaseComObject(item);
                                    Memory.ReleaseComObject(items);
                                }

                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;

                        case ("DisplayBtn"):
                            // Display double-clicks the selected attachment row, but only if that
                            // row has a stored path.
                            try
                            {
                                form.Freeze(true);
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                doc.LoadFromForm(form);


                                // GetSelectedRow returns -1 when no row is selected. Any other
                                // value is a one-based matrix row.
                                int actRow = CylaLia.Core.UI.Tools.UITools.GetSelectedRow(form, "CT_PFPMS11");
                                if (actRow != -1 && actRow - 1 < doc.Attachments.Count)
                                {
                                    // Setting the current line makes U_Path read that attachment's
                                    // path.
                                    doc.Attachments.SetCurrentLine(actRow - 1);
                                    if (!string.IsNullOrEmpty(doc.Attachments.U_Path))
                                    {
                                        var items = form.Items;
                                        var item = items.Item("CT_PFPMS11");
                                        var matrix = item.Specific as Matrix;
                                        var columns = matrix.Columns;
                                        var lastColumn = columns.Item(2);
                                        var cells = lastColumn.Cells;
                                        // The cell is taken with the one-based matrix row, not the
                                        // zero-based line used for the document.
                                        var linkedCell = cells.Item(actRow);
                                        try
                                        {
                                            linkedCell.Click(BoCellClickType.ct_Double);
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(linkedCell);
                                            Memory.ReleaseComObject(cells);
                                            Memory.ReleaseComObject(lastColumn);
                                            Memory.ReleaseComObject(columns);
                                            Memory.ReleaseComObject(matrix);
                                            Memory.ReleaseComObject(item);
                                            Memory.ReleaseComObject(items);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                form.Freeze(false);
                            }

                            break;
                        // Delete removes the selected attachment line from the document and
                        // reloads the form from it.
                        case ("DeleteBtn"):
                            try
                            {
                                form.Freeze(true);
                                ISchedule doc = UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceSchedule);
                                // Unlike the other cases, the document is loaded with a second
                                // argument of true.
                                doc.LoadFromForm(form, true);


                                int actRow = CylaLia.Core.UI.Tools.UITools.GetSelectedRow(form, "CT_PFPMS11");
                                // This uses the same selection and range check as display. An
                                // unselected or out-of-range row skips the delete.
                                if (actRow != -1 && actRow - 1 < doc.Attachments.Count)
                                {
                                    doc.Attachments.SetCurrentLine(actRow - 1);
                                    if (!string.IsNullOrEmpty(doc.Attachments.U_Path))
                                    {
                                        // DelRowAtPos takes the zero-based line. LoadToForm then
                                        // writes the changed document back, so the matrix shows
                                        // the row gone.
                                        doc.Attachments.DelRowAtPos(actRow - 1);
                                        doc.LoadToForm(form);
                                    }
                                }
                                // This runs whether or not a row was deleted. Add mode is kept for
                                // new documents, and any other mode becomes update mode.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;



                            }
                            finally
                            {
                                form.Freeze(false);
                            }
                            break;
                    }

                }
                finally
                {
                    // This outer finally runs after every case, including unmatched IDs, so the
                    // form reference is always released.
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
