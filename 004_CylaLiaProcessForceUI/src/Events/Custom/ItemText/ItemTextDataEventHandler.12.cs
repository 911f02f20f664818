/*
 * Handles data events of the DORBEFEN_IText form by moving an item-text document between the form
 * and a UDO bean built fresh by the factory for each event. Before add, update and delete, the
 * form is read into the bean, and the event is cancelled through SetBubbleEvent with the bean's
 * error text when a check fails or an exception is thrown. After update and load, the bean is
 * written back to the form; after add, the GroupName user data source is cleared. Most handlers
 * freeze the form while working and unfreeze it in finally.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
	[EnableEvent("DORBEFEN_IText")]
	class ItemTextDataEventHandler : ApplicationDataEvent
	{
		public ItemTextDataEventHandler()
		{
		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Works on the active form, unlike the update-after handler, which looks the form up
			// by businessObjectInfo.FormUID.
			Form form = ConnectionHolder.Application.Forms.ActiveForm;
			try
			{
				// The finally block unfreezes the form even when the bean throws, so the form is
				// never left frozen.
				form.Freeze(true);
				IItemText actualItemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
				(actualItemText as UIUDOBean).LoadFromForm(form);
				// The add proceeds only when LoadToFormBeforeAdd returns true; a false result
				// cancels it and shows the bean's ErrorDescription.
				if (!(actualItemText as UIUDOBean).LoadToFormBeforeAdd(form))
				{
					SetBubbleEvent(false, actualItemText.ErrorDescription);					
				}
				else { SetBubbleEvent(true); }
			}
			catch (Exception e) { SetBubbleEvent(false, e.Message); }
			finally { form.Freeze(false); }
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Runs without Freeze or try, so a missing GroupName source throws straight to the
			// caller.
			ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = ConnectionHolder.Application.Forms.ActiveForm;
			try
			{
				form.Freeze(true);
				IItemText actualItemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;

				(actualItemText as UIUDOBean).LoadFromForm(form);
				if (!(actualItemText as UIUDOBean).LoadToFormBeforeUpdate(form))
				{
					SetBubbleEvent(false, actualItemText.ErrorDescription);
				}
				else { SetBubbleEvent(true); }
			}
			catch (Exception e) { SetBubbleEvent(false, e.Message); }
			finally { form.Freeze(false); }
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
			try
			{
				form.Freeze(true);
				(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText as UIUDOBean).LoadToForm(form);
				try
				{
					// If setting Load throws, the catch assumes the source is missing, adds it as
					// a short number of length 5, then sets it. This handler has no outer catch,
					// so other exceptions propagate once the form is unfrozen.
					form.DataSources.UserDataSources.Item("Load").Value = "4";
				}
				catch
				{
					form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
					form.DataSources.UserDataSources.Item("Load").Value = "4";
				}
			}
			finally { form.Freeze(false); }
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = ConnectionHolder.Application.Forms.ActiveForm;
			IItemText actualItemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
			try
			{
				form.Freeze(true);
				(actualItemText as UIUDOBean).LoadFromForm(form);
                // Only a failed CanDelete vetoes the delete; when it passes, the bubble flag is
                // left unchanged.
                if (!actualItemText.CanDelete())
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, actualItemText.ErrorDescription);
                    
                }
                
            }
			catch (Exception e) { SetBubbleEvent(false, e.Message); }
            finally
			{
				form.Freeze(false);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form form = ConnectionHolder.Application.Forms.ActiveForm;			
			try
			{
				form.Freeze(true);
				IItemText actualItemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
				(actualItemText as UIUDOBean).LoadFromForm(form);
				(actualItemText as UIUDOBean).LoadToForm(form);

			}
			catch (Exception e) { SetBubbleEvent(false, e.Message); }
            finally { form.Freeze(false);  }
		}

		/// <summary>
		/// Handles events only for forms of type DORBEFEN_IText, matching the EnableEvent attribute.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// string.Equals is ordinal and case-sensitive here.
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
		}

	}
}
