/*
 * Sets up and fills the adjustment-reasons form, which is tied to the DORBEFEN_OTRReasonAdj object
 * and requires two licence types. InitializeForm configures the EmplTmeRec grid's reason-type
 * combo column and binds the grid's user fields from a new adjustment document. LoadData is then
 * called with the parent form, the document and a line number. It stores a model under the form's
 * UniqueID in FormDataHolder, so handlers that look it up by that ID can reach the shared state,
 * and then lets the model fill the form. The nested Controls, DataSources, ChooseFromLists and
 * ContextMenuItems classes are empty.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IOperationTimeRecordingAdjustment = CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    [LoadForm("DORBEFEN_ReasTimeRecAdj", "UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml",
        new string[] { "DORBEFEN_OTRReasonAdj" }, RequiredLicenceType.OperationTimeRecording, RequiredLicenceType.ProcessForce)]
    class OperationTimeRecordingAdjustmentReasonsForm : AbstractFormInitializer
    {
        public OperationTimeRecordingAdjustmentReasonsForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redraw while items change; the finally block shows and
                // unfreezes the form even when setup throws, so a failure never leaves it hidden
                // and frozen.
                form.Freeze(true);

                // A new adjustment document, used in this method only as the source passed to
                // InitializeDataTableUserFields below.
                IOperationTimeRecordingAdjustment udo = UdoFactoryClass.CreateDocument("", ObjectTypes.OperationTimeRecordingAdjustment);

                var udfs = new System.Collections.Generic.Dictionary<string, string>();

                // Show and expand only descriptions in U_ReasonType, so users pick a reason by its
                // text rather than its stored value.
                ComboBoxColumn cc = (ComboBoxColumn)((Grid)(form.Items.Item("EmplTmeRec").Specific)).Columns.Item("U_ReasonType");
                cc.DisplayType = BoComboDisplayType.cdt_Description;
                cc.ExpandType = BoExpandType.et_DescriptionOnly;
                // Maps the grid item EmplTmeRec to DORBEFEN_ATR3 for the user-field
                // initialisation.
                udfs.Add("EmplTmeRec", "DORBEFEN_ATR3");

                UDFInitializator.InitializeDataTableUserFields(udo, ref form, udfs);
                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                // Errors are shown on the status bar and registered rather than rethrown, so the
                // form still opens.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public static void LoadData(Form ParentForm, IOperationTimeRecordingAdjustment udo, Form CurrentForm, int LineNum)
        {
            var model = new OperationTimeRecAdjustmentReasonModel();
            model.ParentForm = ParentForm;
            model.ReasonForm = CurrentForm;
            model.Udo = udo;
            model.LineNum = LineNum;
            // The model is registered before loading, so it stays stored under
            // CurrentForm.UniqueID even if LoadToForm throws; the finally block only unfreezes.
            FormDataHolder.SetResource(CurrentForm.UniqueID, "Model", model);
            try
            {
                model.ReasonForm.Freeze(true);

                model.LoadToForm();

                // Reasons are editable only while the parent is in add mode; a parent in OK or
                // find mode, for example, gives a view-mode form with btnSave disabled.
                if (ParentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                }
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

        public class Controls
        {
            public Controls()
            {
            }

            public class EmployeesMatrix
            {
                public EmployeesMatrix()
                {
                }
            }
        }

        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }
    }
}
