/*
 * Handles the add, update, delete and load data events of the employee calendar form. Each handler
 * creates an IEmployeeCalendar document from the UDO factory and fills it from the form. The
 * before handlers validate it, show a status bar error and cancel the event with
 * SetBubbleEvent(false) when it fails. Update spans two calls: OnFormDataUpdateBefore keeps the
 * form and document in the shared fields tempForm and tempUdo, and OnFormDataUpdateAfter reads
 * them back, so it depends on the before handler having run. A "Load" user data source is reset to
 * "0" before each load and set to "3" after an update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DataBridges.Calendars.EmployeeCalendars;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using SAPbouiCOM;
using CylaLia.Core.UI;
using PFSAPUI = CylaLia.ProcessForce.UI; 

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// Registers the handler for the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        public EmployeeCalendarDataEventHandler()
            : base()
        { }
        #region Event Handler Definition
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is built for each event with an empty key, so no state carries
                // over between adds.
                IEmployeeCalendar doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Employee) as IEmployeeCalendar;

                (doc as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add, so the record is not saved and the error
                // description from the document is shown.
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", doc.ErrorDescription);
                    form.Freeze(false);
                    SetBubbleEvent(false);
                }
                
            }
            catch (System.Exception e)
            {
                // If either as-cast yields null, the following member call throws
                // NullReferenceException, which lands here and also cancels the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezes on every path, including after the explicit unfreeze in the validation
                // failure branch.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Clears the three employee name sources after a successful add. Any error, such
                // as a missing source, is swallowed by the empty catch.
                form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch { }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because OnFormDataUpdateAfter reuses this
                // exact form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Employee) as IEmployeeCalendar;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
                
            }
            catch (System.Exception e)
            {
                // There is no finally here, so the form is unfrozen only on error. On success it
                // stays frozen until OnFormDataUpdateAfter unfreezes it.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates "Load" with length 1 if it is missing. If it already exists, Add throws
                // and the empty catch ignores it, so the source exists either way for the write
                // below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Marks the post-update reload with "3", compared with the "0" set before each
                // load.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
                
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IEmployeeCalendar doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Employee) as IEmployeeCalendar;

                (doc as UIUDOBean).LoadFromForm(form);
                // When CanDelete is false the delete is cancelled. Otherwise the name sources are
                // cleared before the record goes away.
                if (!doc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", doc.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch { }
                }



            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // If "Load" does not exist yet, Item throws and the catch creates it with length 5
                // before setting the same value.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Fills the document from the form and then writes it straight back, so the form
                // shows the document's view of the loaded record.
                IEmployeeCalendar doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Employee) as IEmployeeCalendar;

                (doc as UIUDOBean).LoadFromForm(form);

                #region Load Action Procedure Operations

                    (doc as UIUDOBean).LoadToForm(form);
 
                #endregion
                // Reached only when the round trip succeeds. After an error, the form mode is left
                // as it was.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);                
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion

        /// <summary>
        /// Returns true only for the employee calendar form type, so other forms' data events are
        /// not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
    }
}
