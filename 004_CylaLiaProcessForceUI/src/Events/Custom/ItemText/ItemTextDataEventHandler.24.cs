/*
 * Handles data events of the item text form, whose type is "DORBEFEN_IText". Each handler works
 * the same way: it creates an item text document from the factory, fills it from a form through
 * LoadFromForm, and then checks it or writes it back to the form. The add, update and delete
 * before-events can cancel the action by passing false with an error message to SetBubbleEvent.
 * Add and update pass true when the check succeeds. The form is frozen while the work runs and
 * unfrozen in finally, so a thrown error does not leave it frozen.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
	/// <summary>
	/// The attribute names the same form type string that HandleEvent checks.
	/// </summary>
	[EnableEvent("DORBEFEN_IText")]
	class ItemTextDataEventHandler : ApplicationDataEvent
	{
		public ItemTextDataEventHandler()
		{
		}
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
			try
			{
				oForm.Freeze(true);
				IItemText itemHistory = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Document_ItemText) as IItemText;
				(itemHistory as UIUDOBean).LoadFromForm(oForm);
				// LoadToFormBeforeAdd returns false when the document rejects the add. Its
				// ErrorDescription then becomes the message that cancels the add.
				if (!(itemHistory as UIUDOBean).LoadToFormBeforeAdd(oForm))
				{
					SetBubbleEvent(false, itemHistory.ErrorDescription);
				}
				else
				{
					SetBubbleEvent(true);
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				oForm.Freeze(false);
			}
		}
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// After the add, the "GroupName" user data source on the active form is reset to
				// an empty string.
				CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
				oForm.Freeze(true);
				IItemText itemText = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Document_ItemText) as IItemText;
				(itemText as UIUDOBean).LoadFromForm(oForm);
				if (!(itemText as UIUDOBean).LoadToFormBeforeUpdate(oForm))
				{
					// The update follows the same check as the add, but through
					// LoadToFormBeforeUpdate.
					SetBubbleEvent(false, itemText.ErrorDescription);
				}
				else
				{
					SetBubbleEvent(true);
				}
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Unlike the other handlers, this one looks up the form by the event's FormUID instead
			// of taking the active form.
			SAPbouiCOM.Form oForm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
			try
			{
				oForm.Freeze(true);
				
				(API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.Document_ItemText) as IItemText as UIUDOBean).LoadToForm(oForm);
				try
				{
					oForm.DataSources.UserDataSources.Item("Load").Value = "4";
				}
				catch
				{
					// Item throws when "Load" does not yet exist on the form. The data source is
					// then added as a short number of length 5, and the value is set again.
					oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
					oForm.DataSources.UserDataSources.Item("Load").Value = "4";
				}

			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				oForm.Freeze(false);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{

				SAPbouiCOM.Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;



				IItemText itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Document_ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                try
                {
					oForm.Freeze(true);
					(itemText as UIUDOBean).LoadFromForm(oForm);
                    // When CanDelete is false, a status bar message is shown by its key and the
                    // delete is cancelled. When it is true, no bubble result is set here.
                    if (!itemText.CanDelete())
                    {
						CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
						base.SetBubbleEvent(false, itemText.ErrorDescription);
					}
					
				}
				catch (Exception ex)
				{
					SetBubbleEvent(false, ex.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
				

			}
			catch (Exception)
			{
				throw;
			}

		}
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
			try
			{
					oForm.Freeze(true);
				var oIHistory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Document_ItemText) as IItemText;

				(oIHistory as UIUDOBean).LoadFromForm(oForm);
				(oIHistory as UIUDOBean).LoadToForm(oForm);
				
			}
			catch(Exception ex)
			{
				SetBubbleEvent(false, ex.Message);
			}
			finally
			{
				oForm.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from forms of type "DORBEFEN_IText" reach these handlers.
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText"); 
		}
	}

}
