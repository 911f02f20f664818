/*
 * Prepares the adjustment reasons screen and fills it for one document line. When the form loads,
 * InitializeForm sets the U_ReasonType column of grid EmplTmeRec to show descriptions only. It
 * also asks a freshly created adjustment document to add the user fields of table DORBEFEN_ATR3 as
 * columns of that grid's data table. LoadData is called separately, with the parent form, the
 * adjustment document, this form and a line number. It builds an
 * OperationTimeRecAdjustmentReasonModel and stores it under the form's UniqueID. It then loads the
 * model into the form and picks an editable or read-only mode from the parent form's mode.
 */
#region

using System;
using System.Collections.Generic;
using CylaLia.Core.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Events.ArgumentTypes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Udfs;
using CylaLia.ProcessForce.Defaults;
using CylaLia.ProcessForce.UI.Views;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment;
using IOperationTimeRecordingAdjustment = CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;

#endregion

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    /// <summary>
    /// Form initializer for the reasons screen, bound to form type DORBEFEN_OTRReasonAdj; line entries
    /// are opened through LoadData.
    /// </summary>
    [LoadForm("UI/Forms/Custom/OperationTimeRecordingsAdjustment/DORBEFEN_OperationTimeRecordingAdjustmentReasonsForm.xml", new[] { "DORBEFEN_OTRReasonAdj" }, (RequiredLicenceType)1024, (RequiredLicenceType)1)]
    class OperationTimeRecordingAdjustmentReasonsForm : AbstractFormInitializer
    {
        #region XML Objects

        // The nested classes here have no members; they only group names under the XML Objects
        // region.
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

        #endregion XML Objects

        public OperationTimeRecordingAdjustmentReasonsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {

            try
            {
                // Freezing stops redraws while items change; the finally block always unfreezes
                // and shows the form, even when a step throws.
                form.Freeze(true);

                // The document is created with an empty key and serves only as the source of user
                // field definitions for the grid.
                IOperationTimeRecordingAdjustment udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ATR);

                Dictionary<string, string> mappings = new Dictionary<string, string>();

                var reasonType = (form.Items.Item("EmplTmeRec").Specific as SAPbouiCOM.Grid).Columns.Item("U_ReasonType") as SAPbouiCOM.ComboBoxColumn;

                // Both the cell text and the dropdown list show the reason description instead of
                // its stored code.
                reasonType.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                reasonType.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                // Maps grid EmplTmeRec to table DORBEFEN_ATR3 so its user fields are added as data
                // table columns.
                mappings.Add("EmplTmeRec", "DORBEFEN_ATR3");

                // The dictionary maps the item UID EmplTmeRec to table DORBEFEN_ATR3, so only that
                // grid receives user field columns.
                CylaLia.ProcessForce.API.UI.Tools.UDFInitializator.InitializeDataTableUserFields(udo, ref form, mappings);

                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                // The error is shown on the status bar and registered, but not rethrown, so
                // initialization failures never reach the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Opens the reasons view for line LineNum of the given adjustment; the model carries both
        // forms and the document so later code can reach all of them.
        public static void LoadData(SAPbouiCOM.Form ParentForm, IOperationTimeRecordingAdjustment udo, SAPbouiCOM.Form CurrentForm, int LineNum)
        {
            var Model = new OperationTimeRecAdjustmentReasonModel();

            Model.ParentForm = ParentForm;
            Model.ReasonForm = CurrentForm;
            Model.Udo = udo;
            Model.LineNum = LineNum;

            // The model is stored under key "Model", keyed by the reason form's UniqueID, before
            // loading. It therefore stays registered even if LoadToForm throws.
            CylaLia.Core.UI.Tools.FormDataHolder.SetResource(CurrentForm.UniqueID, "Model", Model);

            // There is no catch here, so a failure in LoadToForm reaches the caller after the form
            // is unfrozen.
            try
            {
                Model.ReasonForm.Freeze(true);
                Model.LoadToForm();

                // Reasons stay editable only while the parent adjustment is in add mode; in every
                // other parent mode the form is view-only and btnSave is disabled.
                if (ParentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                else
                {
                    CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;

                    Model.ReasonForm.Items.Item("btnSave").Enabled = false;
                }
            }
            finally
            {
                Model.ReasonForm.Freeze(false);
            }
        }
    }
}
