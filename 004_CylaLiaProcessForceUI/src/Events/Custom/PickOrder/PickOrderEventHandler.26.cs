/*
 * Handles item events for the pick order form. After a changed, watched item is validated, it
 * loads the form into a pick order document, recalculates the edited row's picked quantity and bin
 * allocations, distribution-rule cells or warehouse quantities, and writes the document back while
 * the form is frozen. Closing a form drops its key from a static dictionary on PickOrderForm.
 * Resizing runs the restore adjustment helper, then resizes the form if it is visible.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Paths;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
	[EnableEvent("DORBEFEN_PickOrder")]
	[ExtreemeLogging()]
	internal class PickOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
				{
					var form = itemEvent.CurrentForm;
					// Find mode is skipped because the form then holds search criteria, not a
					// document to recalculate.
					if (form.Mode == BoFormMode.fm_FIND_MODE)
						return;
					var document = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder) as CylaLia.ProcessForce.API.Documents.PickOrder.IPickOrder; ;
					try
					{
						form.Freeze(true);
						(document as UIUDOBean).LoadFromForm(form);
						if (itemEvent.ColUID == "rqIPiQCol")
						{
							document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
							var qty = document.RequiredItems.U_PickedQty;
							// Assigning -1 before restoring the read quantity makes the second
							// assignment differ from the current value, so it is a real change.
							document.RequiredItems.U_PickedQty = -1;
							document.RequiredItems.U_PickedQty = qty;

							(document.RequiredItems as API.Documents.PickOrder.PickOrderRequiredItems).SetBinAllocations();
						}
						else if (itemEvent.ItemUID.Equals("porRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
						{
							var matrixForm = application.Forms.Item(itemEvent.FormUID);
							CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(API.Core.ObjectTypes.PickOrder, "porRqIMtx", itemEvent.Row, matrixForm);
						}
						else if (itemEvent.ColUID.Equals("rqISWCCol"))
						{
							document.RequiredItems.SetCurrentLine(itemEvent.Row - 1);
							(document.RequiredItems as API.Documents.PickOrder.PickOrderRequiredItems).SetWhsQty();
						}
						(document as UIUDOBean).LoadToForm(form);
					}
					catch (Exception ex)
					{
						// Errors are shown on the status bar and not rethrown.
						application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					}
					finally
					{
						// Unfreezing in finally keeps the form from staying frozen when loading or
						// recalculation throws.
						form.Freeze(false);
					}
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// Removing the closed form's key keeps the static dictionary from holding entries
				// for closed forms.
				if (PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(FormUID))
					PickOrderForm.FirstSwitchOfAddModeState.Remove(FormUID);
			}
			catch (System.Exception)
			{
				throw;
			}
		}
		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				if (formRestoreAdjHelper.DisableEventAfterResize)
					return;
				var form = itemEvent.CurrentForm;
				formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
				// Hidden forms skip the resizer.
				if (form.Visible)
					formresizer.Resize(ref form);
			}
			catch (System.Exception)
			{
				throw;
			}
		}
	}
}
