/*
 * Sets up the form that lists reasons for an operation time recording and fills it for one line of
 * a parent document. InitializeForm configures the EmplTmeRec grid: its U_ReasonType combo column
 * shows descriptions, and user fields of DORBEFEN_OTR3 are added to the grid's data table, with a
 * fresh operation time recording UDO as the source of field definitions. LoadData takes the parent
 * form, its UDO and a line number and wraps them in an OperationTimeRecReasonModel. It stores that
 * model against the reason form's UniqueID under the key "Model", loads it into the form and sets
 * the form mode from the parent's mode.
 */
using System;
using System.Collections.Generic;


using CylaLia.Core.UI.Menu;
using CylaLia.DataAccess;


using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Exceptions;


using CylaLia.Core.DI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Controls;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording.Reasons;
using CylaLia.ProcessForce.DataAccess.OperationTimeRecordingReasons;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    [LoadForm(XmlFile: @"UI/Forms/Custom/OperationTimeRecordings/DORBEFEN_OperationTimeRecordingReasonsForm.xml", SQL: new string[] { "DORBEFEN_OTRReason" }, RequiredEnterpriseLicense: RequiredLicenceType.None, RequiredProcessForceLicense: RequiredLicenceType.MANOP)]
    class OperationTimeRecordingReasonsForm : AbstractFormInitializer
    {
        public OperationTimeRecordingReasonsForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The UDO is created with an empty first argument and is used here only as the
                // source of user-field definitions for UDFInitializator below.
                var mUDO = (IOperationTimeRecording)(UdoFactoryClass.CreateDocument("",ObjectTypes.DORBEFEN_OTR_UDO));

                Dictionary<string, string> additionalFields = new Dictionary<string, string>();
                Grid grid = ((Grid)form.Items.Item("EmplTmeRec").Specific);
                ComboBoxColumn column = (ComboBoxColumn)grid.Columns.Item("U_ReasonType");
                // With these two settings the reason type column shows the description of each
                // valid value rather than its code, both in the cells and in the dropdown.
                column.DisplayType = BoComboDisplayType.cdt_Description;
                column.ExpandType = BoExpandType.et_DescriptionOnly;
                // Links the grid's data table to the DORBEFEN_OTR3 table so its user fields are added
                // there.
                additionalFields.Add("EmplTmeRec", "DORBEFEN_OTR3");
                // The dictionary maps a grid item ID to a table name. The form is passed by ref,
                // so the initializer may replace the reference held in this method.
                UDFInitializator.InitializeDataTableUserFields(mUDO, ref form, additionalFields);

                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_ReasTimeRec")).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs even when initialization failed, so the form is always shown, possibly only
                // partly configured.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region Controls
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
        #endregion
        #region DataSources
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
        #endregion
        #region ChooseFromLists
        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
        #endregion
        #region ContextMenuItems
        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }
        #endregion

        public static  void LoadData(Form ParentForm, IOperationTimeRecording udo, Form CurrentForm, int LineNum)
        {
            OperationTimeRecReasonModel model = new OperationTimeRecReasonModel();
            model.ParentForm = ParentForm;
            model.ReasonForm = CurrentForm;
            model.Udo = udo;
            model.LineNum = LineNum;

            // Stored before loading, so other code can find the model by this form's UniqueID and
            // the key "Model" while the form is open.
            FormDataHolder.SetResource(CurrentForm.UniqueID, "Model", model);

            try
            {
                model.ReasonForm.Freeze(true);

                model.LoadToForm();

                // Reasons stay editable only while the parent document is in add mode, which puts
                // the reason form in OK mode. For any other parent mode the reason form switches
                // to view mode and btnSave is disabled.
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
                // There is no catch here: an exception from LoadToForm or the mode change reaches
                // the caller, but only after the form is unfrozen.
                model.ReasonForm.Freeze(false);
            }
        }
    }
}
