/*
 * Handles UI events for forms of type DORBEFEN_POPIF: it closes the form when its close button is
 * clicked, clears the form class's static selection state before closing, and resizes the "pitRct"
 * rectangle when the user resizes the form. The isFormResizedForInitialization flag is set on
 * construction and after load so that the first resize event that follows is skipped. Later
 * resizes then use the RectangleResizer built during load.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
	using System;
	using CylaLia.Core.Connection;
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Events;
	using CylaLia.ProcessForce.UI.Events.Helpers;

	using Form = CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems.PickOrderPickedItemsForm;

	[EnableEvent("DORBEFEN_POPIF")]
	internal partial class PickOrderPickedItemsEventHandler : ApplicationItemEvent
	{
		public PickOrderPickedItemsEventHandler()
		{
			isFormResizedForInitialization = true;
		}

		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "closeBtn")
				{
					ConnectionHolder.Application.Forms.Item(FormUID).Close();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
				{
					var count = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Clears the static state on the form class so the next opening starts with no
				// pick order form UID and line number zero.
				Form.PickOrderFormUid = string.Empty;
				Form.RequiredItemLineNo = 0;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				try
				{
					string PathToFile = Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml";
					int height = RectangleResizer.GetDefaultHeight(PathToFile, "DORBEFEN_POPIF_");
					int width = RectangleResizer.GetDefaultWidth(PathToFile, "DORBEFEN_POPIF_");
					// A zero height or width from the layout file falls back to a 275 by 740 size,
					// as does any exception raised while reading the file.
					if (height == 0 || width == 0)
					{
						rectangleResizer = new RectangleResizer(275, 740);
					}
					else
					{
						rectangleResizer = new RectangleResizer(height, width);
					}
				}
				catch (Exception)
				{
					rectangleResizer = new RectangleResizer(275, 740);
				}
				isFormResizedForInitialization = true;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Resize the form only when it was resized manually
				if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
				{
					var form = itemEvent.CurrentForm;
					rectangleResizer.Resize(form, new string[] { "pitRct" });
				}
				// The flag is reset on every resize event, before or after, so only the first
				// event after construction or load is skipped.
				isFormResizedForInitialization = false;
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Only forms of type DORBEFEN_POPIF are handled here.
				return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
