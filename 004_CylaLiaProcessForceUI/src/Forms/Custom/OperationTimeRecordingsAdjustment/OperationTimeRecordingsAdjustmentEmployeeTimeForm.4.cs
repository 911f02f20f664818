/*
 * Initializes the employee time form for operation time recording adjustments. It freezes the form
 * and passes it to the form resizer of the item event registered for this form type. It then shows
 * and unfreezes the form. Errors are shown on the status bar and registered, but not rethrown, and
 * the form becomes visible either way.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.UI.Defaults;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    class OperationTimeRecordingsAdjustmentEmployeeTimeForm : AbstractFormInitializer
    {
        #region XML Objects

        /// <summary>
        /// These nested classes have no members; they only group names under the XML Objects
        /// region.
        /// </summary>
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

        public OperationTimeRecordingsAdjustmentEmployeeTimeForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {

            try
            {
                // The form is frozen while the resizer adjusts it; the finally block always
                // unfreezes and shows it.
                form.Freeze(true);
                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                // The failure is reported and logged but swallowed, so the caller never sees an
                // initialization error.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
