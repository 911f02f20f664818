/*
 * Sets up the adjustment reasons form and fills it for one line of a time recording adjustment
 * document. InitializeForm runs with the form frozen. It sets the reason type grid column to show
 * descriptions and binds the EmplTmeRec grid to a SQL table using the user fields of a reasons
 * document object. LoadData wraps the parent form, this form, the document and a line number in a
 * model. It stores that model against this form's unique ID, loads it into the form and picks the
 * form mode from the parent's mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{   
        [LoadForm("DORBEFEN_ReasTimeRecAdj", "UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml",
            new string[] { "DORBEFEN_OTRReasonAdj" }, RequiredLicenceType.OperationTimeRecordingAdjustment, RequiredLicenceType.ProcessForce
        )]

     class OperationTimeRecordingAdjustmentReasonsForm : AbstractFormInitializer
    {
    

        public OperationTimeRecordingAdjustmentReasonsForm(SAPbouiCOM.Application application) : base(application)
        {
        }


        public override void InitializeForm(SAPbouiCOM.Form form)
        {
           
            try
            {
                form.Freeze(true);
                // This document object is used here only as the source of user-field definitions
                // passed to UDFInitializator below.
                IOperationTimeRecordingAdjustment udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.OperationTimeRecordingsAdjustmentReason);

                Dictionary<string, string> SqlTables = new Dictionary<string, string>();
                // The reason type combo shows only descriptions, both in the cell and in its
                // dropdown, so users never see the stored codes.
                var col = ((form.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).Columns.Item("U_ReasonType") as SAPbouiCOM.ComboBoxColumn);
                col.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                col.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // The key is the grid's item ID and the value is the table whose user fields are
                // added to that grid's data table.
                SqlTables.Add("EmplTmeRec", "DORBEFEN_ATR3");
                UDFInitializator.InitializeDataTableUserFields(udo, ref form, SqlTables);
                (UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception exc)
            {
                // Any failure during setup is shown on the status bar and also registered with the
                // exception handler, so the form still opens, possibly only partly set up.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Runs on both success and failure, so the form never stays hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }

        }

        public static void LoadData(SAPbouiCOM.Form ParentForm, IOperationTimeRecordingAdjustment udo, SAPbouiCOM.Form CurrentForm, int LineNum)
        {
            var model = new OperationTimeRecAdjustmentReasonModel();
            model.ParentForm = ParentForm;
            model.ReasonForm = CurrentForm;
            model.Udo = udo;
            model.LineNum = LineNum;
#pragma warning disable S4040 // Strings should be normalized to uppercase
            // The model is stored before loading starts, so it stays registered under this form's
            // ID even if LoadToForm throws. The exception is not caught here and reaches the
            // caller once the form is unfrozen.
            FormDataHolder.SetResource(CurrentForm.UniqueID, "Model", model);
#pragma warning restore S4040 // Strings should be normalized to uppercase
            try
            {
                model.ReasonForm.Freeze(true);
                model.LoadToForm();

                // Reasons stay editable only while the parent document is in add mode. In any
                // other parent mode the form is read-only and its save button is disabled.
                if (ParentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                else
                {
                    CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                    model.ReasonForm.Items.Item("btnSave").Enabled = false;
                }
            }
            finally
            {
                model.ReasonForm.Freeze(false);
            }
        }

        // These nested holder classes and the ones below contain only empty constructors.
        public class Controls
        {
            public Controls() { }
            public class EmployeesMatrix { public EmployeesMatrix() { } }
 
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
