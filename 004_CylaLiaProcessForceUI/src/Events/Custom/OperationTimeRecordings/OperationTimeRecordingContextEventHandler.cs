/*
 * Reacts to menu clicks on the operation time recording form after the platform has handled them,
 * rebuilding the form's document in memory and writing it back to apply each action. Most branches
 * follow the same pattern: create an empty operation time recording through the factory, fill it
 * from the form with LoadFromForm, change it, then push it back with LoadToForm while the form is
 * frozen. Row duplication works on every selected matrix row, while the reasons and employee-time
 * child forms use the first selected row. The employee-time child form is linked to its parent
 * both ways, through user data sources and a shared resource holder keyed by the child's unique
 * ID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Queries;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
    internal class OperationTimeRecordingContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Each MenuUID test is a separate if, so the context-menu add/delete check further down
        /// runs on every click, alongside whichever other branch matched.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                if (menuEvent.MenuUID == "1282")
                {
                    // Loads the series combo in add mode, then writes the default series and its
                    // document number into row 0 of the header data source.
                    var form = menuEvent.CurrentForm;
                    (form.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_OperTimeRec", SAPbouiCOM.BoSeriesMode.sf_Add);
                    int docNum = 0;
                    // docNum starts at 0 and is filled through the ref parameter; series is the
                    // method's return value.
                    int series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_OperTimeRec", ref docNum);
                    SAPbouiCOM.DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OOTR");
                    dbDataSource.SetValue("Series", 0,  series.ToString());
                    dbDataSource.SetValue("DocNum", 0, docNum.ToString());
                }
            }
            if (menuEvent.MenuUID == "DORBEFEN_TargDoc")
            {
                // Opens the production order whose entry is stored in U_TargetEntry of row 0 of
                // the lines data source, trimmed before it is used as the key.
                FormOpener.OpenDocumentForm("DORBEFEN_87", menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OTR1").GetValue("U_TargetEntry", 0).Trim(), API.Core.ObjectTypes.ProductionOrder);
            }
            if (menuEvent.MenuUID == "DORBEFEN_duplicateRows")
            {
                try
                {
                    // Two separate copies of the form's document are loaded: tempObject receives
                    // the duplicates and is written back, while sourceObject only supplies values,
                    // so adding lines to tempObject never shifts the lines being read.
                    menuEvent.CurrentForm.Freeze(true);
                    IOperationTimeRecording tempObject = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
                    tempObject.LoadFromForm(menuEvent.CurrentForm);
                    IOperationTimeRecording sourceObject = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
                    sourceObject.LoadFromForm(menuEvent.CurrentForm);
                    SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)menuEvent.CurrentForm.Items.Item("lines").Specific;
                    int currentRow = 0;
                    // Rows are visited in the order the user selected them, and the loop ends when
                    // GetNextSelectedRow returns a value not greater than zero.
                    currentRow = matrix.GetNextSelectedRow(currentRow, BoOrderType.ot_SelectionOrder);
                    bool firstLine = true;
                    while (currentRow > 0)
                    {
                        // Matrix rows are 1-based and the document's lines are 0-based, so row N
                        // maps to line N-1.
                        sourceObject.Lines.SetCurrentLine(currentRow - 1);
                        // tempLine is the line cursor of a second copy of the form's document, so
                        // it stays on the source row while tempObject's cursor moves to the target.
                        var tempLine = sourceObject.Lines;
                        // The first duplicate overwrites the document's last existing line instead
                        // of adding one, and each further row appends a new line. Example: with
                        // three lines and rows 1 and 3 selected, row 1 is written into line index
                        // 2 and row 3 into a new line index 3.
                        if (firstLine)
                        {
                            firstLine = false;
                            tempObject.Lines.SetCurrentLine(tempObject.Lines.Count - 1);
                        }
                        else
                        {
                            tempObject.Lines.Add();
                        }
                        // Fields are copied one by one, so any line field not listed here keeps
                        // whatever the target line already held.
                        tempObject.Lines.U_BaseDocNum = tempLine.U_BaseDocNum;
                        tempObject.Lines.U_BaseEntry = tempLine.U_BaseEntry;
                        tempObject.Lines.U_BaseLineNum = tempLine.U_BaseLineNum;
                        ((OperationTimeRecordingLines)tempObject.Lines).U_Effort = tempLine.U_Effort;
                        tempObject.Lines.U_NrOfResources = tempLine.U_NrOfResources;
                        tempObject.Lines.U_WorkingHours = tempLine.U_WorkingHours;
                        tempObject.Lines.U_EndDate = tempLine.U_EndDate;
                        tempObject.Lines.U_EndTime = tempLine.U_EndTime;
                        tempObject.Lines.U_OprCode = tempLine.U_OprCode;
                        tempObject.Lines.U_RscCode = tempLine.U_RscCode;
                        ((OperationTimeRecordingLines)tempObject.Lines)._operationstatus = tempLine.OperationStatus;
                        tempObject.Lines.U_StartDate = tempLine.U_StartDate;
                        tempObject.Lines.U_StartTime = tempLine.U_StartTime;
                        tempObject.Lines.U_TimeType = tempLine.U_TimeType;
                        tempObject.Lines.U_TimeType = tempLine.U_TimeType;
                        tempObject.Lines.U_RelatedType = tempLine.U_RelatedType;

                        currentRow = matrix.GetNextSelectedRow(currentRow, BoOrderType.ot_SelectionOrder);
                    }
                    // Writes the whole rebuilt document back, so the form shows the kept lines
                    // plus the copies.
                    tempObject.LoadToForm(menuEvent.CurrentForm);
                }
                finally
                {
                    // Unfreezing in finally keeps the form responsive even if loading or copying
                    // throws.
                    menuEvent.CurrentForm.Freeze(false);
                }
            }
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // MatrixContextMenuManager is given an empty document of this type to perform the
                // row add, and the context menu is disposed afterward; deletion below follows the
                // same steps.
                var tempObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;

                MatrixContextMenuManager.AddRow(menuEvent, tempObject);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var tempObject = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording) as IOperationTimeRecording;
                MatrixContextMenuManager.DeleteRow(menuEvent, tempObject);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // Duplication is handled only while the form is in OK mode.
            if (menuEvent.MenuUID == "_duplicate" && menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                try
                {
                    menuEvent.CurrentForm.Freeze(true);

                    IOperationTimeRecording tempObject = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
                    // The current document is captured first so its values survive the menu 1282
                    // activation below, and it is written back onto the form afterward.
                    tempObject.LoadFromForm(menuEvent.CurrentForm);
                    menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    ConnectionHolder.Application.Menus.Item("1282").Activate();
                    // The document date is cleared to DateTime.MinValue and the number is replaced
                    // by the next number of the copied series; when the query returns zero or
                    // less, the copied DocNum is kept.
                    tempObject.U_DocDate = DateTime.MinValue;
                    int nextNumber = Query.Queries.GetDefaultSeriesNextNumber("", tempObject.Series, "DORBEFEN_OperTimeRec");
                    if (nextNumber > 0)
                    {
                        (tempObject as OperationTimeRecording).DocNum = nextNumber;
                    }
                    tempObject.LoadToForm(menuEvent.CurrentForm);
                }
                finally
                {
                    menuEvent.CurrentForm.Freeze(false);
                }
            }
            else if (menuEvent.MenuUID == "DORBEFEN_EmplTimeRec")
            {
                // The plain menu opens the employee-time form in OK mode, while the OKMode menu
                // opens it in view mode.
                LoadEmployeeTimeREcordingForm(menuEvent.CurrentForm, SAPbouiCOM.BoFormMode.fm_OK_MODE);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_EmplTimeRecOKMode")
            {
                LoadEmployeeTimeREcordingForm(menuEvent.CurrentForm, SAPbouiCOM.BoFormMode.fm_VIEW_MODE);
            }
            else if (menuEvent.MenuUID == "DORBEFEN_ORTReasonOKMode")
            {
                OpenReaonsForm(menuEvent.CurrentForm);
            }
        }
        /// <summary>
        /// Opens the reasons form for the first selected matrix row, passing the parent form, its
        /// document as loaded from the form, the new form and that line's U_LineNum to
        /// OperationTimeRecordingReasonsForm.LoadData.
        /// </summary>
        private static void OpenReaonsForm(SAPbouiCOM.Form ParentForm)
        {
            IOperationTimeRecording obj = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
            obj.LoadFromForm(ParentForm);

            SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)ParentForm.Items.Item("lines").Specific;
            int currentRow = 0;
            currentRow = matrix.GetNextSelectedRow(currentRow, BoOrderType.ot_SelectionOrder);
            // Matrix row N maps to document line N-1, as in the duplication loop.
            obj.Lines.SetCurrentLine(currentRow - 1);

            SAPbouiCOM.Form form = FormDispatcher.Dispatch("DORBEFEN_OTRReason").LoadForm();

            OperationTimeRecordingReasonsForm.LoadData(ParentForm, obj, form, obj.Lines.U_LineNum);
        }
        /// <summary>
        /// Builds the employee-time child form from its XML definition, links it to the parent form
        /// and fills it with the employee time records of the first selected line, in the requested
        /// mode.
        /// </summary>
        private static void LoadEmployeeTimeREcordingForm(SAPbouiCOM.Form parentForm, SAPbouiCOM.BoFormMode childFormMode)
        {
            var employeeTimeForm = new OperationTimeRecordingEmployeeTimeForm(CylaLia.Core.Connection.ConnectionHolder.Application);
            employeeTimeForm.SetPathToFormXML("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingEmployeeTimeForm.xml");
            var childForm = employeeTimeForm.LoadForm();
            try
            {
                childForm.Freeze(true);
                childForm.Mode = childFormMode;
                // The parent records the child's ID here, and the child records the parent's ID
                // below, so each form can find the other.
                parentForm.DataSources.UserDataSources.Item("ChildFrmID").ValueEx = childForm.UniqueID;

                IOperationTimeRecording obj = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
                obj.LoadFromForm(parentForm);

                // The parent's full document is stored under the child's unique ID, so code
                // working on the child can reach it by that key.
                FormDataHolder.SetResource(childForm.UniqueID, "ParentFormUdoKey", obj);

                SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)parentForm.Items.Item("lines").Specific;
                int currentRow = 0;
                currentRow = matrix.GetNextSelectedRow(currentRow, BoOrderType.ot_SelectionOrder);
                obj.Lines.SetCurrentLine(currentRow - 1);

                // Only the employee time records that belong to the selected line's U_LineNum are
                // copied into a fresh document, and their date range is cleared before it is shown
                // on the child form.
                IOperationTimeRecording emptyOtr = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OperationTimeRecording);
                API.Documents.OperationTimeRecording.OperationTimeRecordingHelper.CopyEmplyeeTimeRecording(obj, emptyOtr, obj.Lines.U_LineNum);
                emptyOtr.EmployeeTimeRecords.U_DateFrom = DateTime.MinValue;
                emptyOtr.EmployeeTimeRecords.U_DateTo = DateTime.MinValue;
                emptyOtr.LoadToForm(childForm);
                childForm.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx = parentForm.UniqueID;
                // BaseLine and ResCode tell the child which parent line and resource its records
                // belong to.
                childForm.DataSources.UserDataSources.Item("BaseLine").ValueEx = (obj.Lines.U_LineNum).ToString();
                childForm.DataSources.UserDataSources.Item("ResCode").ValueEx = obj.Lines.U_RscCode;
            }
            finally
            {
                // The child is made visible and unfrozen in finally, so it is shown even when
                // filling it fails partway.
                childForm.Visible = true;
                childForm.Freeze(false);
            }
        }
    }
}
