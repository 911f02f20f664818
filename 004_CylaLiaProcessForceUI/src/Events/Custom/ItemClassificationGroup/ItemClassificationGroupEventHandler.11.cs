/*
 * Handles UI events for the item classification group form type: it cancels matrix loads while a
 * form-held "Load" counter is positive, rebuilds the form through the classification group
 * document after selected items change, and restores layout on resize. OnFormLoadAfter builds the
 * resizer and sets a flag, and OnFormResizeAfter uses and clears that flag, so load must come
 * first.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Watchdog.ErrorHosting;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.DatabaseCollector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
	[EnableEvent("DORBEFEN_ItemClasGrp")]
	[LogAspect]
	internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
	{
		public ItemClassificationGroupEventHandler()
		{
			// Starts true so the first resize event only clears the flag and skips resizing.
			isFormResizedForInitialization = true;
			ItemsToValidate = new List<string>();
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			var form = itemEvent.CurrentForm;

			try
			{
				// The counter lives in the form's user data source, so each form counts on its
				// own. If it can't be parsed, the catch swallows the error and the load goes
				// ahead.
				int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				if (load > 0)
				{
					// With "Load" at 2, the next two matrix loads are cancelled as the value drops
					// 2→1→0.
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
				}
			}
			catch
			{
			}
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

					// Round trip: form values go into a new document, which writes itself back,
					// refreshing dependent fields.
					var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BoomItemClassificationGroup) as IItemClassificationGroup;
					(document as UIUDOBean).LoadFromForm(form);
					(document as UIUDOBean).LoadToForm(form);
				}
				catch (Exception exc)
				{
					ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short,
																   BoStatusBarMessageType.smt_Error);
				}
				finally
				{
					// Runs even after an error, so the form is never left frozen.
					form.Freeze(false);
				}
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				int height =
					RectangleResizer.GetDefaultHeight(
						Environment.CurrentDirectory +
						@"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml",
						"DORBEFEN_ItemClasGrp_");
				int width =
					RectangleResizer.GetDefaultWidth(
						Environment.CurrentDirectory +
						@"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml",
						"DORBEFEN_ItemClasGrp_");

				// A size of zero or a failed read falls back to 330 by 520.
				if (height == 0 || width == 0)
					rectangleResizer = new RectangleResizer(330, 520);
				else
					rectangleResizer = new RectangleResizer(height, width);
			}
			catch (Exception)
			{
				rectangleResizer = new RectangleResizer(330, 520);
			}
			isFormResizedForInitialization = true;
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (!itemEvent.BeforeAction)
			{
				if (!isFormResizedForInitialization)
				{
					var form = itemEvent.CurrentForm;
					rectangleResizer.Resize(form, new string[0]);
				}
			}

			// Cleared on every resize call, so only the first resize after load is skipped.
			isFormResizedForInitialization = false;
		}

		private void SwitchPanel(ref PItemEvent itemEvent)
		{
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Only the DORBEFEN_ItemClasGrp form type is handled here.
			return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp" ? true : false;
		}
	}
}
