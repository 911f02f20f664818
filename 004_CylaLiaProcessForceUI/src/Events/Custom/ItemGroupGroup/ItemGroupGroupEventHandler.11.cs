/*
 * Handles UI events for forms of type "DORBEFEN_ItemGrpGrp". A "Load" user data source works as a
 * countdown that cancels matrix loads while it is positive. When a listed item changes, the form's
 * data is passed through an item-group-group document and written back. A RectangleResizer is
 * built when the form loads, and a shared flag makes the first resize after construction or load
 * skip rescaling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
	[EnableEvent("DORBEFEN_ItemGrpGrp")]
	internal class ItemGroupGroupEventHandler : ApplicationItemEvent
	{
		public ItemGroupGroupEventHandler()
		{
			// Starts true so the first OnFormResizeAfter call clears it without resizing.
			isFormResizedForInitialization = true;
			ItemsToValidate = new List<string>();
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			var form = itemEvent.CurrentForm;
			try
			{

				// Example: with "Load" at 2, this load and the next are refused and the value ends
				// at 0. A missing or non-numeric value throws, the catch swallows it, and the load
				// proceeds.
				int loadvalue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				if (loadvalue > 0)
				{
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (loadvalue - 1).ToString();
				}
			}
			catch { }
		}
		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			SwitchPanel(ref itemEvent);
		}
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
			{
				var form = itemEvent.CurrentForm;
				try
				{
					form.Freeze(true);

					// Round trip: LoadFromForm reads the form into the document, then LoadToForm
					// writes it back. Any error goes to the status bar, and finally always
					// unfreezes the form.
					var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ItemGrpGrp) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;

					(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

					(doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);


				}
				catch (Exception ex) { CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error); }
				finally
				{
					form.Freeze(false);
				}

			}
		}
		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
				int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
				// If either size read from the form XML is zero, the 330 by 520 default is used.
				// The catch uses the same default if reading throws.
				if (defaultHeight == 0 || defaultWidth == 0)
					rectangleResizer = new RectangleResizer(330, 520);
				else
					rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
			}
			catch (Exception) { rectangleResizer = new RectangleResizer(330, 520); }
			// Set again so the resize that follows loading does not rescale.
			isFormResizedForInitialization = true;
		}
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// The flag is cleared on every call, so exactly one resize is skipped each time it is
			// set.
			if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
			{
				var form = itemEvent.CurrentForm;
				rectangleResizer.Resize(form, "Rect");
			}
			isFormResizedForInitialization = false;
		}
		public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}
		void SwitchPanel(ref PItemEvent itemEvent)
		{

		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
		}
		

		public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
		{
		}
	}
}
