/*
 * Handles SAP Business One events for forms of type "DORBEFEN_WorkReg": it refreshes the form
 * after edits, opens linked records from matrix link buttons, fills manufacturing order and
 * employee rows from choose-from-list picks, and rescales two rectangles when the form is resized.
 * Most handlers follow the same round trip: they create a work registration document from the
 * factory, load it from the form, move to the affected matrix line, change it, and load it back to
 * the form. Picking a manufacturing order opens a data selector of its routing operations. The
 * picked row is kept in WorkRegistrationForm.MorRowNo so that OnDataSelectionAfter can write the
 * chosen operation to the same row and then reset the row number to -1. The resize handler uses
 * the resizer that OnFormLoadAfter creates.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory.Common;
using CylaLia.ProcessForce.API.Documents.PlanningMaterials;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.CapacityCalendarControl.DataContext;
using CylaLia.ProcessForce.Gantt.Handlers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Resources;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.MultipleUoMMaterialSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration;
using CylaLia.Core.UI.Forms;
using System;
using System.Collections.Generic;
using API = CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    [EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with the resize flag set so that the first resize event is not acted on. The
        /// listed item UIDs are the only controls whose changes cause OnValidateAfter to refresh
        /// the form.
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
        /// The "Load" user data source holds a countdown. While it is positive, each matrix load is
        /// cancelled and the count drops by one. For example, "2" cancels the next two loads and
        /// lets the third through. A missing or non-numeric value throws inside the inner try and
        /// is ignored, so the load goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    int loadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCounter > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                    }
                }
                catch (Exception) { }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the two tab items do anything in SwitchFolder. Presses on any other item pass
        /// through it unchanged.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchFolder(itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

                // Link presses on the manufacturing order matrix open the order, routing or
                // operation record for the clicked row. Presses on the employee matrix go to the
                // ID column's link instead.
                if (itemEvent.ItemUID == "wrgMOrMtx")
                {
                    try
                    {
                        // Columns not in this list are left to the default link behaviour.
                        if (GetManufacturingOrderLinkButtonColumns().Contains(itemEvent.ColUID))
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            API.Documents.WorkRegistration.IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uWorkRegistration) as API.Documents.WorkRegistration.IWorkRegistration;
                            (document as UIUDOBean).LoadFromForm(form);
                            document.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);
                            switch (itemEvent.ColUID)
                            {
                                case "morADECol":
                                case "morDcECol":
                                    {
                                        // The order form opens only for a positive DocEntry.
                                        // Setting the bubble flag to false then stops the default
                                        // link action, so only one form opens.
                                        if (document.ManufacturingOrders.U_DocEntry > 0 && !string.IsNullOrEmpty(document.ManufacturingOrders.U_DocEntry.ToString()))
                                        {
                                            CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", document.ManufacturingOrders.U_DocEntry.ToString(), ObjectTypes.uManufacturingOrder);
                                            base.SetBubbleEvent(false);
                                        }

                                        break;
                                    }
                                case "morRCdCol":
                                    {
                                        // An empty U_RtgCode gives an empty code without a lookup,
                                        // and in that case no form is opened and the default
                                        // action is kept.
                                        var routingCode = GetRoutingCode(document.ManufacturingOrders.U_RtgCode);
                                        if (!string.IsNullOrEmpty(routingCode))
                                        {
                                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_13", routingCode, true);
                                            base.SetBubbleEvent(false);
                                        }
                                        break;
                                    }
                                case "morOCdCol":
                                case "morONmCol":
                                    {
                                        // The operation lookup uses DS_OprCode from the current
                                        // line, not the routing operation number.
                                        var operation = GetOperationCode(document.ManufacturingOrders.DS_OprCode);
                                        if (!string.IsNullOrEmpty(operation))
                                        {
                                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_14", operation, true);
                                            base.SetBubbleEvent(false);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are shown in the status bar and not rethrown, so event processing
                        // carries on.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", e.Message);
                    }
                }
                else if (itemEvent.ItemUID == "wrgEmpMtx")
                {
                    try
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.WorkRegistration.IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uWorkRegistration) as API.Documents.WorkRegistration.IWorkRegistration;
                        (document as UIUDOBean).LoadFromForm(form);
                        document.Employees.SetCurrentLine(itemEvent.Row - 1);
                        switch (itemEvent.ColUID)
                        {
                            // The three name columns act as the employee ID link by clicking the
                            // linked cell of empIdCol on the same row. The default action of the
                            // name column itself is then cancelled.
                            case "empFNmCol":
                            case "empSNmCol":
                            case "empLNmCol":
                                {
                                    (form.Items.Item("wrgEmpMtx").Specific as SAPbouiCOM.Matrix).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(SAPbouiCOM.BoCellClickType.ct_Linked, 0);
                                    base.SetBubbleEvent(false);
                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", e.Message);
                    }
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Refreshes only when the value really changed and the control is one of those
                // listed in the constructor.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    API.Documents.WorkRegistration.IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uWorkRegistration) as API.Documents.WorkRegistration.IWorkRegistration;
                    try
                    {
                        // Loading from and back to the form lets the form show whatever the
                        // document object makes of the entered values. The freeze stops redraws in
                        // between, and the finally block unfreezes the form even when loading
                        // fails.
                        form.Freeze(true);
                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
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
                    // Default dimensions are read from the form's XML definition under the current
                    // directory, using the item prefix "DORBEFEN_WorkReg_".
                    var height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory.ToString() + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");
                    var width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory.ToString() + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");
                    // A zero height or width, or any error while reading them, falls back to a
                    // height of 500 and a width of 700. The constructor takes height first, as in
                    // the branch below.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new Helpers.RectangleResizer(500, 700);
                    }
                    else
                    {
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                    }

                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(500, 700);
                }
                // Sets the flag again so that the resize which follows form load does not rescale
                // the rectangles.
                isFormResizedForInitialization = true;


            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Skips the one resize marked by the flag and then clears it. Every later
                // after-action resize rescales the order and employee rectangles with the resizer
                // built at form load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;

                    rectangleResizer.Resize(form, "wrgMOrRct", "wrgEmpRct");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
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
                    SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent as SAPbouiCOM.ChooseFromListEvent;
                    SAPbouiCOM.DataTable dataTable = chooseFromListEvent.SelectedObjects;
                    // Acts only when a selection table is present and the list is one of the two
                    // this handler knows. Any other choose-from-list is ignored.
                    if (dataTable != null && GetChooseFromListUniqueIds().Contains(chooseFromListEvent.ChooseFromListUID))
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        API.Documents.WorkRegistration.IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uWorkRegistration) as API.Documents.WorkRegistration.IWorkRegistration;
                        (document as UIUDOBean).LoadFromForm(form);
                        switch (chooseFromListEvent.ChooseFromListUID)
                        {

                            case "CFL_MorDocEntry":
                                {
                                    // Only the first selected row (index 0) is used, even if
                                    // several were picked.
                                    var docEntry = (int)dataTable.GetValue("DocEntry", 0);
                                    var rtgCode = (string)dataTable.GetValue("U_RtgCode", 0);
                                    document.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);
                                    document.ManufacturingOrders.DS_MorDocEntry = docEntry.ToString();
                                    document.ManufacturingOrders.U_RtgCode = rtgCode;
                                    // Remembers the matrix row so that the selection returned
                                    // later is written to the same manufacturing order line. The
                                    // static DataSelectorForm properties must be set before the
                                    // selector is loaded.
                                    WorkRegistrationForm.MorRowNo = itemEvent.Row;
                                    DataSelectorForm.FormUid = FormUID;
                                    DataSelectorForm.InfoMessage = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorInfo");
                                    DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorTitle");
                                    // The query text is chosen by database type: SQL Server uses
                                    // bracketed table names, and the other branch uses quoted
                                    // identifiers. docEntry is an integer. In the routing code,
                                    // single quotes are doubled so the literal stays closed; for
                                    // example O'X becomes O''X.
                                    DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == DatabaseType.MSSQL
                                        ? "SELECT MorOpr.U_RtgOprCode, Opr.U_OprCode, Opr.U_OprName FROM [@DORBEFEN_MOR12] MorOpr INNER JOIN [@DORBEFEN_OOPR] Opr ON MorOpr.U_OprCode = Opr.U_OprCode WHERE MorOpr.DocEntry = {0} AND MorOpr.U_RtgCode = N'{1}'"
                                        : "SELECT MorOpr.\"U_RtgOprCode\", Opr.\"U_OprCode\", Opr.\"U_OprName\" FROM \"@DORBEFEN_MOR12\" MorOpr INNER JOIN \"@DORBEFEN_OOPR\" Opr ON MorOpr.\"U_OprCode\" = Opr.\"U_OprCode\" WHERE MorOpr.\"DocEntry\" = {0} AND MorOpr.\"U_RtgCode\" = n'{1}'",
                                        docEntry, (rtgCode ?? string.Empty).Replace("'", "''"));
                                    // The captions follow the three selected columns in order:
                                    // routing operation code, operation code and operation name.
                                    // The widths below match them one to one.
                                    DataSelectorForm.GridCaptions = new string[] {
                                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_RtgOprCodeColumnTitle"),
                                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"),
                                        Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle")
                                    };
                                    DataSelectorForm.GridWidths = new int[] {
                                        100,
                                        100,
                                        150
                                    };
                                    // The user's pick comes back through OnDataSelectionAfter.
                                    // This handler itself only writes the order DocEntry and
                                    // routing code to the row.
                                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                                    break;
                                }
                            case "CFL_EmployeeId":
                                {
                                    // empID is converted to a string because the employee line
                                    // stores it as text.
                                    var empId = (string)dataTable.GetValue("empID", 0).ToString();
                                    document.Employees.SetCurrentLine(itemEvent.Row - 1);
                                    document.Employees.DS_EmployeeId = empId;
                                    break;
                                }
                        }
                        (document as UIUDOBean).LoadToForm(form);
                        // After the row is written back, a form that is not adding a new record is
                        // switched to update mode.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_CflError", e.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Runs only while a data selector is registered in DataSelectorHolder and the
                // target form is a work registration form.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_WorkReg")
                    {
                        try
                        {
                            // Needs at least one returned row with fields and a stored row number.
                            // The row used is the one with the lowest key in the sorted list.
                            if (data.Count > 0 && data[data.Keys[0]].Count > 0 && WorkRegistrationForm.MorRowNo != -1)
                            {
                                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                                API.Documents.WorkRegistration.IWorkRegistration document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.uWorkRegistration) as API.Documents.WorkRegistration.IWorkRegistration;
                                (document as UIUDOBean).LoadFromForm(form);
                                document.ManufacturingOrders.SetCurrentLine(WorkRegistrationForm.MorRowNo - 1);
                                // The routing operation code arrives as an object and is stored as
                                // an integer. A non-numeric value throws and is reported in the
                                // status bar.
                                document.ManufacturingOrders.U_RtgOprCode = Convert.ToInt32(data[data.Keys[0]]["U_RtgOprCode"]);
                                (document as UIUDOBean).LoadToForm(form);
                            }
                        }
                        catch (Exception e)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_DataSelectorError", e);
                        }
                        finally
                        {
                            // Whether or not the write succeeded, the selector state is disposed
                            // and the row number is reset to -1. A stale row is then never reused
                            // by a later selection.
                            DataSelectorForm.Dispose();
                            DataSelectorHolder.Dispose();
                            WorkRegistrationForm.MorRowNo = -1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Limits this handler to events raised by forms of type "DORBEFEN_WorkReg".
                return itemEvent.FormTypeEx == "DORBEFEN_WorkReg";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Each tab shows its pane (1 for manufacturing orders, 2 for employees) and points the
        /// form settings at that pane's matrix. The form is frozen during the switch to avoid
        /// redrawing it in between.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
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
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_SwitchFolderError", e.Message);
            }
        }

        /// <summary>
        /// Lists the manufacturing order columns treated as link buttons. The list is built anew on
        /// each call.
        /// </summary>
        private List<string> GetManufacturingOrderLinkButtonColumns()
        {
            return new List<string>{
                "morADECol",
                "morDcECol",
                "morRCdCol",
                "morOCdCol",
                "morONmCol"
            };
        }

        /// <summary>
        /// An empty code returns an empty string without a lookup. Otherwise the code is passed to
        /// Technology.GetRoutingCode with an empty first argument.
        /// </summary>
        private string GetRoutingCode(string rtgCode) {
            if (string.IsNullOrEmpty(rtgCode)) {
                return string.Empty;
            }
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetRoutingCode(string.Empty, rtgCode);
        }

        /// <summary>
        /// Same pattern as GetRoutingCode, applied to operation codes.
        /// </summary>
        private string GetOperationCode(string oprCode) {
            if (string.IsNullOrEmpty(oprCode)) {
                return string.Empty;
            }
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetOperationCode(string.Empty, oprCode);
        }

        /// <summary>
        /// Choose-from-list UIDs handled in OnChooseFromListAfter; each has its own case there.
        /// </summary>
        private List<string> GetChooseFromListUniqueIds()
        {
            return new List<string> {
                "CFL_MorDocEntry",
                "CFL_EmployeeId"
            };
        }
    }
}
