/*
 * Handles data events for "DORBEFEN_EvalTemplate" forms. Before an add or update, it builds a new
 * template object from the factory, fills it from the form and cancels the event if the object's
 * before-add or before-update step fails. That object stays in the shared bomUDO field, so after a
 * successful update it writes back to the form. After a load, a separate local object reloads the
 * form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ExpiryDateEvalTemplate;
using NLog;
using SAPbobsCOM;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.ExpiryDateEvalTemplate {

	[EnableEvent("DORBEFEN_EvalTemplate")]
	internal partial class ExpiryDateEvalTemplateDataEventHandler : ApplicationDataEvent {

		public ExpiryDateEvalTemplateDataEventHandler() { }
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
			try {
				// Each before-event replaces bomUDO, so the after-update handler works with the
				// object from the latest before-update.
				bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ExpiryDateEvalutionTemplate) as IExpiryDateEvalTemplate;
				var frm = businessObjectInfo.CurrentForm;
				try {
					// Freezing stops redraws while fields are written; the finally block unfreezes
					// even on early return or exception.
					frm.Freeze(true);
					(bomUDO as UIUDOBean).LoadFromForm(frm,true);
					// A false result cancels the add through SetBubbleEvent, with the object's
					// ErrorDescription as the reason.
					if (!(bomUDO as UIUDOBean).LoadToFormBeforeAdd(frm)) {
						SetBubbleEvent(false, (bomUDO as IUDOBean).ErrorDescription);
						return;
					}
				}
				catch (System.Exception ex) {
					// Exceptions here cancel the event with their message instead of propagating.
					SetBubbleEvent(false, ex.Message);
					return;
				}
				finally {
					frm.Freeze(false);
				}
			}
			catch (System.Exception) {
				throw;
			}
		}
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
			try {
				bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ExpiryDateEvalutionTemplate) as IExpiryDateEvalTemplate;
				var frm = businessObjectInfo.CurrentForm;
				try {
					frm.Freeze(true);
					(bomUDO as UIUDOBean).LoadFromForm(frm,true);
					if (!(bomUDO as UIUDOBean).LoadToFormBeforeUpdate(frm)) {
						SetBubbleEvent(false, (bomUDO as IUDOBean).ErrorDescription);
						return;
					}
				}
				catch (System.Exception ex) {
					SetBubbleEvent(false, ex.Message);
					return;
				}
				finally {
					frm.Freeze(false);
				}
			}
			catch (System.Exception) {
				throw;
			}
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
			try {
				var frm = businessObjectInfo.CurrentForm;
				frm.Freeze(true);
				try {
					// Nothing is written back when the update failed.
					if (businessObjectInfo.ActionSuccess) {
						(bomUDO as UIUDOBean).LoadToForm(frm);
						frm.Mode = BoFormMode.fm_OK_MODE;
						try {
							// Item throws when "Load" does not yet exist on the form, so the catch
							// adds it and then sets the value.
							frm.DataSources.UserDataSources.Item("Load").Value = "5";
						} catch {
						frm.DataSources.UserDataSources.Add("Load",BoDataType.dt_SHORT_NUMBER,5);
						frm.DataSources.UserDataSources.Item("Load").Value = "5";
						}
					}
				}
				finally {
					frm.Freeze(false);
				}
			}
			catch (System.Exception) {
				throw;
			}
		}
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
			try {
				// This local variable shadows the field, so a load leaves the object used by
				// update-after untouched.
				IExpiryDateEvalTemplate bomUDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ExpiryDateEvalutionTemplate) as IExpiryDateEvalTemplate;
				var frm = businessObjectInfo.CurrentForm;
				try {
					frm.Freeze(true);
					(bomUDO as UIUDOBean).LoadFromForm(frm);
					(bomUDO as UIUDOBean).LoadToFormAfterLoad(frm);
				}
				catch {
					throw;
				}
				finally {
					// Writing values during load can leave the form in update mode, so it is reset
					// to OK mode.
					if(frm.Mode == BoFormMode.fm_UPDATE_MODE) {
						frm.Mode = BoFormMode.fm_OK_MODE;
					}
					frm.Freeze(false);
				}
			}
			catch (System.Exception) {
				throw;
			}
		}
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
			try {
				// Only events from forms of type "DORBEFEN_EvalTemplate" are handled here.
				return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_EvalTemplate");
			}
			catch (System.Exception) {
				throw;
			}
		}
	}
}
