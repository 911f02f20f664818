/*
 * Handles events for the picked-items form. Its close button closes the form, and closing clears
 * the static pick order form UID and required line number on PickOrderPickedItemsForm. Loading
 * reads default dimensions from the form's XML definition to build the resizer that later fits the
 * "pitRct" item. The isFormResizedForInitialization flag makes the first resize after load skip
 * resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
	[EnableEvent(PickOrderPickedItemsForm.FormTypeExtension)]
	internal partial class PickOrderPickedItemsEventHandler : ApplicationItemEvent
	{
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
				_ = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
			}
		}

		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
			PickOrderPickedItemsForm.RequiredItemLineNo = 0;
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				int height = RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
				int width = RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");

				// A zero height or width from the XML falls back to a fixed 275 by 740 size.
				if (height == 0 || width == 0)
				{
					rectangleResizer = new RectangleResizer(275, 740);
				}
				else
				{
					rectangleResizer = new RectangleResizer(height, width);
				}
			}
			catch (System.Exception)
			{
				// A failed XML read uses the same 275 by 740 fallback.
				rectangleResizer = new RectangleResizer(275, 740);
			}

			isFormResizedForInitialization = true;
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Only after-action resizes are applied, and not the one that follows form load.
			if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
			{
				var form = itemEvent.CurrentForm;

				rectangleResizer.Resize(form, "pitRct");
			}

			// The flag is cleared on every call, so only one resize after load is skipped.
			isFormResizedForInitialization = false;
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == PickOrderPickedItemsForm.FormTypeExtension;
		}
	}
}
