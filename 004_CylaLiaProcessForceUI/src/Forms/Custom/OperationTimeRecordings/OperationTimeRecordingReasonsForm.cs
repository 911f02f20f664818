/*
 * Sets up the operation time recording reasons form and fills it for one line of a parent
 * document. InitializeForm runs when the form loads. It shows reason types by description in the
 * EmplTmeRec grid, adds the user fields of table DORBEFEN_OTR3 to that grid using a new operation
 * time recording document, and applies the form resizer. LoadData is then called with the parent
 * form, its document and a line number. It wraps them in a model stored with the reasons form,
 * loads the model into the form and picks the form's mode from the parent's mode.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.Core.UI.Events;
using CylaLia.Core.ProcessForce.Utils;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.ExceptionForm;
using CylaLia.Core.ProcessForce.Preferences;
using CylaLia.ProcessForce.Scheduling;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    /// <summary>
    /// Registers this initializer for the "DORBEFEN_ReasTimeRec" form type. The form only opens under
    /// a ProcessForce or PlannerLite licence.
    /// </summary>
    [LoadForm("DORBEFEN_ReasTimeRec", @"UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml", new string[] { "DORBEFEN_OTRReason" },RequiredLicenceType.ProcessForce,RequiredLicenceType.PlannerLite)]
    internal class OperationTimeRecordingReasonsForm : AbstractFormInitializer
    {
        public OperationTimeRecordingReasonsForm(Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The document created here is only passed to the UDF initializer below, which
                // takes the user field definitions from it.
                IOperationTimeRecording udo = UdoFactoryClass.CreateDocument("", ObjectTypes.eOperationTimeRecording);

                var dataTablesDictionary = new Dictionary<string, string>();

                var cmbReasonType = ((Grid)form.Items.Item("EmplTmeRec").Specific).Columns.Item("U_ReasonType") as SAPbouiCOM.ComboBoxColumn;
                // Together these two settings make the U_ReasonType column show and drop down
                // descriptions rather than codes.
                cmbReasonType.DisplayType = BoComboDisplayType.cdt_Description;
                cmbReasonType.ExpandType = BoExpandType.et_DescriptionOnly;

                // This maps grid "EmplTmeRec" to table "DORBEFEN_OTR3", so the UDF initializer adds
                // that table's user fields to this grid.
                dataTablesDictionary.Add("EmplTmeRec", "DORBEFEN_OTR3");

                UDFInitializator.InitializeDataTableUserFields(udo, ref form, dataTablesDictionary);

                {
                    // The form type is written as a literal here; it must match the type in the
                    // LoadForm attribute, or the resizer for this form is not found.
                    var v = (CylaLia.Core.UI.Events.ApplicationItemEvent)(UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_ReasTimeRec"));
                    v.formresizer.UpdateFromOnLoad(form);
                }

            }
            catch (Exception ex)
            {

                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Because this sits in finally, the form is shown even if initialization failed
                // part way, after the error has been reported.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        public static void LoadData(Form ParentForm, IOperationTimeRecording udo, Form CurrentForm, int LineNum)
        {
            var model = new UI.Events.Custom.OperationTimeRecordings.OperationTimeRecReasonModel();
            model.ParentForm = ParentForm;
            model.ReasonForm = CurrentForm;
            model.Udo = udo;
            model.LineNum = LineNum;
            // The model is stored under the form's UniqueID with the key "Model" before loading,
            // so it stays stored even if LoadToForm throws. LoadData has no catch, so such an
            // exception reaches the caller once the form is unfrozen.
            FormDataHolder.SetResource(CurrentForm.UniqueID, "Model", model);

            try
            {
                model.ReasonForm.Freeze(true);
                model.LoadToForm();
                // Example: if the parent document is still in Add mode, the reasons stay editable
                // in OK mode. Any other parent mode, such as OK or Update on an existing document,
                // opens them in View mode with Save disabled.
                if (ParentForm.Mode == BoFormMode.fm_ADD_MODE)
                    CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                else
                {
                    CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                    model.ReasonForm.Items.Item("btnSave").Enabled = false;

                }
            }
            finally
            {
                model.ReasonForm.Freeze(false);

            }
        }


        #region Item Controller

        public class Controls
        {
            public class EmployeesMatrix
            {

            }
        }

        public class DataSources
        {
            public class DataTables
            {

            }
            public class DbDataSources
            {

            }
            public class UserDataSources
            {

            }
        }

        public class ChooseFromLists
        {

        }

        public class ContextMenuItems
        {

        }

        #endregion


    }
}
