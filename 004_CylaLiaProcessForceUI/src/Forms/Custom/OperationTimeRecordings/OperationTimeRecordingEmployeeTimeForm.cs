/*
 * Prepares the employee time form when it loads: with drawing frozen, it looks up the item event
 * registered for this form's type and lets that event's form resizer lay out the form. Any failure
 * is shown on the status bar and registered with the exception handler, and the form is unfrozen
 * afterwards either way. The nested classes make up an item-controller region with no members.
 */
using System;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.General;
using CylaLia.ProcessForce.API.Preferences;
using CylaLia.ProcessForce.API.Constants;
using CylaLia.ProcessForce.API.UI.ChooseFromLists;
using CylaLia.Core;
using CylaLia.Core.ProcessForce.Preferences;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.Scheduling;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordings
{
    class OperationTimeRecordingEmployeeTimeForm : AbstractFormInitializer
    {
        public OperationTimeRecordingEmployeeTimeForm(Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while the layout changes; the finally
                // block undoes it even when initialization throws, so the form is never left
                // frozen.
                form.Freeze(true);

                {
                    // The cast assumes the event registered for FormTypeEx is an
                    // ApplicationItemEvent; if it is another type, the InvalidCastException falls
                    // to the catch below.
                    var v = (CylaLia.Core.UI.Events.ApplicationItemEvent)(UIInitializator.ItemEventRegister.GetProperEvent(FormTypeEx));
                    v.formresizer.UpdateFromOnLoad(form);
                }

            }
            catch (Exception ex)
            {

                // Errors are reported twice: to the user through the message key with the
                // exception text, and to the central handler with the full exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #region Item Controller

        public class Controls
        {
            public class EmployeesMatrix
            {

            }
        }

        public class DataSources
        {
            public class DataTables
            {

            }
            public class DbDataSources
            {

            }
            public class UserDataSources
            {

            }
        }

        public class ChooseFromLists
        {

        }

        public class ContextMenuItems
        {

        }

        #endregion

    }
}
