/*
 * Runs the employee calendar form's data events by building an employee calendar document from the
 * form's fields and letting it check or rework the form before an add, update or delete. When a
 * check fails or throws, the error goes to the status bar and the event is cancelled with
 * SetBubbleEvent(false). An update spans two events that share state: the before handler stores
 * the form and document in tempForm and tempUdo, and the after handler reuses them, so
 * update-before must run first. A "Load" user data source is set to "0" before a load and "3"
 * after an update. After a load, the document refills the form and the form is put in OK mode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
    [EnableEvent("DORBEFEN_EmpCalendar")]
    internal partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen while the document reads and writes it. If LoadToFormBeforeAdd
        /// returns false, the add is cancelled and the document's ErrorDescription is shown. The
        /// finally block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                IEmployeeCalendar Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (Udo as UIUDOBean).LoadFromForm(Form);
                if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(Form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
                    Form.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Any exception is shown, logged through RegisterError and cancels the add, so a
                // half-built document never reaches the database.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        /// After a successful add, the three name fields are cleared. Any error here, such as a
        /// data source the form lacks, is ignored on purpose.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                Form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                Form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler has no finally. On success the form stays frozen and
        /// tempForm and tempUdo stay set, so OnFormDataUpdateAfter can write the document back and
        /// unfreeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // tempForm can still be null if the failure came before the first assignment, so
                // the unfreeze is guarded.
                if (tempForm != null)
                    tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Makes sure the "Load" source exists, with length 1. If adding it throws, for example
            // because it already exists, the error is ignored.
            try { tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1); } catch { };
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // This closes the freeze that OnFormDataUpdateBefore left open. The catch below
                // unfreezes too, so the form never stays frozen.
                tempForm.Freeze(false);
                
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Marks the form as reloaded after an update. The write is best-effort and any error
            // is ignored.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "3"; } catch { };
        }

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                IEmployeeCalendar Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (Udo as UIUDOBean).LoadFromForm(Form);
                // CanDelete decides whether the delete may go on. On refusal, the delete is
                // cancelled and the document's reason is shown. On approval, the name fields are
                // cleared before the record goes.
                if (!Udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        Form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        Form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        Form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch
                    {
                    }
                }
			}
			catch (System.Exception ex)
			{
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                Form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the "Load" flag to "0" before a record loads. Item throws when the source is
        /// missing, so the catch adds it with length 5 and then sets it.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                Form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                Form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
			try
            {
                // The document is filled from the loaded fields and then written back, so fields
                // it derives are refreshed. OK mode then keeps the form from showing pending
                // changes.
                Form.Freeze(true);
                IEmployeeCalendar Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar) as IEmployeeCalendar;
                (Udo as UIUDOBean).LoadFromForm(Form);
                (Udo as UIUDOBean).LoadToForm(Form);
                Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
				Form.Freeze(false);
			}
		}

        /// <summary>
        /// The == test is an exact, case-sensitive match on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_EmpCalendar are handled by this class.
            var HandleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
            return HandleEvent;
        }
    }
}
