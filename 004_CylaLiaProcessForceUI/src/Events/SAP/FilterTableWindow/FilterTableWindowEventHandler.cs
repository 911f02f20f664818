/*
 * Tracks a filter dialog of form type "60268" so that, when it closes, the form that opened it
 * gets a control re-enabled and, unless a filter was confirmed, its "EnableFilt" button caption
 * flipped. Form load clears both flags, presses on items "2" and "5" set or clear them, and form
 * close reads them; the flags live on the handler instance and are shared across these events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.FilterTableWindow
{
	[EnableEvent("60268")]
	partial class FilterTableWindowEventHandler : ApplicationItemEvent
	{
		public FilterTableWindowEventHandler()
		{
		}

		/// <summary>
		/// Resets the filtering state when the form is loaded.
		/// </summary>
		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			FilteringDone = false;
			FilteringConfirmedAndExit = false;
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			// Only events from form type "60268" pass to the handlers below.
			return itemEvent.FormTypeEx == "60268";
		}

		public bool FilteringDone
		{
			get
			{
				return filteringDone;
			}

			set
			{
				filteringDone = value;
			}
		}

		public bool FilteringConfirmedAndExit
		{
			get
			{
				return filteringConfirmedAndExit;
			}

			set
			{
				filteringConfirmedAndExit = value;
			}
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "2")
			{
				Form form = itemEvent.CurrentForm;
				Button button = form.Items.Item("2").Specific as Button;
				// The confirm check runs before FilteringDone is set, so the press that applies
				// the filter does not itself count as confirm and exit; only a later press in OK
				// mode does.
				if (FilteringDone)
				{
					if (form.Mode == BoFormMode.fm_OK_MODE)
					{
						FilteringConfirmedAndExit = true;
					}
				}
				if (form.Mode == BoFormMode.fm_UPDATE_MODE && button.Caption == "Filter")
				{
					FilteringDone = true;
				}
			}
			else if (itemEvent.ItemUID == "5")
			{
				// Item "5" clears the applied flag.
				FilteringDone = false;
			}
		}

		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				Form form = itemEvent.CurrentForm;

				try
				{
					// The opening form's UID is read from per-form data stored under
					// "triggerForm".
					string triggerForm = FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "triggerForm").ToString();
					SAPbouiCOM.Form ownerForm = ConnectionHolder.Application.Forms.Item(triggerForm);

					if (triggerForm.StartsWith("DORBEFEN_DocStaChaWiz") || triggerForm.StartsWith("DORBEFEN_MORC"))
					{
						ownerForm.Items.Item("morOrdrs").Enabled = true;
					}
					else if (triggerForm.StartsWith("DORBEFEN_MORSEMRESH"))
					{
						ownerForm.Items.Item("9").Enabled = true;
					}

					// Without a confirmed filter, the owner's caption flips between "Filtering"
					// and "Disable filter".
					if (!FilteringConfirmedAndExit)
					{
						var ff = ownerForm.Items.Item("EnableFilt");
						var fb = ff.Specific as Button;
						if (fb.Caption == "Filtering")
							fb.Caption = "Disable filter";
						else
							fb.Caption = "Filtering";
					}
					// Clear runs only if every earlier step succeeded; any exception skips it and
					// is swallowed by the inner catch.
					FormDataHolder.Clear(form.UniqueID);
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

	}
}
