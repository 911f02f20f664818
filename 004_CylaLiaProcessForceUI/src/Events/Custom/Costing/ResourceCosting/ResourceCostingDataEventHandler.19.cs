/*
 * Handles data events of resource costing forms. Before an add, update or delete, it builds a
 * resource costing document from the form and lets that document check or prepare the form. If the
 * check fails, it cancels the operation with SetBubbleEvent(false). OnFormDataUpdateBefore and
 * OnFormDataUpdateAfter share the tempForm and tempUdo fields, so the after handler depends on the
 * before handler having run for the same form. A user data source named "Load" is set to "0"
 * before a load and to "1" after an update. After a load, the document is written back to the form
 * and the costs matrix is made editable or read-only.
 */
using System;

using SAPbouiCOM;

using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
	[EnableEvent("DORBEFEN_RscCost")]
	internal partial class ResourceCostingDataEventHandler:ApplicationDataEvent
	{
		public ResourceCostingDataEventHandler() : base()
		{
		}
		/// <summary>
		/// Freezing stops redraw while the form is read, and the finally block unfreezes the form
		/// on every path, including a veto.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form CurrentForm = businessObjectInfo.CurrentForm;

			try
			{
				CurrentForm.Freeze(true);

				IResourceCosting tempUdo = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_RscCost);
				(tempUdo as UIUDOBean).LoadFromForm(CurrentForm);

				// A false result means the document rejected the add. Its ErrorDescription is
				// shown and the add is vetoed.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(CurrentForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				// Any exception also vetoes the add, after the message is shown and the error is
				// registered.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				CurrentForm.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Clears the ORCTRscNm user data source after a completed add. Any exception, such
				// as the source not existing on this form, is ignored.
				businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
			}
			catch (Exception)
			{
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The form and document are kept in fields so that OnFormDataUpdateAfter can
				// refresh this same form from this same document.
				tempForm = businessObjectInfo.CurrentForm;
				tempForm.Freeze(true);
				tempUdo = (IResourceCosting)UdoFactoryClass.CreateDocument(
					string.Empty, API.Core.ObjectTypes.DORBEFEN_RscCost);

				(tempUdo as UIUDOBean).LoadFromForm(tempForm);

				// For cost category "000" with editing enabled, the user must confirm the change.
				// MessageBox returns the number of the pressed button, so 2 means Cancel and the
				// update is vetoed. With no finally block here, each exit unfreezes the form
				// itself.
				if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
				{
					if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
					{
						tempForm.Freeze(false);
						SetBubbleEvent(false);
						return;
					}
				}

				// A false result from LoadToFormBeforeUpdate vetoes the update and shows the
				// document's ErrorDescription.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					tempForm.Freeze(false);
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Creates the "Load" source. The exception raised when it already exists, for
				// example after a load created it, is swallowed.
				tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
			}
			catch (Exception) { }
			// Writes the document captured before the update back into the form, then unfreezes
			// the form that OnFormDataUpdateBefore left frozen.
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
				// Marks "Load" as "1" once the post-update refresh has run.
				tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
			}
			catch (Exception) { }
		}
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form CurrentForm = businessObjectInfo.CurrentForm;

			try
			{
				CurrentForm.Freeze(true);

				IResourceCosting tempUdo = (IResourceCosting)UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_RscCost);
				(tempUdo as UIUDOBean).LoadFromForm(CurrentForm);

				// The document decides whether deletion is allowed. Only when it is allowed is
				// ORCTRscNm cleared.
				if (!tempUdo.CanDelete())
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
				else
				{
					try
					{
						CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				SetBubbleEvent(false);
			}
			finally
			{
				CurrentForm.Freeze(false);
			}
		}

		public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				// If the source is missing, Item throws, and the catch creates the source with
				// length 5 before setting it to "0".
				form.DataSources.UserDataSources.Item("Load").Value= "0";
			}
			catch
			{
				form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
				form.DataSources.UserDataSources.Item("Load").Value = "0";
			}
		}
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
			try
			{
				tempForm.Freeze(true);
				IResourceCosting tempUdo = (IResourceCosting)UdoFactoryClass.CreateDocument(
					string.Empty, API.Core.ObjectTypes.DORBEFEN_RscCost);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				(tempUdo as UIUDOBean).LoadToForm(tempForm);

				// In view mode the matrix settings and the form mode are left unchanged.
				if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
				{
					SAPbouiCOM.Item tempItem = tempForm.Items.Item("RctCstMtx");
					// For example, category "000" with editing disabled makes the RctCstMtx item
					// and the costs matrix read-only. Any other combination makes them editable.
					if (tempUdo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
					{
						tempItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
						ResourceCostingGuiTools.SetCostsMatrix(tempForm, false);
					}
					else
					{
						tempItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
						ResourceCostingGuiTools.SetCostsMatrix(tempForm, true);
					}
					// Leaves the form in OK mode after the load and the matrix changes.
					tempForm.Mode = BoFormMode.fm_OK_MODE;
				}
				
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				tempForm.Freeze(false);


			}
		}
		/// <summary>
		/// Limits these handlers to forms whose FormTypeEx is exactly "DORBEFEN_RscCost".
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
		}
	}
}
