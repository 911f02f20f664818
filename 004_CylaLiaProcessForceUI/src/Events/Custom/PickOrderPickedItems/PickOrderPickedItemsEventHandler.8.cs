/*
 * Handles item events for forms of type DORBEFEN_POPIF. Clicking closeBtn closes the form, and
 * closing clears the static state on PickOrderPickedItemsForm. Form load builds a RectangleResizer
 * from the form's default size in its XML file. Later resizes use that resizer to stretch the
 * pitRct item. A shared flag makes the first resize after load leave the layout unchanged.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
	[EnableEvent("DORBEFEN_POPIF")]
	class PickOrderPickedItemsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// The flag starts set, so the first resize that reaches this handler is skipped.
		/// </summary>
		public PickOrderPickedItemsEventHandler()
		{
			isFormResizedForInitialization = true;
		}

		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "closeBtn")
			{
				ConnectionHolder.Application.Forms.Item(FormUID).Close();
			}
		}
		
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
			{
				int i = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
			}
		}

		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// Clearing these static fields means the next opening of the form does not carry over
			// the previous pick order form or line number.
			PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
			PickOrderPickedItemsForm.RequiredItemLineNo = 0;
		}


		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
				int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
				// If the XML gives a zero height or width, or reading it throws, the form falls
				// back to 275 by 740.
				if (defaultHeight == 0 || defaultWidth == 0)
				{
					rectangleResizer = new RectangleResizer(275, 740);
				}
				else
				{
					rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
				}
			}
			catch (Exception)
			{
				rectangleResizer = new RectangleResizer(275, 740);
			}
			isFormResizedForInitialization = true;
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// A call made while the flag is set only clears it. Later after-action resizes then
			// stretch pitRct.
			if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
			{
				Form form = itemEvent.CurrentForm;
				rectangleResizer.Resize(form, new string[] { "pitRct" });
			}
			isFormResizedForInitialization = false;

		}
		
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
		}

		/// <summary>
		/// Created in OnFormLoadAfter and used by OnFormResizeAfter.
		/// </summary>
		RectangleResizer rectangleResizer;
		Boolean isFormResizedForInitialization;

	}
}
