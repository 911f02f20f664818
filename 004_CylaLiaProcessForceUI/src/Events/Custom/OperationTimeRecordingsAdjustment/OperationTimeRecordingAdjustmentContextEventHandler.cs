/*
 * Handles the menu clicks that follow a click on the operation time recording adjustment form,
 * which is the form type named in the EnableEvent attribute. For a matching menu, it either fills
 * in the document series, opens a linked base or target document, or opens one of two child forms
 * for the selected matrix line. Both child-form helpers read the adjustment from the parent form
 * into a new document object. They then take the current line from the matrix row that is
 * selected, and pass that line's number on.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using System;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_OperTRecAdj")]
    class OperationTimeRecordingAdjustmentContextEventHandler : ApplicationContextMenuEvent
    {
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        [PostSharp.Patterns.Diagnostics.Log]
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            int series;
            int seriesNumber;
            if (menuEvent.MenuUID == "1282")
            {
                var form = menuEvent.CurrentForm;

                var cbox = form.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox;
                // Fills the series combo with the series that are valid in add mode for this
                // object.
                cbox.ValidValues.LoadSeries("DORBEFEN_OperTRecAdj", SAPbouiCOM.BoSeriesMode.sf_Add);

                series = 0;
                // GetDefaultSeriesForDocument returns one value and fills `series` through ref.
                // The return value is written to Series and the ref output to DocNum, both in row
                // 0 of the header source.
                seriesNumber = Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_OperTRecAdj", ref series);

                var dbDataSourceHeader = form.DataSources.DBDataSources.Item("@DORBEFEN_OATR");
                dbDataSourceHeader.SetValue("Series", 0, seriesNumber.ToString());
                dbDataSourceHeader.SetValue("DocNum", 0, series.ToString());
            }
            if (menuEvent.MenuUID == "DORBEFEN_TargDocA")
            {
                // Opens the target adjustment in form DORBEFEN_87, using the trimmed U_TargetEntry
                // from the first row of the lines data source.
                ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_87", menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ATR1").GetValue("U_TargetEntry", 0).Trim(), ProcessForce.API.Core.ObjectTypes.OperTRecAdj);
            }
            if (menuEvent.MenuUID == "DORBEFEN_BaseDoc")
            {
                var sourceType = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_BaseType", 0).Trim();
                // Any base type other than an adjustment is treated as an operation time recording
                // and opened in form "DORBEFEN_86".
                var objType = (sourceType == "DORBEFEN_OperTRecAdj") ? ProcessForce.API.Core.ObjectTypes.OperTRecAdj : ProcessForce.API.Core.ObjectTypes.OperTRec;
                // Chooses the form from the same test as objType, so the form and the object type
                // always agree.
                ProcessForce.API.UI.FormOpener.OpenDocumentForm(
                     (sourceType == "DORBEFEN_OperTRecAdj") ? "DORBEFEN_87" : "DORBEFEN_86",
                    menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OATR").GetValue("U_BaseEntry", 0).Trim(),
                    objType);
            }
            //open employee time recording form
            if (menuEvent.MenuUID == "DORBEFEN_EmplTimeRecAdj")
            {
                // The plain menu opens the employee time child form in OK mode. The OKMode variant
                // opens it in view mode.
                LoadEmployeeTimeRecordingForm(menuEvent.CurrentForm, BoFormMode.fm_OK_MODE);
            }
            if (menuEvent.MenuUID == "DORBEFEN_EmplTimeRecAdjOKMode")
            {
                LoadEmployeeTimeRecordingForm(menuEvent.CurrentForm, BoFormMode.fm_VIEW_MODE);
            }
            //open OperationAdjustmentReasonsForm
            if (menuEvent.MenuUID == "DORBEFEN_ORTReasonOKMode")
            {
                OpenReaonsForm(menuEvent.CurrentForm);
            }
        }
        #region Helpers
        /// <summary>
        /// Builds the adjustment from the parent form and moves to the selected line. It then loads
        /// the reasons form and hands it the parent form, the document and that line's U_LineNum.
        /// </summary>
        private static void OpenReaonsForm(SAPbouiCOM.Form ParentForm)
        {
            IOperationTimeRecordingAdjustment parentUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperTRecAdj);
            parentUDO.LoadFromForm(ParentForm);
            SAPbouiCOM.Matrix oMatrix = ParentForm.Items.Item("lines").Specific;
            var line = oMatrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            // The selected matrix row is passed minus one, so the row position is shifted down by
            // one before it is used as the current line index.
            parentUDO.Lines.SetCurrentLine(line - 1);

            var childFrm = Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_OTRReasonAdj").LoadForm();
            OperationTimeRecordingAdjustmentReasonsForm.LoadData(ParentForm, parentUDO, childFrm, parentUDO.Lines.U_LineNum);
        }
        /// <summary>
        /// Creates the employee time form as a child of the adjustment form, in the given mode. It
        /// fills the child with a copy of the parent's data for the selected line and cross-links
        /// the two forms.
        /// </summary>
        private static void LoadEmployeeTimeRecordingForm(SAPbouiCOM.Form parentForm, BoFormMode childFormMode)
        {
            var childForm = new OperationTimeRecordingsAdjustmentEmployeeTimeForm(Core.Connection.ConnectionHolder.Application);
            childForm.SetPathToFormXML(@"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingsAdjustmentEmployeeTimeForm.xml");

            var ownerForm = childForm.LoadForm();

            try
            {
                // Freezes the form so it does not redraw while the mode and data sources are being
                // set.
                ownerForm.Freeze(true);

                ownerForm.Mode = childFormMode;

                // Stores the child's UniqueID on the parent. Together with udsOwnFrm on the child,
                // this lets each form find the other.
                parentForm.DataSources.UserDataSources.Item("ChildFrmID").ValueEx = ownerForm.UniqueID;

                IOperationTimeRecordingAdjustment parentUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperTRecAdj);
                parentUDO.LoadFromForm(parentForm);

                // Keeps the parent document under the child form's UniqueID, so later code for
                // that child can get it back.
                FormDataHolder.SetResource(ownerForm.UniqueID, "ParentFormUdoKey", parentUDO);

                SAPbouiCOM.Matrix oMatrix = parentForm.Items.Item("lines").Specific;
                var line = oMatrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
                parentUDO.Lines.SetCurrentLine(line - 1);

                IOperationTimeRecordingAdjustment targetUDO = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OperTRecAdj);

                //copy header,source and employeetimerecords info from parent to child
                OperationTimeRecordingAdjustmentHelper.CopyEmplyeeTimeRecording(parentUDO, targetUDO, parentUDO.Lines.U_LineNum);

                // Clears the date range that was copied from the parent, so the child form starts
                // with no dates set.
                targetUDO.EmployeeTimeRecords.U_DateFrom = DateTime.MinValue;
                targetUDO.EmployeeTimeRecords.U_DateTo = DateTime.MinValue;

                targetUDO.LoadToForm(ownerForm);
                ownerForm.DataSources.UserDataSources.Item("udsOwnFrm").ValueEx = parentForm.UniqueID;
                // Records the parent line number and resource code, so the child knows which line
                // it belongs to.
                ownerForm.DataSources.UserDataSources.Item("BaseLine").ValueEx = parentUDO.Lines.U_LineNum.ToString();
                ownerForm.DataSources.UserDataSources.Item("ResCode").ValueEx = parentUDO.Lines.U_RscCode;
            }
            finally
            {
                // Runs even if loading fails, so the form is always shown and unfrozen.
                ownerForm.Visible = true;
                ownerForm.Freeze(false);
            }
        }
        #endregion
    }
}
