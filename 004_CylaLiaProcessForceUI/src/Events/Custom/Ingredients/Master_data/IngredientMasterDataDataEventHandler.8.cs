/*
 * Handles data events for one SAP Business One form type, which HandleEvent picks out, by building
 * an ingredient master data object from the factory and copying form values into it. Before add,
 * update and delete events it validates that object, and on failure it shows a status bar error
 * and cancels the event with SetBubbleEvent(false). The update handlers share the tempForm and
 * tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. A "Load" user
 * data source is set to "0" before a load and to "4" after an update.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
	[EnableEvent("DORBEFEN_IgdMasterData")]
	internal partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
	{
		public IngredientMasterDataDataEventHandler()
		{
		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				// The object starts empty, LoadFromForm copies the current form values into it,
				// and LoadToFormBeforeAdd returning false rejects the add with the object's
				// ErrorDescription.
				IIngredientMasterData tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BO_IngredientMasterdata)) as IIngredientMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				// The finally block thaws the form on every path, including after a cancelled add.
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Unlike the other handlers, this one stores the form and object in fields rather than
			// locals, so OnFormDataUpdateAfter can reuse them.
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				tempForm.Freeze(true);
				tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BO_IngredientMasterdata)) as IIngredientMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				// On success the form is deliberately left frozen here; OnFormDataUpdateAfter
				// thaws it after writing the object back.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
					SetBubbleEvent(false);
					// With no finally block, each failure path must thaw the form itself.
					tempForm.Freeze(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Item throws when "Load" does not exist yet, so the catch creates it as a short
				// number of size 5 and then sets the value.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
			}
			catch
			{
				tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
				tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
			}
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				// The form is thawed in both branches, which ends the freeze begun in
				// OnFormDataUpdateBefore.
				tempForm.Freeze(false);
			}
			catch (Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				IIngredientMasterData tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BO_IngredientMasterdata)) as IIngredientMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				// CanDelete decides whether the record may be removed, and ErrorDescription
				// supplies the message shown when it may not.
				if (!tempUdo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				IIngredientMasterData tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BO_IngredientMasterdata)) as IIngredientMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				// Forms not in view mode are switched to OK mode, which marks the freshly loaded
				// data as unchanged; view mode is left as it is.
				if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
					tempForm.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from this form type are handled, matching the EnableEvent attribute.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
		}
		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The base handler runs first; "Load" is then reset to "0", and is created the same
			// way as in OnFormDataUpdateAfter if it is missing.
			base.OnFormDataLoadBefore(ref businessObjectInfo);
			try
			{
				businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
			}
			catch
			{
				businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
				businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
			}
		}
	}
}
