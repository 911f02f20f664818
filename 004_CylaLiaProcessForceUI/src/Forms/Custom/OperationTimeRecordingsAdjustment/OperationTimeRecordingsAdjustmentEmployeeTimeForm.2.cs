/*
 * Sets up the employee time form. Initialization freezes the form and refreshes its layout through
 * the resizer of the item event handler registered for this form type. Any error is reported on
 * the status bar and to the exception handler. The form is then always made visible and unfrozen.
 * The nested classes contain only empty constructors.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Converters.ConvertEnums;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    class OperationTimeRecordingsAdjustmentEmployeeTimeForm : AbstractFormInitializer
    {
        public OperationTimeRecordingsAdjustmentEmployeeTimeForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // If the handler found for this form type is not an ApplicationItemEvent, the cast
                // below yields null. The resulting exception is handled by the catch block.
                form.Freeze(true);
                (UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception exc)
            {
                // Setup errors are reported here rather than thrown, so the form still opens.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The finally block ensures the form ends up shown and redrawn whether or not
                // setup failed.
                form.Visible = true;
                form.Freeze(false);
            }

        }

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
