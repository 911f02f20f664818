/*
 * Handles SAP Business One data events for the item property group form by creating a temporary
 * item property group document through UdoFactoryClass and copying data between it and the form.
 * Add and update checks load the form into the document and let its result set the bubble event,
 * delete asks CanDelete, and load writes the document back to the form. Update-before stores the
 * form and document in tempForm and tempUdo, and update-after reuses them, so it needs
 * update-before to have run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ColumnInfo;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPropertyGroup;
using CylaLia.ProcessForce.Decorators;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertyGroup
{
	[EnableEvent("DORBEFEN_ItemPrpGrp")]
	[ExtreamLogDecorator]
	internal class ItemPropertyGroupDataEventHandler : ApplicationDataEvent
	{
		/*                                                                 ADD */

		#region Add

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;

			// LoadFromForm runs outside the try, so an exception it throws is neither caught nor
			// shown on the status bar.
			var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPropertyGroup) as IItemPropertyGroup;
			(tempUdo as UIUDOBean).LoadFromForm(form);
			try
			{
				// The bool from LoadToFormBeforeAdd becomes the bubble result; an exception shows
				// the add error and passes false instead.
				SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeAdd(form));
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_AddError", ex.Message);
				SetBubbleEvent(false);
			}
		}

		#endregion Add

		/*                                                                 UPDATE */

		#region Update

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Kept in fields rather than locals so OnFormDataUpdateAfter can reach the same form
			// and document.
			tempForm = businessObjectInfo.CurrentForm;

			tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPropertyGroup) as IItemPropertyGroup;
			(tempUdo as UIUDOBean).LoadFromForm(tempForm);
			try
			{
				SetBubbleEvent((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm));
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_UpdateError", ex.Message);
				SetBubbleEvent(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Any exception from adding the Load data source is ignored, and the code still
				// goes on to LoadToForm and the Item lookup.
				tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
			}
			catch (Exception)
			{
			}

			(tempUdo as UIUDOBean).LoadToForm(tempForm);
			tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
		}

		#endregion Update

		/*                                                                 DELETE */

		#region Delete

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPropertyGroup) as IItemPropertyGroup;

			try
			{
				form.Freeze(true);
				(tempUdo as UIUDOBean).LoadFromForm(form);

				// Only a false CanDelete sets the bubble result, passing its ErrorDescription
				// along.
				if (!tempUdo.CanDelete())
				{
					SetBubbleEvent(false, tempUdo.ErrorDescription);
				}
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_DeleteError", ex.Message);
				SetBubbleEvent(false);
			}
			finally
			{
				// Runs whether the checks succeed or throw, so the form is unfrozen on every exit.
				form.Freeze(false);
			}
		}

		#endregion Delete

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;
			try
			{
				form.Freeze(true);
				var formDataManager = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemPropertyGroup) as IItemPropertyGroup;
				(formDataManager as UIUDOBean).LoadFromForm(form);
				(formDataManager as UIUDOBean).LoadToForm(form);
				// A form in view mode keeps that mode; any other mode becomes OK mode after the
				// reload.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
					form.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemPropertyGroup_LoadError", ex.Message);
				SetBubbleEvent(false);
			}
			finally
			{
				form.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Limits this handler to forms whose FormTypeEx equals the id given to EnableEvent.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_ItemPrpGrp";
		}
	}
}
