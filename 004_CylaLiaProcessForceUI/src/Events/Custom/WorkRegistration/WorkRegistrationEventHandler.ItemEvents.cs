/*
 * Handles the SAP Business One UI events of the work registration form (type DORBEFEN_WorkReg) for
 * the partial WorkRegistrationEventHandler class. Most handlers follow one pattern: build an
 * IWorkRegistration through the UDO factory, load it from the form, change one line of its
 * manufacturing order or employee collection, then write it back with LoadToForm. Picking a
 * manufacturing order from a choose-from-list opens a data selector and stores the matrix row in
 * the static WorkRegistrationForm.MorRowNo. OnDataSelectionAfter later reads that row to write the
 * chosen routing operation, then resets it to -1. A flag shared by OnFormLoadAfter and
 * OnFormResizeAfter makes the first resize after loading skip matrix resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Screens;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Employee;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.WorkRegistration;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Windows.Forms.VisualStyles;
using ButtonColumn = SAPbouiCOM.ButtonColumn;
using Column = SAPbouiCOM.Column;
using Matrix = SAPbouiCOM.Matrix;
using Translation = CylaLia.Core.Translations.Translation;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    /// <summary>
    /// Work Registration Event Handler.
    /// </summary>
    [EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with the initialization flag set, so the first resize event the form raises does
        /// not resize the rectangles. It also lists the controls whose validation triggers a full
        /// reload in OnValidateAfter.
        /// </summary>
        public WorkRegistrationEventHandler()
        {
            this.isFormResizedForInitialization = true;

            this.validatingControls = new List<string>();
            this.validatingControls.Add("wgrRNoTbx");
            this.validatingControls.Add("wrgMOrMtx");
            this.validatingControls.Add("wrgEmpMtx");
        }

        /// <summary>
        /// This function decrements the field which determines, how many matrix loads are left.
        /// </summary>
        /// <param name="FormUID">Unique identification (Id) Number of form event occurred.</param>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form workRegForm = itemEvent.CurrentForm;

                try
                {
                    // The "Load" user data source holds a countdown of matrix loads to suppress.
                    // For example, "2" cancels this load and stores "1", and the next load cancels
                    // it and stores "0". At "0", loads run normally. If the value cannot be
                    // converted, the inner catch swallows the error and the event keeps bubbling.
                    int howManyMatrixLoadsAreLeft = Convert.ToInt32(workRegForm.DataSources.UserDataSources.Item("Load").Value);

                    if (howManyMatrixLoadsAreLeft > 0)
                    {
                        this.SetBubbleEvent(false);
                        workRegForm.DataSources.UserDataSources.Item("Load").Value = (howManyMatrixLoadsAreLeft - 1).ToString();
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

        /// <summary>
        /// This function switches the folder when a folder tab is pressed.
        /// </summary>
        /// <param name="FormUID">Unique identification (Id) Number of form event occurred.</param>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchFolder(itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function opens the linked forms when the link buttons in the matrix are pressed.
        /// </summary>
        /// <param name="FormUID">Unique identification (Id) Number of form event occurred.</param>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The manufacturing order and employee matrices are handled in separate try
                // blocks, so a failure in one only shows a status bar message and does not escape
                // the handler.
                if (itemEvent.ItemUID == "wrgMOrMtx")
                {
                    // Table manufacturing orders.
                    try
                    {
                        // Only columns in the link-column list are handled, and the document is
                        // not loaded for other columns. This list has to match the case labels in
                        // the switch below.
                        if (!this.GetManufacturingOrderLinkButtonColumns().Contains(itemEvent.ColUID))
                        {
                            return;
                        }

                        Form workRegForm = itemEvent.CurrentForm;
                        var workReg = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                        workReg.LoadFromForm(workRegForm);
                        // Matrix rows are 1-based and document lines are 0-based, so matrix row 3
                        // selects line index 2.
                        workReg.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);

                        switch (itemEvent.ColUID)
                        {
                            case "morADECol":
                            case "morDcECol":
                                {
                                    
                                    // An order with no document entry, 0 or negative, has nothing
                                    // to open, so the event keeps its default behaviour.
                                    if (workReg.ManufacturingOrders.U_DocEntry <= 0)
                                    {

                                        return;
                                    }

                                    if (String.IsNullOrEmpty(workReg.ManufacturingOrders.U_DocEntry.ToString()))
                                    {

                                        return;
                                    }

                                    FormOpener.OpenDocumentForm("DORBEFEN_6", workReg.ManufacturingOrders.U_DocEntry.ToString(), ObjectTypes.ManufacturingOrders);
                                    // Bubbling is cancelled only after the form has opened, so the
                                    // standard link action does not run as well.
                                    this.SetBubbleEvent(false);
                                }

                                break;

                            case "morRCdCol":
                                {
                                    // An empty routing code on the line returns an empty string
                                    // without a lookup, and the handler then returns without
                                    // opening anything.
                                    string routingCode = this.GetRoutingCode(workReg.ManufacturingOrders.U_RtgCode);

                                    if (string.IsNullOrEmpty(routingCode))
                                    {
                                        return;
                                    }

                                    FormOpener.OpenMasterDataForm("DORBEFEN_13", routingCode, true);
                                    this.SetBubbleEvent(false);
                                }

                                break;

                            case "morOCdCol":
                            case "morONmCol":
                                {
                                    // The operation is resolved from the line's DS_OprCode value.
                                    // When the lookup gives nothing, no form opens and the event
                                    // keeps bubbling.
                                    string correspondingOperationCode = this.GetOperationCode(workReg.ManufacturingOrders.DS_OprCode);

                                    if (!string.IsNullOrEmpty(correspondingOperationCode))
                                    {
                                        FormOpener.OpenMasterDataForm("DORBEFEN_14", correspondingOperationCode, true);
                                        this.SetBubbleEvent(false);
                                    }
                                }

                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", exc.Message);
                    }
                }

                if (itemEvent.ItemUID == "wrgEmpMtx")
                {
                    // Table employees.
                    try
                    {
                        Form workRegForm = itemEvent.CurrentForm;
                        var workReg = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                        workReg.LoadFromForm(workRegForm);
                        workReg.Employees.SetCurrentLine(itemEvent.Row - 1);

                        switch (itemEvent.ColUID)
                        {
                            // The three name columns have no link target of their own. A linked
                            // click is simulated on the employee id cell of the same row, which
                            // uses the 1-based matrix row directly, so the id column's link opens
                            // the employee.
                            case "empFNmCol":
                            case "empSNmCol":
                            case "empLNmCol":
                                {
                                    ((Matrix)workRegForm.Items.Item("wrgEmpMtx").Specific).Columns.Item("empIdCol").Cells.Item(itemEvent.Row).Click(BoCellClickType.ct_Linked);
                                    this.SetBubbleEvent(false);
                                }

                                break;
                        }
                    }
                    catch (Exception exc)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_LinkButtonError", exc.Message);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function refreshes the form when the value of a validated control is changed.
        /// </summary>
        /// <param name="FormUID">Unique identification (Id) Number of form event occurred.</param>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reloads only when the value actually changed and the control is one of the three
                // registered in the constructor. Other validations leave the form unchanged.
                if (itemEvent.ItemChanged && this.validatingControls.Contains(itemEvent.ItemUID))
                {
                    Form workRegForm = itemEvent.CurrentForm;
                    var workReg = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;

                    try
                    {
                        // Freezing prevents the form from repainting while the document is written
                        // back. The finally block always unfreezes, even when loading fails and
                        // only an error message is shown.
                        workRegForm.Freeze(true);
                        workReg.LoadFromForm(workRegForm, true);
                        workReg.LoadToForm(workRegForm);
                    }
                    catch (Exception exc)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    }
                    finally
                    {
                        workRegForm.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function prepares the resizing of the work registration form.
        /// </summary>
        /// <param name="FormUID">Unique identification (Id) Number of form event occurred.</param>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Height and width come from the form's XML definition under the current
                    // directory. If either one is 0, or reading throws, the resizer falls back to
                    // 500 by 700.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "/UI/Forms/Custom/WorkRegistration/DORBEFEN_WorkRegistrationForm.xml", "DORBEFEN_WorkReg_");

                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(500, 700);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(500, 700);
                }

                // Marks the next resize as part of initialization, so OnFormResizeAfter skips the
                // resize the form raises while it opens.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// On form resize, the employees and manufacturing order matrices will also be resized.
        /// </summary>
        /// <param name="FormUID">Unique identification (Id) Number of form event occurred.</param>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes the manufacturing order and employee rectangles only on after-action
                // events that are not the initialization resize.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form tempForm = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(tempForm, new[] { "wrgMOrRct", "wrgEmpRct" });
                }

                // Cleared on every call, so only the first resize after construction or load is
                // skipped.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function pick up data chosen by a choose from list.
        /// </summary>
        /// <param name="FormUID">Unique identification (Id) Number of form event occurred.</param>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // The item event is assigned to a ChooseFromListEvent variable to read the
                    // selected rows and the list id. Nothing happens when no rows were selected or
                    // the list is not one of the two handled here.
                    ChooseFromListEvent tempEvent = itemEvent;
                    DataTable tempDataTable = tempEvent.SelectedObjects;

                    if (tempDataTable != null && this.GetChooseFromListUniqueIds().Contains(tempEvent.ChooseFromListUID))
                    {
                        Form workRegForm = itemEvent.CurrentForm;
                        var workReg = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                        // The whole document is reloaded from the form, changed on one line and
                        // then written back after the switch, so all other lines keep their
                        // current form values.
                        workReg.LoadFromForm(workRegForm, true);

                        switch (tempEvent.ChooseFromListUID)
                        {
                            case "CFL_MorDocEntry":
                                {
                                    // Only the first selected row, index 0, is used, even if the
                                    // list returned several.
                                    int documentEntry = tempDataTable.GetValue("DocEntry", 0);
                                    string routingCode = tempDataTable.GetValue("U_RtgCode", 0);

                                    workReg.ManufacturingOrders.SetCurrentLine(itemEvent.Row - 1);
                                    workReg.ManufacturingOrders.DS_MorDocEntry = documentEntry.ToString();
                                    workReg.ManufacturingOrders.U_RtgCode = routingCode;

                                    // The matrix row is stored statically because the data
                                    // selector answers later in OnDataSelectionAfter, which reads
                                    // this row and then resets it to -1.
                                    WorkRegistrationForm.MorRowNo = itemEvent.Row;
                                    DataSelectorForm.FormUid = FormUID;
                                    DataSelectorForm.InfoMessage = Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorInfo");
                                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_WorkReg_DataSelectorTitle");
                                    // Lists the routing operations of the chosen order for its
                                    // routing code, joined to the operation master for code and
                                    // name. The MSSQL text uses bracketed names and an N prefix,
                                    // and the other text uses double-quoted names. Single quotes
                                    // in the routing code are doubled so the value stays inside
                                    // its quoted literal, and a null routing code becomes empty.
                                    DataSelectorForm.DataTable = string.Format(ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "SELECT MorOpr.U_RtgOprCode, Opr.U_OprCode, Opr.U_OprName FROM [@DORBEFEN_MOR12] MorOpr INNER JOIN [@DORBEFEN_OOPR] Opr ON MorOpr.U_OprCode = Opr.U_OprCode WHERE MorOpr.DocEntry = {0} AND MorOpr.U_RtgCode = N'{1}'" : "SELECT MorOpr.\"U_RtgOprCode\", Opr.\"U_OprCode\", Opr.\"U_OprName\" FROM \"@DORBEFEN_MOR12\" MorOpr INNER JOIN \"@DORBEFEN_OOPR\" Opr ON MorOpr.\"U_OprCode\" = Opr.\"U_OprCode\" WHERE MorOpr.\"DocEntry\" = {0} AND MorOpr.\"U_RtgCode\" = n'{1}'", documentEntry, (routingCode ?? string.Empty).Replace("'", "''"));					
                                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_WorkReg_RtgOprCodeColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprCodeColumnTitle"), Translation.GetTranslatedMessage("DORBEFEN_WorkReg_OprNameColumnTitle") };
									// Each width applies to the caption at the same position:
									// routing operation code, operation code and operation name.
									DataSelectorForm.GridWidths = new int[] { 100, 100, 150 };                                    
                                    // Opens the selector only after all its static settings are
                                    // filled in, since the form is built from them.
                                    FormDispatcher.Dispatch("DataSelector").LoadForm();
                                }

                                break;

                            case "CFL_EmployeeId":
                                {
                                    workReg.Employees.SetCurrentLine(itemEvent.Row - 1);
                                    // Only the employee id is written to the line. Names shown in
                                    // the other employee columns come from whatever LoadToForm
                                    // fills in.
                                    workReg.Employees.DS_EmployeeId = tempDataTable.GetValue("empID", 0).ToString();
                                }

                                break;
                        }

                        workReg.LoadToForm(workRegForm);

                        // Changing a line of an existing document moves the form to update mode so
                        // the change can be saved. A document being added stays in add mode.
                        if (workRegForm.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            workRegForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_CflError", exc.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This function pick up the data selected in the data selector after it is closed.
        /// </summary>
        /// <param name="FormUid">Unique Id of work registration form.</param>
        /// <param name="data">Data chosen in data selector.</param>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            try
            {
                // Works only when a data selector is registered and the answering form has the
                // work registration type.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_WorkReg")
                {
                    try
                    {
                        // Uses the entry with the lowest key in the sorted result, and only if it
                        // holds at least one value. An empty selection writes nothing, but the
                        // cleanup in finally still runs.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            // A MorRowNo of -1 means no manufacturing order row is waiting for an
                            // operation, so the selection is ignored.
                            if (WorkRegistrationForm.MorRowNo != -1)
                            {
                                Form workRegForm = ConnectionHolder.Application.Forms.Item(FormUid);
                                var workReg = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.WorkRegistration) as IWorkRegistration;
                                workReg.LoadFromForm(workRegForm, true);
                                // MorRowNo is the 1-based matrix row saved by
                                // OnChooseFromListAfter, so row 4 selects line index 3.
                                workReg.ManufacturingOrders.SetCurrentLine(WorkRegistrationForm.MorRowNo - 1);
                                // The routing operation code is converted to an integer before it
                                // is stored. A value that cannot be converted shows the data
                                // selector error message and leaves the form unchanged.
                                workReg.ManufacturingOrders.U_RtgOprCode = Convert.ToInt32(data[data.Keys[0]]["U_RtgOprCode"]);
                                workReg.LoadToForm(workRegForm);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_WorkReg_DataSelectorError", exc);
                    }
                    finally
                    {
                        // Cleanup always runs, so the selector state and the pending row do not
                        // carry over into the next selection, even after an error.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                        WorkRegistrationForm.MorRowNo = -1;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This method handles SAP events.
        /// </summary>
        /// <param name="itemEvent">Information about event occurred.</param>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for forms of type DORBEFEN_WorkReg, and false for every other
                // form type.
                return itemEvent.FormTypeEx == "DORBEFEN_WorkReg";
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Helpers

        /// <summary>
        /// Shows the tab pane matching the pressed folder: the manufacturing order tab gives pane 1
        /// and the employee tab gives pane 2. It also points the form settings at the matrix on
        /// that pane. Other items are ignored, and errors go to the status bar instead of being
        /// rethrown.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form workRegForm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "wrgMOrTab")
                {
                    workRegForm.Freeze(true);
                    // Form settings are enabled and bound to the visible tab's matrix, so the
                    // settings apply to the matrix the user is looking at.
                    workRegForm.Settings.Enabled = true;
                    workRegForm.Settings.MatrixUID = "wrgMOrMtx";
                    workRegForm.PaneLevel = 1;
                    workRegForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "wrgEmpTab")
                {
                    workRegForm.Freeze(true);
                    workRegForm.Settings.Enabled = true;
                    workRegForm.Settings.MatrixUID = "wrgEmpMtx";
                    workRegForm.PaneLevel = 2;
                    workRegForm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_SwitchFolderError", exc.Message);
            }
        }

        /// <summary>
        /// Builds a new list on every call. These are the manufacturing order columns that
        /// OnMatrixLinkPressedAfter handles; any other column returns early.
        /// </summary>
        private List<string> GetManufacturingOrderLinkButtonColumns()
        {
            return new List<string>
            {
                "morADECol",
                "morDcECol",
                "morRCdCol",
                "morOCdCol",
                "morONmCol"
            };
        }

        /// <summary>
        /// Returns an empty string for a null or empty code without calling the lookup. Otherwise
        /// it passes the code to the technology lookup with an empty first argument.
        /// </summary>
        private string GetRoutingCode(string rtgCode)
        {
            if (string.IsNullOrEmpty(rtgCode))
            {
                return string.Empty;
            }

            return ItemUtils.Technology.GetRoutingCode(string.Empty, rtgCode);
        }

        /// <summary>
        /// Same pattern as GetRoutingCode: an empty input short-circuits to an empty string, and
        /// anything else goes to the operation code lookup.
        /// </summary>
        private string GetOperationCode(string oprCode)
        {
            if (string.IsNullOrEmpty(oprCode))
            {
                return string.Empty;
            }

            return ItemUtils.Technology.GetOperationCode(string.Empty, oprCode);
        }

        /// <summary>
        /// These are the only choose-from-list ids OnChooseFromListAfter reacts to. A new id must
        /// be added here and given a case in that method's switch.
        /// </summary>
        private List<string> GetChooseFromListUniqueIds()
        {
            return new List<string> { "CFL_MorDocEntry", "CFL_EmployeeId" };
        }

        #endregion
    }
}
