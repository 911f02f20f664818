/*
 * Sets up an already opened SAP Business One form for its form type. It freezes the form, finds
 * the item event registered for FormTypeEx and has that event's form resizer recompute the layout
 * from the loaded form. Any error is shown on the status bar and registered, and the form is
 * always unfrozen afterwards. The nested classes only have empty constructors.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.ExecutionTime;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    class OperationTimeRecordingEmployeeTimeForm : AbstractFormInitializer
    {
        public OperationTimeRecordingEmployeeTimeForm(SAPbouiCOM.Application application) : base(application) { }

        [ExecutionTimeAspect]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops redraw while the layout changes; the finally block unfreezes the
                // form even when the lookup or the resize throws.
                form.Freeze(true);

                (CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                // The exception message is passed as the single argument of the localized error
                // text, and the same exception is then registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public class Controls
        {
            public Controls() { }

            public class EmployeesMatrix
            {
                public EmployeesMatrix() { }

            }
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
