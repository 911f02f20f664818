/*
 * Validates and reloads one ingredient daily value master data record as it is added, updated,
 * deleted or loaded on a SAP Business One form, using a ProcessForce UDO document built from the
 * form's current contents. Each handler creates a fresh document through the UDO factory, fills it
 * with LoadFromForm, then either asks it to check the change or writes its data back with
 * LoadToForm. When a check fails or an exception occurs, the error is shown on the status bar and
 * SetBubbleEvent(false) cancels the pending database action. Updating is split across two calls:
 * the before-handler stores the form and document in the fields tempForm and tempUdo, and the
 * after-handler reuses them.
 */
using System;

using CylaLia.Core.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
	[EnableEvent("DORBEFEN_IdgDV")]
	internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
	{
		public IngredientDailyValueDataEvent()
		{
		}

		/// <summary>
		/// Runs before the add is saved, with the form frozen so the loading steps are not redrawn
		/// one by one.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form uiForm = businessObjectInfo.CurrentForm;
			try
			{
				uiForm.Freeze(true);
				var service =
					Factory.UdoFactoryClass.CreateDocument(string.Empty,
						ObjectTypes.fgt_IngredientDailyValueMasterData) as
						CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientDailyValueMasterData;
				((UIUDOBean)service).LoadFromForm(uiForm);
				// A false result from LoadToFormBeforeAdd means the document rejected the data,
				// and its ErrorDescription holds the reason.
				if (!((UIUDOBean)service).LoadToFormBeforeAdd(uiForm))
				{
					Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError",
						service.ErrorDescription);
					// Cancelling the bubble stops the add, so nothing is written to the database.
					this.SetBubbleEvent(false);
				}

				return;
			}
			catch (Exception e)
			{
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false);
				return;
			}
			finally
			{
				// The finally block unfreezes the form on every path, including both early
				// returns.
				uiForm.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			businessObjectInfo.CurrentForm.Freeze(false);
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Stored in fields rather than locals because OnFormDataUpdateAfter needs this
				// same form and document once the update completes.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo =
					Factory.UdoFactoryClass.CreateDocument(string.Empty,
						ObjectTypes.fgt_IngredientDailyValueMasterData) as
						API.Documents.Ingredients.IIngredientDailyValueMasterData;
				((UIUDOBean)tempUdo).LoadFromForm(tempForm);
				if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
				{
					Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
						tempUdo.ErrorDescription);
					this.SetBubbleEvent(false);
				}

				return;
			}
			catch (Exception e)
			{
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false);
				return;
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The empty catch lets execution continue when adding the "Load" data source
				// fails, for example when a previous update already added it.
				tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
			}
			catch (Exception)
			{
			}
			try
			{
				((UIUDOBean)tempUdo).LoadToForm(tempForm);
				// Both the normal path and the catch path unfreeze the form.
				tempForm.Freeze(false);
			}
			catch (Exception e)
			{
				tempForm.Freeze(false);
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
			}

			try
			{
				// Sets the "Load" flag to "1" once LoadToForm has run; a failure here is ignored.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
			}
			catch (Exception)
			{
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form uiForm = businessObjectInfo.CurrentForm;
			try
			{
				uiForm.Freeze(true);

				var service =
					Factory.UdoFactoryClass.CreateDocument(string.Empty,
						ObjectTypes.fgt_IngredientDailyValueMasterData) as
						CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientDailyValueMasterData;
				((UIUDOBean)service).LoadFromForm(uiForm);
				// Deletion is allowed only when the document's CanDelete check passes.
				if (!((IUDOBean)service).CanDelete())
				{
					Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
						service.ErrorDescription);
					this.SetBubbleEvent(false);
				}

				return;
			}
			catch (Exception e)
			{
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false);
				return;
			}
			finally
			{
				uiForm.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form uiForm = businessObjectInfo.CurrentForm;
			try
			{
				uiForm.Freeze(true);
				var service =
					Factory.UdoFactoryClass.CreateDocument(string.Empty,
						ObjectTypes.fgt_IngredientDailyValueMasterData) as
						CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientDailyValueMasterData;
				((UIUDOBean)service).LoadFromForm(uiForm);
				((UIUDOBean)service).LoadToForm(uiForm);
				// After a load the form is put in OK mode so it does not appear changed, unless it
				// is in view mode, which is left as is.
				if (uiForm.Mode != BoFormMode.fm_VIEW_MODE)
					uiForm.Mode = BoFormMode.fm_OK_MODE;
				return;
			}
			catch (Exception e)
			{
				Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
				return;
			}
			finally
			{
				uiForm.Freeze(false);
			}
		}

		/// <summary>
		/// Returns true only when FormTypeEx matches the same form type named in the EnableEvent
		/// attribute.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only forms whose FormTypeEx is "DORBEFEN_IdgDV" are handled.
			bool res =businessObjectInfo.FormTypeEx== "DORBEFEN_IdgDV";
			return res;
		}
	}
}
