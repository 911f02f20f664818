/*
 * Runs validation and form refresh around the add, update, delete and load data events of the
 * employee calendar form. Before add, update and delete, each handler gets a new employee calendar
 * document from the factory, fills it from the form and asks it to check the change. On failure it
 * shows a status-bar error and calls SetBubbleEvent(false) so the action does not go ahead. Update
 * before keeps the form and document in tempForm and tempUdo, and update after reuses them to
 * write the document back into the form, so the two must run as a pair. A "Load" user data source
 * is set to "0" before a load and to "3" after an update.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar {
	[EnableEvent("DORBEFEN_EmpCalendar")]
	partial class EmployeeCalendarDataEventHandler : ApplicationDataEvent {
		public EmployeeCalendarDataEventHandler() {
			
		}
		/// <summary>
		/// The form stays frozen while the document is built and checked, and the finally block
		/// unfreezes it whether validation passes, fails or throws.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
			Form form = businessObjectInfo.CurrentForm;
			try {

				form.Freeze(true);

				// A new document with an empty key is created on each call, so nothing carries
				// over between add events.
				IEmployeeCalendar tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEMPC) as IEmployeeCalendar;

				(tempUdo as UIUDOBean).LoadFromForm(form);
				// LoadToFormBeforeAdd returns false when the document rejects the add, and its
				// ErrorDescription then gives the message shown to the user.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form)) {
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
					form.Freeze(false);
					SetBubbleEvent(false);
				}
			} catch (Exception ex) {
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				// Any exception also cancels the add, after it has been shown and logged.
				SetBubbleEvent(false);
			} finally {
				form.Freeze(false);
			}
		}

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try {
                // After an add, the three employee name fields are emptied; any failure here is
                // ignored.
                form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx ="";
                form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
            } catch { }
        }

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
			try {
                // The form and document go into fields rather than locals so OnFormDataUpdateAfter
                // can reach them.
                tempForm = businessObjectInfo.CurrentForm;
                // This method has no finally block, so when validation passes the form stays
                // frozen until OnFormDataUpdateAfter unfreezes it.
                tempForm.Freeze(true);

				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEMPC) as IEmployeeCalendar;

				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
					SetBubbleEvent(false);
				}  
			} catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				// The null check covers an exception thrown before tempForm was ever set.
				if (tempForm != null) tempForm.Freeze(false);
				SetBubbleEvent(false);
			}
		}

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The empty catch lets the later steps run even if "Load" cannot be added, for
                // example when it already exists.
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }


            // Writes the document kept by OnFormDataUpdateBefore back into the form, and the form
            // is unfrozen whether this succeeds or fails.
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch(Exception ex)
            {
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Leaves "Load" at "3" when the update cycle ends, and OnFormDataLoadBefore sets
                // it back to "0".
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "3";
            }
            catch { }
        }

        
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
			Form form = businessObjectInfo.CurrentForm;

			try {

				form.Freeze(true);

				IEmployeeCalendar tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEMPC) as IEmployeeCalendar;
				(tempUdo as UIUDOBean).LoadFromForm(form);

				// CanDelete decides whether the record may be removed; when it refuses, its
				// ErrorDescription is shown and the delete is cancelled.
				if (!tempUdo.CanDelete()) {
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // The name fields are cleared only when the delete is allowed to go ahead.
                        form.DataSources.UserDataSources.Item("OECL_EmpFN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpSN").ValueEx = "";
                        form.DataSources.UserDataSources.Item("OECL_EmpLN").ValueEx = "";
                    }
                    catch { }
                }
			} catch (Exception ex) {
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			} finally {
				form.Freeze(false);
			}
		}

		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // When setting "Load" fails, the catch creates the source with size 5 and then
                // sets the same value.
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
                // The document is read from the loaded form and written straight back, so whatever
                // LoadToForm sets is applied to each loaded record.
                IEmployeeCalendar tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OEMPC) as IEmployeeCalendar;
                
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // OK mode marks the form as having no pending changes after LoadToForm has written
                // into it.
                form.Mode =BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are shown and logged, but the event is not cancelled because
                // SetBubbleEvent is not called here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Only the "DORBEFEN_EmpCalendar" form type is routed to this handler. Other forms that use
        /// the same object are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
			return businessObjectInfo.FormTypeEx == "DORBEFEN_EmpCalendar";
		}
	}
}
