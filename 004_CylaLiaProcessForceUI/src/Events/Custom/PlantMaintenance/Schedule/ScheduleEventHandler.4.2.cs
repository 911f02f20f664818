/*
 * Reacts to item presses on the maintenance schedule form before the platform handles them, and
 * chooses what to do from the pressed item's ID. Each branch builds a schedule document through
 * the UDO factory and fills it from the form with LoadFromForm, so its checks use the values on
 * screen at that moment. Link items open the related class, category, meter type, maintainable
 * item, order template, material list or user form, but only when the matching field is filled.
 * The three buttons act on the attachment matrix. Two of them send a double-click to a cell in
 * column index 2, and the delete button removes an attachment line and writes the document back to
 * the form with LoadToForm.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Controllers;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    /// <summary>
    /// Handles item presses on the maintenance schedule form (DORBEFEN_PMSchedule) before the platform
    /// processes them. Link items open the related record's form, and the three buttons act on the
    /// attachment matrix CT_PFPMS11.
    /// </summary>
    [EnableEvent("DORBEFEN_PMSchedule")]
    class ScheduleEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Called for every item press on the form before the platform processes it. The event is
        /// passed by reference, but this method only reads from it. Item IDs that match no case
        /// fall through to default and do nothing beyond releasing the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form COM object is kept for the whole switch and released once in the outer
            // finally. That means every branch, default included, releases it, even when a branch
            // throws.
            var Form = itemEvent.CurrentForm;
            try
            {
                // Each case creates its own schedule instance, so no document state carries over
                // from one press to the next.
                ISchedule schedule;
                switch (itemEvent.ItemUID)
                {

                    case "PMClassLnk":

                        // An empty class code ends the case without opening anything. The class
                        // form is opened through FormDispatcher and the code is not passed to it
                        // here, so the code only decides whether the form opens.
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_PMClassCode))
                            break;

                        FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();

                        break;
                    case "SuperLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        // The supervisor value is handed to the platform as the key of the user
                        // form. An empty value ends the press with no action.
                        if (string.IsNullOrEmpty(schedule.U_Supervisor))
                            break;
                        else
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_User, "", schedule.U_Supervisor);

                        break;

                    // Follows the same pattern as the class link, but checks the maintainable item
                    // class code.
                    case "MiClassLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MIClassCode))
                            break;

                        FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();

                        break;
                    // Opens the category form only when the maintainable item category code is
                    // filled.
                    case "MiCategLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MICategoryCode))
                            break;

                        FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();

                        break;
                    case "MiCodeLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        // The maintainable item code is passed to FormOpener together with its
                        // object type, which together identify the record to show. The false flag
                        // is passed through unchanged.
                        if (string.IsNullOrEmpty(schedule.U_MICode))
                            break;
                        else
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", schedule.U_MICode, ObjectTypes.MaintainableItem, false);
                        break;
                    // Opens the meter type form only when U_MeterType is filled.
                    case "MetTypeLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                          (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MeterType))
                            break;

                        FormDispatcher.Dispatch("DORBEFEN_EMType").LoadForm();

                        break;

                    // The order template link passes the template code and its object type to
                    // FormOpener, in the same way as the maintainable item link.
                    case "MoTemplLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MOTemplate))
                            break;
                        else
                            FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", schedule.U_MOTemplate,  ObjectTypes.MainOrderTemplate, false);

                        break;
                    // The maintenance order class and category links check their own fields and
                    // open the shared class and category forms.
                    case "MoClassLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MOClassCode))
                            break;

                        FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();

                        break;

                    case "MoCategLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                          (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MOCategoryCode))
                            break;

                        FormDispatcher.Dispatch("DORBEFEN_Category").LoadForm();

                        break;
                    // The material list link passes the list code and its object type to
                    // FormOpener.
                    case "MatLCodLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MaterialListCode))
                            break;
                        else
                        FormOpener.OpenMasterDataForm("DORBEFEN_MatList", schedule.U_MaterialListCode, ObjectTypes.MaterilsList, false);
                        break;
                    case "MatLClsLnk":
                        schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                        (schedule as UIUDOBean).LoadFromForm(Form);
                        if (string.IsNullOrEmpty(schedule.U_MaterialListClass))
                            break;

                        FormDispatcher.Dispatch("DORBEFEN_Class").LoadForm();
                        break;
                    // Focuses and double-clicks the cell in column index 2 of the matrix row whose
                    // number equals the attachment count. With 3 attachment lines, that is row 3.
                    case "BrowseBtn":
                        try
                        {
                            // Freezing stops the form from redrawing while the matrix is read and
                            // clicked. The outer finally unfreezes it even if the click throws.
                            Form.Freeze(true);
                            schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                            (schedule as UIUDOBean).LoadFromForm(Form);
                            // Each COM wrapper from Items down to the cell is kept in its own
                            // variable so it can be released explicitly in the finally block
                            // below.
                            var items = Form.Items;
                            var item = items.Item("CT_PFPMS11");
                            var matrix = item.Specific as Matrix;
                            var columns = matrix.Columns;
                            var column = columns.Item(2);
                            var cells = column.Cells;
                            var cell = cells.Item(schedule.Attachments.Count);
                            try
                            {
                                // Moves focus to the same row and column index that the cell was
                                // looked up with, before the double-click is sent.
                                matrix.SetCellFocus(schedule.Attachments.Count, 2);

                                cell.Click(BoCellClickType.ct_Double);
                            }
                            finally
                            {
                                // Wrappers are released from the innermost outward, in reverse
                                // order of how they were obtained. The form itself is released
                                // later, in the outer finally.
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                            }
                        }
                        finally
                        {
                            Form.Freeze(false);
                        }
                        break;

                    case "DisplayBtn":
                        try
                        {
                            Form.Freeze(true);
                            schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                            (schedule as UIUDOBean).LoadFromForm(Form);
                            var rowIndex = MaintainableItemUITools.GetSelectedRow(Form, "CT_PFPMS11");
                            // With 2 attachment lines, rows 1 and 2 pass this check. Row 3 gives 2
                            // < 2, which is false, so nothing happens.
                            if (rowIndex != -1 &&
                                rowIndex - 1 < schedule.Attachments.Count)
                            {
                                schedule.Attachments.SetCurrentLine(rowIndex - 1);
                                // Only a line with a non-empty path gets the double-click on its
                                // matrix cell.
                                if (!string.IsNullOrEmpty(schedule.Attachments.U_Path))
                                {
                                    var items = Form.Items;
                                    var item = items.Item("CT_PFPMS11");
                                    var matrix = item.Specific as Matrix;
                                    var columns = matrix.Columns;
                                    var column = columns.Item(2);
                                    var cells = column.Cells;
                                    // Unlike the browse button, the cell is taken from the
                                    // selected row rather than from the attachment count.
                                    var cell = cells.Item(rowIndex);
                                    try
                                    {
                                        cell.Click(BoCellClickType.ct_Double);
                                    }
                                    finally
                                    {
                                        // Same release order as in the browse branch, innermost
                                        // wrapper first.
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            Form.Freeze(false);
                        }
                        break;

                    // Deletes the selected attachment line, but only if it lies within the
                    // document's lines and has a non-empty path.
                    case "DeleteBtn":
                        try
                        {
                            Form.Freeze(true);
                            schedule = (ISchedule)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.PMschedule);
                            (schedule as UIUDOBean).LoadFromForm(Form);
                            var rowIndex = MaintainableItemUITools.GetSelectedRow(Form, "CT_PFPMS11");
                            if (rowIndex != -1 &&
                               rowIndex - 1 < schedule.Attachments.Count)
                            {
                                schedule.Attachments.SetCurrentLine(rowIndex - 1);
                                if (!string.IsNullOrEmpty(schedule.Attachments.U_Path))
                                {
                                    // The line is removed from the document rather than from the
                                    // matrix. LoadToForm then writes the whole document back, so
                                    // the matrix shows only the remaining lines.
                                    schedule.Attachments.DelRowAtPos(rowIndex - 1);
                                    (schedule as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(Form);
                                }
                            }
                            // Runs whether or not a line was removed. A form in add mode stays in
                            // add mode, and any other mode is switched to update mode.
                            if (Form.Mode != BoFormMode.fm_ADD_MODE)
                                Form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        finally
                        {
                            Form.Freeze(false);
                        }
                        break;

                    // Presses on any other item are left for the platform to handle as usual.
                    default:
                        break;
                }
            }
            finally
            {
                // Runs after every press, matched or not, so the form wrapper taken at the start
                // is always released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }
    }
}
