/*
 * Handles SAP Business One data events for the ingredient master data form. Each handler turns the
 * form's current contents into an IIngredientMasterData document by creating one from the factory
 * and calling LoadFromForm, then validates it or writes it back to the form. A failed check shows
 * a status-bar error and calls SetBubbleEvent(false) to cancel the action. Update is split across
 * two calls: the Before handler keeps the form and document in shared fields and leaves the form
 * frozen on success, and the After handler reuses them, so it relies on Before having run first.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Custom.Base;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
	/// <summary>
	/// EventHandler for IngredientMasterData
	/// Handles basic events as Add, Update, Delete
	/// </summary>
	[EnableEvent("DORBEFEN_IgdMasterData")]
	internal partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
	{
		/// <summary>
		/// EventHandler for pressing "Add" button on form
		/// </summary>
		/// <param name="businessObjectInfo"> Business Object</param>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The form is read before the try so that the finally block can unfreeze it even if
			// creating or filling the document throws.
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				// The document starts out blank and is filled from the form fields.
				// LoadToFormBeforeAdd then decides whether the add may go ahead.
				IIngredientMasterData udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
				(udo as UIUDOBean).LoadFromForm(form);
				if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
					// Cancels the add; the message shown comes from the document's
					// ErrorDescription.
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				// Unexpected errors are shown, registered and also cancel the add, so the record
				// is not saved after an exception.
				Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		/// <summary>
		/// EventHandler for pressing "Add" button on form
		/// </summary>
		/// <param name="businessObjectInfo">Business Object</param>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			
		}

		

		/// <summary>
		/// EventHandler for pressing "Update" button on form
		/// </summary>
		/// <param name="businessObjectInfo"> Business Object</param>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Kept in fields rather than locals because OnFormDataUpdateAfter works on this
				// same form and document.
				tempForm = businessObjectInfo.CurrentForm;
				tempForm.Freeze(true);
				tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
					// There is no finally here: the form is unfrozen only on failure. On success
					// it stays frozen until OnFormDataUpdateAfter calls Freeze(false).
					tempForm.Freeze(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
				tempForm.Freeze(false);
			}
		}

		/// <summary>
		/// EventHandler for pressing "Update" button on form
		/// </summary>
		/// <param name="businessObjectInfo">Business Object</param>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Item throws when the form has no "Load" data source. The catch then adds it as a
				// short number of size 5 before setting it.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
			}
			catch
			{
				tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
				tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
			}
			// Writes the document built in OnFormDataUpdateBefore back into the form. On error the
			// form is unfrozen first so it is not left frozen.
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}

		

		/// <summary>
		/// EventHandler for pressing "Remove" button on form
		/// </summary>
		/// <param name="businessObjectInfo">Business Object</param>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IIngredientMasterData udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
				(udo as UIUDOBean).LoadFromForm(form);
				// The delete goes ahead only when CanDelete on the document filled from the form
				// returns true.
				if (!(udo.CanDelete()))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
				Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}
		

		/// <summary>
		/// EventHandler for form load
		/// Loads data to form
		/// </summary>
		/// <param name="businessObjectInfo">Business Object</param>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				IIngredientMasterData udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as IIngredientMasterData;
				(udo as UIUDOBean).LoadFromForm(form);
				(udo as UIUDOBean).LoadToForm(form);
				// After loading, view mode is kept so a read-only form stays read-only. Any other
				// mode becomes OK mode.
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		/// <summary>
		/// Checks if the event is handled by this class
		/// </summary>
		/// <param name="businessObjectInfo"> BusinessObject</param>
		/// <returns>True - event handled by this class</returns>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Matches the form type named in the EnableEvent attribute, so other forms' events are
			// not handled here.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
		}

		/// <summary>
		/// Runs the base handler first, then sets "Load" to "0". The data source is created on
		/// first use, the same way as in OnFormDataUpdateAfter.
		/// </summary>
		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			base.OnFormDataLoadBefore(ref businessObjectInfo);

			try
			{
				businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
			}
			catch
			{
				businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
				businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
			}
		}
	}
}
