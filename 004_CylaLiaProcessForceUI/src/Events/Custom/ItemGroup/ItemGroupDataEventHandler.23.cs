/*
 * Handles the data events of the item group form, checking adds, updates and deletes through an
 * item group document object before they proceed. Each handler takes the active form, freezes it,
 * creates a new document from the factory and loads the form's values into it. The result of the
 * document's check sets the bubble event, and the document's error description or the exception
 * message is passed on when the event is cancelled. After an add, a user data source is cleared;
 * after a load, the document writes values back into the form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;

using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;


using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;

using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
	[EnableEvent("DORBEFEN_OIGroup")]
	class ItemGroupDataEventHandler : ApplicationDataEvent
	{
		public ItemGroupDataEventHandler()
			: base()
		{
		}
		
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					// Freezing stops the form from repainting while values are read and written.
					// The finally block unfreezes it even when loading or checking throws.
					oForm.Freeze(true);
					IItemGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIGroup) as IItemGroup;
					(Document as UIUDOBean).LoadFromForm(oForm, true);
					// A false result cancels the add and passes on the document's error
					// description. Exceptions inside this block are turned into a cancelled event
					// rather than propagated.
					if (!(Document as UIUDOBean).LoadToFormBeforeAdd(oForm))
					{
						SetBubbleEvent(false, Document.ErrorDescription);
					}
					else
					{
						SetBubbleEvent(true);
					}
				
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
			}
			catch (Exception exc)
			{
				throw;
			}
		}
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{

			try
			{


				// Empties the GroupName user data source of the active form once the add has gone
				// through.
				CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
			}



			catch (Exception exc)
			{
				throw;
			}
		}
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					oForm.Freeze(true);
					IItemGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIGroup) as IItemGroup;
					(Document as UIUDOBean).LoadFromForm(oForm, true);
					// Same flow as the add handler, but using the document's update check.
					if (!(Document as UIUDOBean).LoadToFormBeforeUpdate(oForm))
					{
						SetBubbleEvent(false, Document.ErrorDescription);
					}
					else
					{
						SetBubbleEvent(true);
					}
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
			}
			catch (Exception exc)
			{
				throw;	
			}
		}
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{	
			try
			{
			}
			catch (Exception exc)
			{
				throw;	
			}
		}
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
				// The document is created outside the inner try, so a factory failure here is
				// rethrown instead of cancelling the event.
				IItemGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIGroup) as IItemGroup;
				try
				{
					oForm.Freeze(true);
					(Document as UIUDOBean).LoadFromForm(oForm);
					// A refused delete shows a status bar message key as well as the error
					// description. When CanDelete is true, no bubble event is set here.
					if (!Document.CanDelete())
					{
						StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
						SetBubbleEvent(false, Document.ErrorDescription);
					}
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
			}
			catch (Exception exc)
			{
				throw;	
			}
		}
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					oForm.Freeze(true);
					IItemGroup Document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OIGroup) as IItemGroup;
					(Document as UIUDOBean).LoadFromForm(oForm);
					(Document as UIUDOBean).LoadToFormAfterLoad(oForm);
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
			}
			catch (Exception exc)
			{
				throw;	
			}
		}
		/// <summary>
		/// Only events from forms whose FormTypeEx is "DORBEFEN_OIGroup" reach the handlers below; the
		/// match is exact and case-sensitive.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");			 
		}
	}

}
