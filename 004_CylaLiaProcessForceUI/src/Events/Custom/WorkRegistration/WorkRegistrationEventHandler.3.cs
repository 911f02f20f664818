/*
 * Handles UI events for the work registration form. Most handlers build a fresh work registration
 * bean from the form's data sources, change or read one row of its manufacturing order or employee
 * lines, and write the bean back to the form. A choose-from-list pick on a manufacturing order row
 * stores that row in the static WorkRegistrationForm.MorRowNo and sets up the static
 * DataSelectorForm fields; OnDataSelectionAfter later reads that row, applies the chosen routing
 * operation and resets the row to -1. OnFormLoadAfter creates rectangleResizer before
 * OnFormResizeAfter uses it, and the isFormResizedForInitialization flag skips the first resize
 * after construction or load.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.ProcessForce.UI.Constants.Codes.WorkRegistration;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using DataSelectorForm = CylaLia.ProcessForce.UI.Forms.Custom.DataSelector.DataSelectorForm;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with the resize flag set so the first resize event is skipped. validatingControls
        /// holds the items whose edits trigger a form refresh in OnValidateAfter.
        /// </summary>
        public WorkRegistrationEventHandler()
        {
            isFormResizedForInitialization = true;
            validatingControls = new List<string>();
            validatingControls.Add("wgrRNoTbx");
            validatingControls.Add("wrgMOrMtx");
            validatingControls.Add("wrgEmpMtx");
        }

        /// <summary>
        /// The "Load" user data source acts as a countdown of matrix loads to cancel. A value of
        /// "2" cancels the next two loads and leaves "0". A missing or non-numeric value throws
        /// inside the inner try and is ignored, so the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    var count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (count > 0)
                    {
                        // Cancelling the bubble stops the default matrix load for this event only;
                        // the counter is then lowered by one.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Every item press goes to SwitchFolder, which only acts on the two tab items.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchFolder(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "wrgMOrMtx")
                {
                    try
                    {
                        // Columns outside the link list return before any bean is built, so their
                        // links keep their default behaviour.
                        if (!GetManufacturingOrderLinkButtonColumns().Contains(itemEvent.ColUID))
                            return;

                        Form form = itemEvent.CurrentForm;
                        // The bean is filled from the form's current data sources, so it sees
                        // unsaved edits on the form.
                        var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.workRegistration) as IWorkRegistration;
                        ((mor as UIUDOBean)).LoadFromForm(form);
                        var rowNo = itemEvent.Row - 1;
                        ((IUDOChildBean)mor.ManufacturingOrders).SetCurrentLine(rowNo);

                        switch (itemEvent.ColUID)
                        {
                            case "morADECol":
                            case "morDcECol":
                                // The manufacturing order form opens only for a DocEntry above
                                // zero. For a row with 0, the bubble is not cancelled and the
                                // default link handling runs.
                                if (mor.ManufacturingOrders.U_DocEntry > 0 && !string.IsNullOrEmpty(Convert.ToInt32(mor.ManufacturingOrders.U_DocEntry).ToString()))
                                {
                                    FormOpener.OpenDocumentForm("DORBEFEN_6",
                                                                Convert.ToInt32(mor.ManufacturingOrders.U_DocEntry).ToString(),
                                                                ObjectTypes.manufacturingOrder);
                                    SetBubbleEvent(false);
                                }
                                break;

                            case "morRCdCol":
                                // An empty routing code, or one the lookup does not resolve,
                                // leaves the default link handling in place.
                                var rtgCode = GetRoutingCode(mor.ManufacturingOrders.U_RtgCode);
                                if (string.IsNullOrEmpty(rtgCode))
                                    break;
                                FormOpener.OpenMasterDataForm("DORBEFEN_13", rtgCode, true);
                                SetBubbleEvent(false);
                                break;

                            case "morOCdCol":
                            case "morONmCol":
                                // Both the operation code and name columns resolve through the
                                // line's DS_OprCode value.
                                var opsCode = GetOperationCode(mor.ManufacturingOrders.DS_OprCode);
                                if (!string.IsNullOrEmpty(opsCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_14", opsCode, true);
                                    SetBubbleEvent(false);
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors appear on the status bar and are not rethrown, so the link event
                        // is not cancelled.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", ex.Message);
                    }
                }
                else if (itemEvent.ItemUID == "wrgEmpMtx")
                {
                    try
                    {
                        Form form = itemEvent.CurrentForm;
                        var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.workRegistration) as IWorkRegistration;
                        ((mor as UIUDOBean)).LoadFromForm(form);
                        var rowNo = itemEvent.Row - 1;
                        ((IUDOChildBean)mor.Employees).SetCurrentLine(rowNo);

                        switch (itemEvent.ColUID)
                        {
                            case "empFNmCol":
                            case "empSNmCol":
                            case "empLNmCol":
                                (form.Items.Item("wrgEmpMtx").Specific as Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
                                SetBubbleEvent(false);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the value actually changed and the item is one of the three
                // listed in the constructor.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.workRegistration) as IWorkRegistration;
                    try
                    {
                        // The form is frozen while it is read into the bean and rewritten from it,
                        // so only the final state is drawn. The finally block unfreezes it even if
                        // the round trip throws.
                        form.Freeze(true);
                        ((mor as UIUDOBean)).LoadFromForm(form);
                        ((mor as UIUDOBean)).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The default size is read from the form's XML definition, looked up relative
                    // to the current working directory.
                    var defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(
                        $"{Environment.CurrentDirectory}/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");
                    var defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(
                        $"{Environment.CurrentDirectory}/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");

                    // A zero height or width, or any failure while reading the XML, falls back to
                    // height 500 and width 700. This matches the argument order of the constructor
                    // call below.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new Helpers.RectangleResizer(500, 700);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(500, 700);
                }

                // Setting the flag again makes the resize that follows loading skip repositioning.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only an after-action resize with the flag cleared moves the two rectangles. The
                // flag is then cleared in every case, so exactly one resize is skipped per load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "wrgMOrRct", "wrgEmpRct");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    ChooseFromListEvent cflEvent = (ChooseFromListEvent)itemEvent;
                    var dataTable = cflEvent.SelectedObjects;

                    // Acts only when there is a selection and the list is one of the two handled
                    // here; other lists leave the form untouched.
                    if (dataTable != null && GetChooseFromListUniqueIds().Contains(cflEvent.ChooseFromListUID))
                    {
                        Form form = itemEvent.CurrentForm;
                        var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.workRegistration) as IWorkRegistration;
                        ((mor as UIUDOBean)).LoadFromForm(form);

                        switch (cflEvent.ChooseFromListUID)
                        {
                            case "CFL_MorDocEntry":
                                // Only the first selected row (index 0) is used.
                                int docEntry = dataTable.GetValue("DocEntry", 0);
                                string rtgCode = dataTable.GetValue("U_RtgCode", 0);
                                // Same 1-based to 0-based row conversion as in the link handler.
                                var rowNo = itemEvent.Row - 1;
                                ((IUDOChildBean)mor.ManufacturingOrders).SetCurrentLine(rowNo);
                                mor.ManufacturingOrders.DS_MorDocEntry = docEntry.ToString();
                                mor.ManufacturingOrders.U_RtgCode = rtgCode;

                                // The row and form UID are kept in static fields because the data
                                // selector reports its result later, through OnDataSelectionAfter.
                                WorkRegistrationForm.MorRowNo = itemEvent.Row;
                                DataSelectorForm.FormUid = FormUID;
                                DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorInfo");
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorTitle");
                                // Lists the routing operations of the picked manufacturing order
                                // for its routing code, along with each operation's code and name.
                                // MS SQL gets bracketed table names; other database types get
                                // double-quoted identifiers. Single quotes in the routing code are
                                // doubled so the value stays inside its string literal.
                                DataSelectorForm.DataTable = string.Format(
                                    ConnectionHolder.DbType == DatabaseType.MsSql
                                        ? "SELECT MorOpr.U_RtgOprCode, Opr.U_OprCode, Opr.U_OprName FROM [@DORBEFEN_MOR12] MorOpr INNER JOIN [@DORBEFEN_OOPR] Opr ON MorOpr.U_OprCode = Opr.U_OprCode WHERE MorOpr.DocEntry = {0} AND MorOpr.U_RtgCode = N'{1}'"
                                        : "SELECT MorOpr.\"U_RtgOprCode\", Opr.\"U_OprCode\", Opr.\"U_OprName\" FROM \"@DORBEFEN_MOR12\" MorOpr INNER JOIN \"@DORBEFEN_OOPR\" Opr ON MorOpr.\"U_OprCode\" = Opr.\"U_OprCode\" WHERE MorOpr.\"DocEntry\" = {0} AND MorOpr.\"U_RtgCode\" = n'{1}'"
                                        , docEntry, rtgCode?.Replace("'", "''"));
                                // The three captions and the three widths below follow the column
                                // order of the query.
                                DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_WorkReg_RtgOprCodeColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle") };
                                DataSelectorForm.GridWidths = new int[] { 100, 100, 150 };
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                                break;

                            case "CFL_EmployeeId":
                                var employeeNo = itemEvent.Row - 1;
                                ((IUDOChildBean)mor.Employees).SetCurrentLine(employeeNo);
                                // The employee id from the first selected row is stored on the
                                // chosen employee line as a string.
                                mor.Employees.DS_EmployeeId = Convert.ToString(dataTable.GetValue("empID", 0).ToString());
                                break;
                        }

                        (mor as UIUDOBean).LoadToForm(form);
                        // Writing the bean back changes the form's data. Outside add mode, the
                        // form is switched to update mode so the change counts as pending.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_CflError", ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles the data selector's result, but only while a selector form UID is held and the
        /// target form is a work registration form.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_WorkReg")
                {
                    try
                    {
                        // Needs at least one selected row with values, and a stored manufacturing
                        // order row. A MorRowNo of -1 means no pick from CFL_MorDocEntry is
                        // pending.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0 && WorkRegistrationForm.MorRowNo != -1)
                        {
                            var form = ConnectionHolder.Application.Forms.Item(FormUid);
                            var mor = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.workRegistration) as IWorkRegistration;
                            ((mor as UIUDOBean)).LoadFromForm(form);
                            var morRowNo = WorkRegistrationForm.MorRowNo;
                            ((IUDOChildBean)mor.ManufacturingOrders).SetCurrentLine(morRowNo - 1);
                            // Takes U_RtgOprCode from the entry with the lowest key in the sorted
                            // list and converts it to an integer. A non-numeric value throws and
                            // is reported below.
                            mor.ManufacturingOrders.U_RtgOprCode = Convert.ToInt32(data[data.Keys[0]]["U_RtgOprCode"]);
                            (mor as UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_DataSelectorError", ex);
                    }
                    finally
                    {
                        // The selector state and the stored row are cleared on every path, so a
                        // later selection cannot write to an old row.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        WorkRegistrationForm.MorRowNo = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Limits this handler to events raised by the work registration form type.
                return itemEvent.FormTypeEx == "DORBEFEN_WorkReg";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                // Each tab shows its pane (1 for manufacturing orders, 2 for employees) and points
                // the form's settings at the matrix on that pane. Freezing hides the intermediate
                // redraws.
                if (itemEvent.ItemUID == "wrgMOrTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "wrgMOrMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "wrgEmpTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "wrgEmpMtx";
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Errors while switching are shown on the status bar instead of being thrown to
                // the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_SwitchFolderError", ex.Message);
            }
        }

        private List<string> GetManufacturingOrderLinkButtonColumns()
        {
            // A new list is built on every call. These five columns are the ones
            // OnMatrixLinkPressedAfter handles in its switch.
            return new List<string>()
            {
                "morADECol", "morDcECol", "morRCdCol", "morOCdCol", "morONmCol"
            };
        }

        private string GetRoutingCode(string rtgCode)
        {
            // A null or empty code returns an empty string without calling the lookup, which makes
            // the link handler skip opening a form.
            if (string.IsNullOrEmpty(rtgCode))
                return string.Empty;

            return API.Tools.ItemUtils.Technology.GetRoutingCode(string.Empty, rtgCode);
        }

        private string GetOperationCode(string oprCode)
        {
            // Same empty guard as GetRoutingCode, here for operation codes.
            if (string.IsNullOrEmpty(oprCode))
                return string.Empty;

            return API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty, oprCode);
        }

        private List<string> GetChooseFromListUniqueIds()
        {
            // These two list UIDs match the cases handled in OnChooseFromListAfter.
            return new List<string>()
            {
                "CFL_MorDocEntry", "CFL_EmployeeId"
            };
        }
    }
}
