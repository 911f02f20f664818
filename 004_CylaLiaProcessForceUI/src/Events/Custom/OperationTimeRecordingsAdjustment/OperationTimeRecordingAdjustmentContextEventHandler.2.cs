/*
 * Handles menu clicks, after the click, on the operation time recording adjustment form. Menu 1282
 * loads the series combo and writes the default series and its number into the header row. The
 * target and base document menus open the linked document through FormOpener. The reasons and
 * employee time menus build a fresh adjustment document from the parent form and point it at the
 * row selected in the "lines" matrix. That row's data then goes into a child form, and parent and
 * child store each other's UniqueID so they can find each other later.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingAdjustmentContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing happens before the click; every menu is handled in OnMenuClickAfter.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                Form SrcForm = menuEvent.CurrentForm;

                (SrcForm.Items.Item("preSrsCbx").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_OperTRecAdj",
                    BoSeriesMode.sf_Add);
                // num is passed by ref, and its value after the call is written as DocNum next to
                // the returned series.
                var num = 0;
                var Series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_OperTRecAdj", ref num);

                // Row 0 of "@DORBEFEN_OATR" is the header record of the document on the form.
                DBDataSource DataSource = SrcForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR");

                DataSource.SetValue("Series", 0, Series.ToString());
                DataSource.SetValue("DocNum", 0, num.ToString());
            }

            if (menuEvent.MenuUID == "DORBEFEN_TargDocA")
            {
                var srcForm = menuEvent.CurrentForm;
                // Only row 0 of the lines data source is read, so the U_TargetEntry of the first
                // line is opened; values are trimmed before being used as a key.
                var targetEntry = srcForm.DataSources.DBDataSources.Item("@DORBEFEN_ATR1").GetValue("U_TargetEntry", 0)
                    .Trim();
                FormOpener.OpenDocumentForm("DORBEFEN_87", targetEntry, ObjectTypes.DORBEFEN_OATR);
            }

            if (menuEvent.MenuUID == "DORBEFEN_BaseDoc")
            {
                var srcForm = menuEvent.CurrentForm;
                // Type and entry both come from the header row; the type decides both the form and
                // the object type passed to FormOpener.
                var type = srcForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_BaseType", 0).Trim();
                var baseEntry = srcForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_BaseEntry", 0)
                    .Trim();
                // A base of type DORBEFEN_OperTRecAdj opens in the adjustment form "DORBEFEN_87"; any
                // other base type opens as an operation time recording in "DORBEFEN_86".
                FormOpener.OpenDocumentForm(type == "DORBEFEN_OperTRecAdj" ? "DORBEFEN_87" : "DORBEFEN_86",
                    baseEntry,
                    type == "DORBEFEN_OperTRecAdj" ? ObjectTypes.DORBEFEN_OATR : ObjectTypes.DORBEFEN_OTR);
            }

            // The plain menu opens the employee time child form in OK mode, while the "...OKMode"
            // menu opens it in view mode.
            if (menuEvent.MenuUID == "DORBEFEN_EmplTimeRecAdj")
            {
                LoadEmployeeTimeRecordingForm(menuEvent.CurrentForm,
                    BoFormMode.fm_OK_MODE);
            }

            if (menuEvent.MenuUID == "DORBEFEN_EmplTimeRecAdjOKMode")
            {
                LoadEmployeeTimeRecordingForm(menuEvent.CurrentForm,
                    BoFormMode.fm_VIEW_MODE);
            }

            if (menuEvent.MenuUID == "DORBEFEN_ORTReasonOKMode")
            {
                OpenReaonsForm(menuEvent.CurrentForm);
            }
        }

        /// <summary>
        /// Loads the parent form into a new adjustment document and moves it to the selected matrix
        /// row. LoadData then receives the parent, the document, the new reasons form and that
        /// line's U_LineNum.
        /// </summary>
        private static void OpenReaonsForm(Form ParentForm)
        {
            var document = (IOperationTimeRecordingAdjustment)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OATR);
            (document as UIUDOBean).LoadFromForm(ParentForm);
            int currentPosition = ((Matrix)ParentForm.Items.Item("lines").Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
            document.Lines.SetCurrentLine(currentPosition - 1);
            
            var ChildForm = FormDispatcher.Dispatch("DORBEFEN_OTRReasonAdj").LoadForm();
            OperationTimeRecordingAdjustmentReasonsForm.LoadData((Form)ParentForm, (IOperationTimeRecordingAdjustment)document,
                (Form)ChildForm, (int)document.Lines.U_LineNum);
        }
        private static void LoadEmployeeTimeRecordingForm(Form parentForm, BoFormMode childFormMode)
        {
            // The form loader needs its XML path set before LoadForm is called.
            var MR = new OperationTimeRecordingsAdjustmentEmployeeTimeForm(ConnectionHolder.Application);
            MR.SetPathToFormXML(
                "UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingsAdjustmentEmployeeTimeForm.xml");
            var childForm = MR.LoadForm();
                try
                {
                    // Freezing stops redraws while the child is filled; the finally block always
                    // unfreezes and shows the child, even if filling throws.
                    childForm.Freeze(true);

                    childForm.Mode = childFormMode;
                    // The parent keeps the child's UniqueID in "ChildFrmID" so it can find its
                    // open child.
                    parentForm.DataSources.UserDataSources.Item("ChildFrmID").ValueEx = childForm.UniqueID;
                    var document = (IOperationTimeRecordingAdjustment)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OATR);
                    (document as UIUDOBean).LoadFromForm(parentForm);
                    // The whole parent document is stored under the child's UniqueID as
                    // "ParentFormUdoKey" for the child to read later.
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(childForm.UniqueID, "ParentFormUdoKey",
                        document);
                    int currentPosition = ((Matrix)parentForm.Items.Item("lines").Specific).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder);
                    document.Lines.SetCurrentLine(currentPosition - 1);
                    
                    // A second, empty document gets only the employee time recordings of the
                    // selected line. Its date range is set to DateTime.MinValue before it is
                    // written to the child form.
                    var operDocument = (IOperationTimeRecordingAdjustment)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OATR);
                    OperationTimeRecordingAdjustmentHelper.CopyEmplyeeTimeRecording(document, operDocument, document.Lines.U_LineNum);
                    operDocument.EmployeeTimeRecords.U_DateFrom = System.DateTime.MinValue;
                    operDocument.EmployeeTimeRecords.U_DateTo = System.DateTime.MinValue;

                    (operDocument as UIUDOBean).LoadToForm(childForm);
    
                    // These three values link the child back to its parent form, base line and
                    // resource code.
                    childForm.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx = parentForm.UniqueID;
                    childForm.DataSources.UserDataSources.Item("BaseLine").ValueEx = document.Lines.U_LineNum.ToString();
                    childForm.DataSources.UserDataSources.Item("ResCode").ValueEx = document.Lines.U_RscCode;
                }
                finally
                {
                    childForm.Visible = true;
                    childForm.Freeze(false);
                }
        }
    }
}
