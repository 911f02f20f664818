/*
 * Handles item events for forms of type "DORBEFEN_POPIF". It closes the form from its close button
 * and clears the static pick-order link when the form closes. It also keeps the "pitRct" rectangle
 * sized with the form. On load it builds a resizer from default sizes read from the form's XML
 * definition, and the shared isFormResizedForInitialization flag makes the first resize event
 * after construction or load do no resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
	using PostSharp.Patterns.Diagnostics;

	[EnableEvent("DORBEFEN_POPIF")]
	[Log]
	internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
	{
		public PickOrderPickedItemsEventHandler()
		{
			// Starts true so the first resize event after construction does not call Resize.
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
					int rowsCount = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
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
				// Resets the static values shared with PickOrderPickedItemsForm so they do not
				// carry over to a later opening.
				PickOrderPickedItemsForm.PickOrderFormUid = String.Empty;
				PickOrderPickedItemsForm.RequiredItemLineNo = 0;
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
					var height = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
					var width = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
					// A zero height or width from the XML falls back to 275 by 740, the same size
					// used when reading the file throws.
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
				// Any resize event, before or after, clears the flag, so only the first one after
				// load is ignored. Resizing happens only on after-action events.
				if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
				{
					var form = itemEvent.CurrentForm;
					rectangleResizer.Resize(form, new string[] { "pitRct" });
				}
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
				// Claims only events from forms of this type.
				return (itemEvent.FormTypeEx == "DORBEFEN_POPIF");
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
