/*
 * Collects batch information on the filtered forms before they process certain key presses or
 * clicks. HandleEvent admits only forms whose FormTypeEx is a key of
 * BatchGeneratorContextNenuInitializer.FormInformation. The key-down and click handlers then pass
 * the current form to BatchGeneratorMenuEventHandler.ObtainBatchInformations.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
	[ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
	[EnableEvent]
	public class BatchGeneratorEventHandler : ApplicationItemEvent
	{
		[Log]
		public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Modifiers is compared by equality, so only exactly Ctrl, or exactly Ctrl+Shift,
				// with character code 9 qualifies; adding Alt, for example, does not.
				if (itemEvent.Modifiers == (BoModifiersEnum.mt_SHIFT | BoModifiersEnum.mt_CTRL) ||
				itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
					if (itemEvent.CharPressed == 9)
					{
						BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
					}
			}
			catch (Exception)
			{
				throw;
			}
		}

		[Log]
		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			try
			{
				// Returns false for any form type absent from the dictionary, even if it passes
				// the attribute's filter.
				return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
			}
			catch (Exception)
			{
				throw;
			}
		}

		[Log]
		public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				base.OnClickAfter(FormUID, ref itemEvent);
			}
			catch (Exception)
			{
				throw;
			}
		}

		[Log]
		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// This runs in the before phase, so batch data is gathered while the form is still
				// in add mode, before item 1 or 1470000001 acts on the click.
				if (itemEvent.ItemUID == "1" ||
				itemEvent.ItemUID == "1470000001")
					if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
					{
						BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
					}
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
