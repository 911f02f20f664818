/*
 * Initializes the reasons form, loaded from its XML under the PF Base licence for form type
 * DORBEFEN_OTRReason, and fills it for one line of a time recording. InitializeForm sets the
 * grid's U_ReasonType column to show descriptions. It binds user fields from table DORBEFEN_OTR3
 * using a new operation time recording document object, then updates the layout through the
 * resizer of the DORBEFEN_ReasTimeRec event. LoadData wraps the parent form, this form, the
 * document and a line number in a model. It stores the model on the form, loads it, and sets the
 * form mode from the parent's mode.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.ExecutionTime;
using RequiredLicence = CylaLia.ProcessForce.Application.RequiredLicence;
using RequiredLicenceType = CylaLia.Core.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    [LoadForm("UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml", new[] { "DORBEFEN_OTRReason" }, RequiredLicence.PF, RequiredLicenceType.Base)]
    class OperationTimeRecordingReasonsForm : AbstractFormInitializer
    {
        public OperationTimeRecordingReasonsForm(SAPbouiCOM.Application application) : base(application) { }

        [ExecutionTimeAspect]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                // An empty key gives a fresh document object; here it only supplies the user-field
                // definitions needed for binding.
                IOperationTimeRecording udo = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecording);
                // Maps the grid item "EmplTmeRec" to table DORBEFEN_OTR3 so its user fields are bound
                // from that table.
                var dictionary = new Dictionary<string, string>
                {
                    { "EmplTmeRec", "DORBEFEN_OTR3" }
                };
                // The as casts give null if EmplTmeRec is not a grid or the column is not a combo
                // box, and the following assignment then throws into the catch.
                var comboBoxColumn = (form.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).Columns.Item("U_ReasonType") as SAPbouiCOM.ComboBoxColumn;
                // Showing and expanding only descriptions lets users see reason names instead of
                // the stored codes.
                comboBoxColumn.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                comboBoxColumn.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                // UDF binding to matrix
                UDFInitializator.InitializeDataTableUserFields(udo, ref form, dictionary);
                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_ReasTimeRec") as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);


            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is made visible in finally, so it appears even if initialization
                // failed.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        [ExecutionTimeAspect]
        public static void LoadData(SAPbouiCOM.Form ParentForm, IOperationTimeRecording udo, SAPbouiCOM.Form CurrentForm, int LineNum)
        {
            // The model carries everything the form needs: the owning form, this form, the
            // document and the line whose reasons are shown.
            OperationTimeRecReasonModel reasonModel = new OperationTimeRecReasonModel();
            reasonModel.ParentForm = ParentForm;
            reasonModel.ReasonForm = CurrentForm;
            reasonModel.Udo = udo;
            reasonModel.LineNum = LineNum;

            // The model is stored under the form's UniqueID with key "Model" before loading, so
            // later handlers can fetch it, and it stays stored even if LoadToForm throws.
            FormDataHolder.SetResource(CurrentForm.UniqueID, "Model", reasonModel);
            try
            {
                reasonModel.ReasonForm.Freeze(true);
                reasonModel.LoadToForm();
                // Reasons can be edited only while the parent is adding a document; in any other
                // parent mode, such as OK or find, the form is view-only and Save is disabled.
                if (ParentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                else
                {
                    CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                    reasonModel.ReasonForm.Items.Item("btnSave").Enabled = false;
                }
            }
            finally
            {
                // There is no catch here, so an exception from LoadToForm reaches the caller after
                // the form is unfrozen.
                reasonModel.ReasonForm.Freeze(false);
            }
        }

        public class Controls
        {
            public Controls() { }

            public class EmployeesMatrix
            {
                public EmployeesMatrix() { }

            }
        }

        public class DataSources
        {
            public DataSources() { }

            public class DataTables
            {
                public DataTables() { }
            }
            public class DbDataSources
            {
                public DbDataSources() { }
            }
            public class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists() { }
        }

        public class ContextMenuItems
        {
            public ContextMenuItems() { }
        }
    }
}
