/*
 * Validates and refreshes the item text group form around its data events. Before an add, update
 * or delete, it reads the form into a new item text group object and asks that object whether to
 * proceed. A failed check or an exception cancels the event, with the object's error description
 * or the exception message. After an update or a load, the object writes its state back onto the
 * form. Every handler freezes the form while it works and unfreezes it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
	[EnableEvent("DORBEFEN_ItemTxtGrp")]
	internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
	{
		/// <summary>
		/// A false result from LoadToFormBeforeAdd cancels the add and passes on the object's error
		/// description.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form build = ConnectionHolder.Application.Forms.ActiveForm;
			try
			{
				// Freezing stops the form redrawing mid-update; the finally block unfreezes it
				// even when an exception was caught.
				build.Freeze(true);
				IItemTextGroup obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemTextGroup) as IItemTextGroup;
				(obj as UIUDOBean).LoadFromForm(build);
				if (!(obj as UIUDOBean).LoadToFormBeforeAdd(build))
					SetBubbleEvent(false, obj.ErrorDescription);
				else
					SetBubbleEvent(true);
			}
			catch (Exception exception)
			{
				SetBubbleEvent(false, exception.Message);
			}
			finally
			{
				build.Freeze(false);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		/// <summary>
		/// Same sequence as the add check, but validation goes through LoadToFormBeforeUpdate.
		/// </summary>
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form build = ConnectionHolder.Application.Forms.ActiveForm;
			try
			{
				build.Freeze(true);
				IItemTextGroup obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemTextGroup) as IItemTextGroup;
				(obj as UIUDOBean).LoadFromForm(build);
				if (!(obj as UIUDOBean).LoadToFormBeforeUpdate(build))
					SetBubbleEvent(false, obj.ErrorDescription);
				else
					SetBubbleEvent(true);
			}
			catch (Exception exception)
			{
				SetBubbleEvent(false, exception.Message);
			}
			finally
			{
				build.Freeze(false);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			// This handler looks the form up by the event's FormUID rather than the active form.
			// It has no catch, so exceptions propagate after the unfreeze.
			SAPbouiCOM.Form build = GetApplication().Forms.Item(businessObjectInfo.FormUID);
			try
			{
				build.Freeze(true);
				(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(build);
				try
				{
					// Reading the item throws if the "Load" source does not exist yet. The catch
					// then adds it as a short number of size 5 and sets the value.
					build.DataSources.UserDataSources.Item("Load").Value = "4";
				}
				catch
				{
					build.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
					build.DataSources.UserDataSources.Item("Load").Value = "4";
				}
			}
			finally
			{
				build.Freeze(false);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form build = ConnectionHolder.Application.Forms.ActiveForm;
			// The object is created outside the try, so a failure here is not turned into a
			// cancelled event.
			IItemTextGroup obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemTextGroup) as IItemTextGroup;
			try
			{
				build.Freeze(true);
				(obj as UIUDOBean).LoadFromForm(build);
				// Only a failed CanDelete or an exception cancels the delete; otherwise the bubble
				// event is left untouched.
				if (!obj.CanDelete())
					SetBubbleEvent(false, obj.ErrorDescription);
			}
			catch (Exception exception)
			{
				SetBubbleEvent(false, exception.Message);
			}
			finally
			{
				build.Freeze(false);
			}
		}

		/// <summary>
		/// Values read from the form are written straight back through LoadToForm on the same
		/// object.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			SAPbouiCOM.Form build = ConnectionHolder.Application.Forms.ActiveForm;
			try
			{
				build.Freeze(true);
				IItemTextGroup obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doItemTextGroup) as IItemTextGroup;
				(obj as UIUDOBean).LoadFromForm(build);
				(obj as UIUDOBean).LoadToForm(build);
			}
			catch (Exception exception)
			{
				SetBubbleEvent(false, exception.Message);
			}
			finally
			{
				build.Freeze(false);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only forms of type DORBEFEN_ItemTxtGrp are handled; the comparison is case-sensitive.
			return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
		}
	}
}
