/*
 * Prepares the employee time form when it loads. Under a frozen form, InitializeForm fetches the
 * item event registered for this form type and uses its resizer to size the form, then shows it.
 * Unlike the reasons form, it sets up no grid columns or user fields, and no load step follows.
 */
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.IO;
    using CylaLia.Core.UI.Tools;

    using CylaLia.ProcessForce.API.UI.Binders;

    using CylaLia.Core.Forms;

    using CylaLia.ProcessForce.Reports;
    using CylaLia.ProcessForce.API.UI.Tools;

    internal class OperationTimeRecordingsAdjustmentEmployeeTimeForm : AbstractFormInitializer
    {
        public OperationTimeRecordingsAdjustmentEmployeeTimeForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops redrawing until the finally block unfreezes the form.
                form.Freeze(true);

                // The event is cast to ApplicationItemEvent to reach its formresizer.
                var evt = UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx);
                var appEvent = evt as ApplicationItemEvent;
                appEvent.formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                // Errors go to the status bar and the exception handler, and are not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is shown and unfrozen whether or not resizing succeeded.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The nested classes hold no members yet.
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
    }
}
