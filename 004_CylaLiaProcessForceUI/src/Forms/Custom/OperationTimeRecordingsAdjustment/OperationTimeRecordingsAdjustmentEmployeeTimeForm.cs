/*
 * Initializes the employee-time form for operation time recording adjustments. InitializeForm
 * freezes the form, passes it to the formresizer of the item-event handler registered for this
 * form type, and always shows and unfreezes it at the end. It binds no data, and its nested
 * Controls, DataSources, ChooseFromLists and ContextMenuItems classes are empty.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using IOperationTimeRecordingAdjustment = CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment.IOperationTimeRecordingAdjustment;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment
{
    class OperationTimeRecordingsAdjustmentEmployeeTimeForm : AbstractFormInitializer
    {
        public OperationTimeRecordingsAdjustmentEmployeeTimeForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing before the resizer touches items keeps the change from being redrawn
                // step by step; the finally block always unfreezes.
                form.Freeze(true);
                ((ApplicationItemEvent)UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx)).formresizer.UpdateFromOnLoad(form);
            }
            catch (Exception ex)
            {
                // Failures are reported on the status bar and registered rather than rethrown, so
                // initialisation never stops the form from opening.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility is set in finally so the form appears whether or not the resizer call
                // succeeded.
                form.Visible = true;
                form.Freeze(false);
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
