/*
 * Checks and refreshes SAP Business One forms of type DORBEFEN_IdgCategory through an
 * ingredient-category document object when a record is added, updated, deleted or loaded. Each
 * handler gets a new document from UdoFactoryClass and fills it from the form with LoadFromForm.
 * The document then either accepts or rejects the action, or writes its values back to the form.
 * In a before-event, a rejection or an exception shows a status-bar error and cancels the action
 * with SetBubbleEvent(false). The update before-handler stores the form and document in tempForm
 * and tempUdo, and the update after-handler reuses them, so it depends on the before-handler
 * running first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
	[EnableEvent("DORBEFEN_IdgCategory")]
	partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
	{
		public IngredientCategoryDateEventHandler() : base() { }
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				// The form stays frozen while the document reads and rewrites it, and the finally
				// block unfreezes it on every path.
				tempForm.Freeze(true);
				var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
				(tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

				// A false result means the document rejected the add. Its ErrorDescription is
				// shown and the add is cancelled.
				if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
					this.SetBubbleEvent(false);
				}
			}
			catch (System.Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}


		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// These assignments go to tempForm and tempUdo, not to new locals, so
				// OnFormDataUpdateAfter can reload the form from this same document.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
				(tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

				// A false result cancels the update and shows the document's ErrorDescription.
				if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					this.SetBubbleEvent(false);
				}
			}
			catch (System.Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false);
			}

		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Any exception from adding the "Load" user data source is caught and ignored, so
				// the reload below still runs.
				tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
			}
			catch (System.Exception)
			{
			}

			// The form is unfrozen on both the success and failure paths of the reload.
			try
			{
				(tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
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
				// Sets "Load" to "1" after the reload, and a failure here is ignored.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
			}
			catch (System.Exception)
			{
			}

		}
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;
			API.Documents.Ingredients.IIngredientCategory tempUdo;
			try
			{
				tempForm.Freeze(true);
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
				(tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
				// CanDelete alone decides whether the delete may go ahead; false cancels it.
				if (!tempUdo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
					this.SetBubbleEvent(false);
				}
			}
			catch (System.Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
				this.SetBubbleEvent(false);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form tempForm = businessObjectInfo.CurrentForm;

			try
			{
				tempForm.Freeze(true);
				var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
				(tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
				(tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
				// After the reload the form is set to OK mode, which marks the record as
				// unchanged. A form in view mode keeps its mode.
				if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
					tempForm.Mode = BoFormMode.fm_OK_MODE;

			}
			catch (System.Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
				ExceptionHandler.RegisterError(e.Message, true, e);
			}
			finally
			{
				tempForm.Freeze(false);
			}
		}
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// This handler acts only on forms whose FormTypeEx matches the string exactly.
			return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory");
		}

	}
}
