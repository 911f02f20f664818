/*
 * Handles events for complaint forms in the SAP Business One UI. On activation, it passes focus to
 * a linked form when there is one. On resize, it first runs the shared restore helper and the
 * resizer, then lays out the complaint fields by hand. Each field is placed relative to a
 * reference field already on the form, and every COM object it fetches is released afterwards.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
	[EnableEvent("DORBEFEN_Complaint")]
	internal class ComplaintEventHandler : ApplicationItemEvent
	{
		public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			try
			{
				// ChildUID holds the UID of another form. An empty value means there is no such
				// form, and this form is left active.
				string valueEx = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildUID").ValueEx;
				if (!string.IsNullOrEmpty(valueEx))
				{
					// Bubbling is switched off and focus moves to the form named in ChildUID. Any
					// error, such as no form having that UID, is dropped by the empty catch.
					SetBubbleEvent(false);
					ConnectionHolder.Application.Forms.Item(valueEx).Select();
				}
			}
			catch
			{
			}
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				// When the restore helper asks for it, all layout is skipped. The outer finally
				// still releases the form.
				if (formRestoreAdjHelper.DisableEventAfterResize)
				{
					return;
				}
				formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
				if (form.Visible)
				{
					// The general resizer runs only for a visible form. The manual placement below
					// runs either way.
					formresizer.Resize(ref form);
				}
				Items items = form.Items;
				Item itemCodeLabel = items.Item("ItmCodLbl");
				Item itemCodeLink = items.Item("ItmCodLnk");
				Item itemCodeTextBox = items.Item("ItmCodTbx");
				Item reasonMatrix = items.Item("cplRsnMtx");
				Item itemNameTextBox = items.Item("ItmNamTbx");
				Item revisionLabel = items.Item("RevLbl");
				Item revisionTextBox = items.Item("RevTbx");
				Item transactionTypeLabel = items.Item("TrsTypLbl");
				Item transactionTypeCombo = items.Item("TrsTypCmb");
				Item documentNumberLabel = items.Item("DocNoLbl");
				Item documentNumberLink = items.Item("DocNoLnk");
				Item documentNumberTextBox = items.Item("DocNoTbx");
				Item requestDateTextBox = items.Item("ReqDatTbx");
				Item deliveryDateTextBox = items.Item("DelDatTbx");
				Item requestDateLabel = items.Item("ReqDatLbl");
				Item deliveryDateLabel = items.Item("DelDatLbl");
				try
				{
					reasonMatrix.Left = itemCodeLabel.Left;
					// The matrix starts at the item code label's left edge. It extends to the
					// right edge of the item code text box, plus the value
					// FormTools.UpdateByFontSize(70, 10) returns.
					reasonMatrix.Width = itemCodeTextBox.Left + itemCodeTextBox.Width + FormTools.UpdateByFontSize(70, 10) - reasonMatrix.Left;
					// Spacing is the gap between stacked rows. For example, code top 20, name top
					// 35 and name height 14 give a spacing of 1.
					int spacing = itemNameTextBox.Top - itemCodeTextBox.Top - itemNameTextBox.Height;
					transactionTypeLabel.Left = revisionLabel.Left;
					transactionTypeLabel.Width = revisionLabel.Width;
					transactionTypeLabel.Top = revisionLabel.Top + revisionLabel.Height + spacing;
					transactionTypeCombo.Left = revisionTextBox.Left;
					transactionTypeCombo.Width = revisionTextBox.Width;
					transactionTypeCombo.Top = revisionTextBox.Top + revisionTextBox.Height + spacing;
					documentNumberLabel.Left = revisionLabel.Left;
					documentNumberLabel.Width = revisionLabel.Width;
					// Document number sits two rows below revision. With revision top 20, height
					// 14 and spacing 1, its top is 20 + 15 × 2 = 50.
					documentNumberLabel.Top = revisionLabel.Top + (revisionLabel.Height + spacing) * 2;
					documentNumberTextBox.Left = revisionTextBox.Left;
					documentNumberTextBox.Width = revisionTextBox.Width;
					documentNumberTextBox.Top = revisionTextBox.Top + (revisionTextBox.Height + spacing) * 2;
					documentNumberLink.Left = itemCodeLink.Left;
					// The link is placed one pixel above its text box.
					documentNumberLink.Top = documentNumberTextBox.Top - 1;
					deliveryDateTextBox.Top = requestDateTextBox.Top + requestDateTextBox.Height + spacing;
					deliveryDateLabel.Top = requestDateLabel.Top + requestDateLabel.Height + spacing;
				}
				catch
				{
				}
				finally
				{
					// Releases run in finally, so each reference is freed even if placement
					// throws. The Items collection is released after the items taken from it.
					Memory.ReleaseComObject(itemCodeTextBox);
					Memory.ReleaseComObject(itemCodeLabel);
					Memory.ReleaseComObject(itemCodeLink);
					Memory.ReleaseComObject(documentNumberLink);
					Memory.ReleaseComObject(revisionLabel);
					Memory.ReleaseComObject(revisionTextBox);
					Memory.ReleaseComObject(transactionTypeLabel);
					Memory.ReleaseComObject(transactionTypeCombo);
					Memory.ReleaseComObject(documentNumberLabel);
					Memory.ReleaseComObject(documentNumberTextBox);
					Memory.ReleaseComObject(itemNameTextBox);
					Memory.ReleaseComObject(reasonMatrix);
					Memory.ReleaseComObject(requestDateTextBox);
					Memory.ReleaseComObject(deliveryDateTextBox);
					Memory.ReleaseComObject(requestDateLabel);
					Memory.ReleaseComObject(deliveryDateLabel);
					Memory.ReleaseComObject(items);
				}
			}
			finally
			{
				Memory.ReleaseComObject(form);
			}
		}
	}
}
