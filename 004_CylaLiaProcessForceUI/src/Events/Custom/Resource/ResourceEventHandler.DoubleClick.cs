/*
 * Handles double-clicks on the file-path column of the resource form's attachment matrix, and
 * moves labels after a resize. The before-event loads the form into a resource document and sets
 * the static ResourceForm.IsFileDialogDisplayed flag only when the clicked row has no path. The
 * after-event consumes that flag, rewrites any path now present, switches the form to update mode
 * and writes the document back to the form.
 */
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.Resource;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Specification;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.Queries;
using CylaLia.ProcessForce.API.Documents.Resource;
namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
	internal partial class ResourceEventHandler : ApplicationItemEvent
	{
		public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "rscAttMtx" && itemEvent.ColUID == "fpathCol")
			{
				Form currentForm = itemEvent.CurrentForm;
				IResource resource;
				try
				{
					currentForm.Freeze(true);
					resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fsResource_AR);
					((object)resource as UIUDOBean).LoadFromForm(currentForm, true);
					resource.Attachments.SetCurrentLine(itemEvent.Row - 1);
					if (!string.IsNullOrEmpty(resource.Attachments.U_FullPath))
					{
						((object)resource as UIUDOBean).LoadToForm(currentForm);
						// A row that already has a path returns without setting the flag, and the
						// finally block still unfreezes the form.
						return;
					}
					ResourceForm.IsFileDialogDisplayed = true;
				}
				finally
				{
					currentForm.Freeze(false);
				}
			}
		}

		public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "rscAttMtx" && itemEvent.ColUID == "fpathCol")
			{
				Form currentForm = itemEvent.CurrentForm;
				IResource resource;
				try
				{
					currentForm.Freeze(true);
					resource = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.fsResource_AR);
					((object)resource as UIUDOBean).LoadFromForm(currentForm, true);
					// Only the before-event sets this flag, for an empty row; clearing it here
					// stops a later double-click from reusing it.
					if (ResourceForm.IsFileDialogDisplayed)
					{
						ResourceForm.IsFileDialogDisplayed = false;
						resource.Attachments.SetCurrentLine(itemEvent.Row - 1);
						if (!string.IsNullOrEmpty(resource.Attachments.U_FullPath))
						{
							string u_FullPath = resource.Attachments.U_FullPath;
							resource.Attachments.U_FullPath = "";
							resource.Attachments.U_FullPath = u_FullPath;
							currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
						}
					}
					else
					{
						resource.Attachments.SetCurrentLine(itemEvent.Row - 1);
					}
					((object)resource as UIUDOBean).LoadToForm(currentForm);
				}
				finally
				{
					currentForm.Freeze(false);
				}
			}
		}

		public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// Skips all repositioning while the restore helper has post-resize handling disabled.
			if (formRestoreAdjHelper.DisableEventAfterResize)
			{
				return;
			}
			Form currentForm = itemEvent.CurrentForm;
			formRestoreAdjHelper.OnFormResize(currentForm, ref itemEvent);
			formresizer.Resize(ref currentForm);
			Items items = currentForm.Items;
			Item item = items.Item("DisRuleLbl");
			Item item2 = items.Item("Dim1Lbl");
			Item item3 = items.Item("Dim2Lbl");
			Item item4 = items.Item("WarningLbl");
			try
			{
				currentForm.Freeze(true);
				// Places DisRuleLbl above Dim1Lbl with the gap found between Dim1Lbl and Dim2Lbl,
				// using Dim1Lbl's height: tops 100 and 120 with height 15 give gap 5 and top 80.
				int labelGap = item3.Top - item2.Top - item2.Height;
				item.Top = item2.Top - item2.Height - labelGap;
				item4.Left = 10;
			}
			finally
			{
				currentForm.Freeze(false);
				// Releases each item's COM wrapper and the collection even if positioning throws.
				Memory.ReleaseComObject(item4);
				Memory.ReleaseComObject(item);
				Memory.ReleaseComObject(item2);
				Memory.ReleaseComObject(item3);
				Memory.ReleaseComObject(items);
			}
		}
	}
}
