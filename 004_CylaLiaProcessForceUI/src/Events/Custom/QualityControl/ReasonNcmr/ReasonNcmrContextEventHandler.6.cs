/*
 * Returns focus to the "rsnCodTbx" text box after either of two menu commands. The before-click
 * handler saves the current form in the shared mForm field, and the after-click handler uses that
 * saved form.
 */
using System;

using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Contracts;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
	[EnableEvent("DORBEFEN_ReasonNcmr")]
	internal class ReasonNcmrContextEventHandler : ApplicationContextMenuEvent
	{
		public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
				{
					mForm = menuEvent.CurrentForm;
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
		{
			try
			{
				if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
				{
					// Depends on OnMenuClickBefore having run for the same click; otherwise mForm
					// holds an earlier form or none.
					FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

	}
}
