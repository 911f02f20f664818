/*
 * Prepares the employee time form after it loads. The form is frozen, and the form resizer held by
 * the item event registered for this form's FormTypeEx updates the layout from the loaded form.
 * The form is then unfrozen again. Any exception is shown on the status bar and registered with
 * the exception handler, not rethrown. The nested Controls, DataSources, ChooseFromLists and
 * ContextMenuItems classes hold only empty constructors.
 */
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Controls;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    class OperationTimeRecordingEmployeeTimeForm : AbstractFormInitializer
    {
        public OperationTimeRecordingEmployeeTimeForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redrawing while the layout changes. The matching Freeze(false)
                // sits in finally, so the form is unfrozen even when the resizer lookup or cast
                // throws.
                form.Freeze(true);


                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                // Registers the exception object along with its message, so the handler gets the
                // stack trace as well as the text shown above.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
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
    }
}
