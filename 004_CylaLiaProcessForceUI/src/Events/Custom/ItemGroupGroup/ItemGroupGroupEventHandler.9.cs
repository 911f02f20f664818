/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemGrpGrp". HandleEvent picks
 * out those forms, form load chooses a resize rectangle, and later resize events apply it to the
 * "Rect" item. Validating a listed item rebuilds the form through an ItemGroupGroup document, and
 * a "Load" counter suppresses matrix loads. The isFormResizedForInitialization flag, shared by the
 * constructor, load and resize handlers, makes the first resize after load skip the rectangle
 * resize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Helpers;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
	[EnableEvent("DORBEFEN_ItemGrpGrp")]
	class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		public ItemGroupGroupEventHandler()
		{
			isFormResizedForInitialization = true;
			ItemsToValidate = new List<string>();
		}

		public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				// "Load" is a countdown: with "2", this event is stopped and "1" stored, the next
				// is stopped and "0" stored, then loads pass. A missing or non-numeric value is
				// swallowed and the event proceeds.
				int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				if (load > 0)
				{
					base.SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
				}
			}
			catch
			{

			}
		}

		public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			SwitchPanel(ref itemEvent);
		}

		public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			// Only changed items whose UID is in ItemsToValidate trigger the reload.
			if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
			{
				Form _form = itemEvent.CurrentForm;
				try
				{
					_form.Freeze(true);
					// Reads the form into a fresh document and writes it straight back, refreshing
					// the form from the document's values; Freeze hides the redraw and finally
					// always releases it.
					IItemGroupGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
					(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(_form);
					(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(_form);
				}
				catch(Exception ex)
				{
					ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				}
				finally
				{
					_form.Freeze(false);
				}
			}
		}

		public override void OnFormLoadAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			try
			{
				int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
				int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
				// A zero height or width, or any read failure, falls back to 330 by 520.
				if (height == 0 || width == 0)
				{
					rectangleResizer = new RectangleResizer(330, 520);
				}
				else
				{
					rectangleResizer = new RectangleResizer(height, width);
				}
			}
			catch (Exception)
			{
				rectangleResizer = new RectangleResizer(330, 520);
			}
			isFormResizedForInitialization = true;
		}

		public override void OnFormResizeAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			if (!itemEvent.BeforeAction)
			{
				if (!isFormResizedForInitialization)
				{
					Form form = itemEvent.CurrentForm;
					rectangleResizer.Resize(form, "Rect");
				}
			}
			// Cleared on every resize event, before or after action, so only the first one after
			// load is skipped.
			isFormResizedForInitialization = false;
		}

		public override void OnFormKeyDownAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

		public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
		}

		public override void OnEveryEvent(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
		}

	}
}
