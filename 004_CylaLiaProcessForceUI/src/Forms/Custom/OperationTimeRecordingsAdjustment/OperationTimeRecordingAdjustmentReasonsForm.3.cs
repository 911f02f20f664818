/*
 * Sets up the dialog for recording adjustment reasons and fills it from the parent document.
 * InitializeForm runs when the form loads: it configures the reason-type column of the EmplTmeRec
 * grid, lets the user-field initializer fill the grid's data table, and sizes the form through the
 * resizer registered for this form type. LoadData is called afterwards with the parent form, its
 * document and a line number. It keeps them in a model stored under the form's UniqueID, so later
 * handlers can get them back.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    using System;
    using System.Collections.Generic;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.IO;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;

    using CylaLia.ProcessForce.API.UI.Tools;

    using CylaLia.Core.Forms;

    using CylaLia.ProcessForce.Reports;
    using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment;

    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
    using CylaLia.Core.UI; 

    /// <summary>
    /// Licence flags allow every licence type in RequiredLicenceType.any except Temporary.
    /// </summary>
    [LoadForm("DORBEFEN_ReasTimeRecAdj", @"UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml",
         new string[] { "DORBEFEN_OTRReasonAdj" }, (RequiredLicenceType.any & ~RequiredLicenceType.Temporary), RequiredLicenceType.User)]
    internal class OperationTimeRecordingAdjustmentReasonsForm : AbstractFormInitializer
    {
        public OperationTimeRecordingAdjustmentReasonsForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The document serves here only as the source of user-field definitions passed to
                // InitializeDataTableUserFields.
                IOperationTimeRecordingAdjustment Udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTRTA);

                Dictionary<string, string> dict = new Dictionary<string, string>();
                // The key is the grid item ID whose data table gets user fields, and the value is
                // the name the initializer pairs with it.
                dict.Add("EmplTmeRec", "DORBEFEN_ATR3");
                var grid = form.Items.Item("EmplTmeRec").Specific as Grid;
                var col = grid.Columns.Item("U_ReasonType") as ComboBoxColumn;
                // Combo cells show only the description of the reason type, both in the cell and
                // in the open list.
                col.DisplayType = BoComboDisplayType.cdt_Description;
                col.ExpandType = BoExpandType.et_DescriptionOnly;
                UDFInitializator.InitializeDataTableUserFields(Udo, ref form, dict);
               
                // The resizer comes from the item event registered for this form's FormTypeEx, and
                // UpdateFromOnLoad sizes the form after the grid is set up.
                var evt = UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx);
             
                var appEvent = evt as ApplicationItemEvent;
                appEvent.formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                // A failure is shown in the status bar and logged, and is not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure, so the form never stays hidden or frozen after a
                // failed setup.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public static void LoadData(Form ParentForm, IOperationTimeRecordingAdjustment udo, Form CurrentForm, int LineNum)
        {
            OperationTimeRecAdjustmentReasonModel model = new OperationTimeRecAdjustmentReasonModel();
            model.ParentForm = ParentForm;
            model.ReasonForm = CurrentForm;
            model.Udo = udo;
            model.LineNum = LineNum;
            // The model is stored before loading starts, so it stays registered even if LoadToForm
            // throws.
            FormDataHolder.SetResource(CurrentForm.UniqueID, "Model", model);
            try
            {
                CurrentForm.Freeze(true);
                model.LoadToForm();
                // Reasons can be edited only while the parent is being added: OK mode keeps the
                // form editable. Any other parent mode makes the form read-only and disables
                // btnSave.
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
                CurrentForm.Freeze(false);
            }

        }

        // The nested classes hold no members yet.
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
