/*
 * Checks and refreshes nutrient master-data forms around their data events. Before add, update and
 * delete, it builds a new nutrient document from the form's contents and cancels the event if the
 * document rejects it. After a load or an update, it writes the document back onto the form. The
 * update is split across two calls: the before handler stores the form and the document in
 * instance members, and the after handler reuses them, so it needs the before handler to have run
 * first for the same form. Errors go to the status bar and to ExceptionHandler.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
	[EnableEvent("DORBEFEN_Nutrient")]
    internal partial class NutrientDataEventHandler : ApplicationDataEvent
    {

		public NutrientDataEventHandler() : base()
		{
		}

		/// <summary>
		/// Runs the document's before-add logic. A false result cancels the add through
		/// SetBubbleEvent(false) and shows the document's ErrorDescription.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var cForm = businessObjectInfo.CurrentForm;
				try
				{
					cForm.Freeze(true);
					INutrient tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MDP_Nutrient) as INutrient;
					(tempUdo as UIUDOBean).LoadFromForm(cForm);
					if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(cForm))
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
						SetBubbleEvent(false);
						return;
					}

				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
					SetBubbleEvent(false);
					return;
				}
				finally
				{
					// Sits in finally so the form is always unfrozen, even after the early return
					// or an exception.
					cForm.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// These are instance members, not locals, so OnFormDataUpdateAfter can reuse this
				// form and the document loaded here.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MDP_Nutrient) as INutrient;
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
					return;
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				// Unlike the add and delete handlers, this one never freezes the form. Any
				// exception also cancels the update.
				SetBubbleEvent(false);
			}
		}

		/// <summary>
		/// Writes the document kept by OnFormDataUpdateBefore back onto the same form once the
		/// update has gone through.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				try
				{
					// A failure to add the "Load" source is ignored, so the write-back and the
					// flag below still run.
					tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
				}
				catch (Exception)
				{
				}
				try
				{
					(tempUdo as UIUDOBean).LoadToForm(tempForm);
					tempForm.Freeze(false);
				}
				catch (Exception ex)
				{
					tempForm.Freeze(false);
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				try
				{
					// Sets the "Load" flag to 1 after the write-back. Errors here are also
					// ignored.
					tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
				throw;
			}

		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var cForm = businessObjectInfo.CurrentForm;
				try
				{
					cForm.Freeze(true);
					INutrient tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MDP_Nutrient) as INutrient;
					(tempUdo as UIUDOBean).LoadFromForm(cForm);
					// CanDelete alone decides. On false, the delete is cancelled with the
					// document's ErrorDescription.
					if (!tempUdo.CanDelete())
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
						SetBubbleEvent(false);
						return;
					}
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
					SetBubbleEvent(false);
					return;
				}
				finally
				{
					cForm.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Rebuilds the form's contents from a document read off that same form.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				var cForm = businessObjectInfo.CurrentForm;
				try
				{
					cForm.Freeze(true);
					INutrient tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MDP_Nutrient) as INutrient;
					(tempUdo as UIUDOBean).LoadFromForm(cForm);
					(tempUdo as UIUDOBean).LoadToForm(cForm);
					// Moves the freshly loaded record to OK mode so it does not appear modified. A
					// form in view mode is left as it is.
					if (cForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
					{
						cForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
					}
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					cForm.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns true only when FormTypeEx is exactly "DORBEFEN_Nutrient", the same name given in
		/// the EnableEvent attribute.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Only forms of type DORBEFEN_Nutrient are handled by this class.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
