/*
 * Handles the data events of the DORBEFEN_Wordbook form by building a wordbook document from the
 * factory, filling it from the form and letting it check or refresh the form's data. The add,
 * update and delete "before" handlers cancel the operation when the document rejects the data or
 * an exception occurs: they show a status-bar error and call SetBubbleEvent(false). The fields
 * tempForm and tempUdo carry the form and document from the update-before handler to the
 * update-after handler, so the after handler relies on the before handler having run first. The
 * load-after handler rewrites the form from a freshly loaded document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Wordbook;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook

{
	[EnableEvent("DORBEFEN_Wordbook")]
	partial class WordbookDataEventHandler : ApplicationDataEvent
	{
		public WordbookDataEventHandler() : base()
		{
		}
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form currentForm;
			try
			{
				currentForm = businessObjectInfo.CurrentForm;

				try
				{
					// Freezing suspends redraw while the document reads and writes form fields,
					// and the finally block unfreezes the form even when loading or validation
					// throws.
					currentForm.Freeze(true);

					var currentUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWDB) as IWordbook;

					(currentUdo as UIUDOBean).LoadFromForm(currentForm);
					// A false result means the document rejected the data, and its
					// ErrorDescription becomes the status-bar message.
					if (!(currentUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
					{

						StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", currentUdo.ErrorDescription);
						SetBubbleEvent(false);
					}

				}
				catch (Exception e)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_AddError", e.Message);
					SetBubbleEvent(false);
				}
				finally
				{
					currentForm.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// These are stored in fields rather than locals so that OnFormDataUpdateAfter can
				// write back through the same document instance to the same form.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWDB) as IWordbook);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", tempUdo.ErrorDescription);
					SetBubbleEvent(false);
				}
			}
			catch (Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
				SetBubbleEvent(false);
			}
		}

		/// <summary>
		/// No SetBubbleEvent(false) is called here, so a failure is only displayed.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
			}
			catch (Exception e)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_UpdateError", e.Message);
			}
		}
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form currentForm;
			try
			{
				currentForm = businessObjectInfo.CurrentForm;

				try
				{
					currentForm.Freeze(true);

					var currentUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWDB) as IWordbook;

					(currentUdo as UIUDOBean).LoadFromForm(currentForm);
					// The document decides whether deletion is allowed, and a false result vetoes
					// the delete.
					if (!currentUdo.CanDelete())
					{

						StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", currentUdo.ErrorDescription);
						SetBubbleEvent(false);
					}

				}
				catch (Exception e)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_DeleteError", e.Message);
					SetBubbleEvent(false);
				}
				finally
				{
					currentForm.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form currentForm;
			try
			{
				currentForm = businessObjectInfo.CurrentForm;

				try
				{
					currentForm.Freeze(true);

					var currentUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OWDB) as IWordbook;

					(currentUdo as UIUDOBean).LoadFromForm(currentForm);
					(currentUdo as UIUDOBean).LoadToForm(currentForm);
					// Writing values through LoadToForm can mark the form as edited, so any mode
					// other than view mode is reset to OK mode.
					if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
						currentForm.Mode = BoFormMode.fm_OK_MODE;

				}
				catch (Exception e)
				{
					// Load errors are only reported, and the event is not cancelled.
					StatusBarTools.DisplayErrorMessage("DORBEFEN_Wordbook_LoadError", e.Message);

				}
				finally
				{
					currentForm.Freeze(false);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// Only events from the DORBEFEN_Wordbook form type are handled here.
			var result = businessObjectInfo.FormTypeEx == "DORBEFEN_Wordbook";
			return result;
		}
	}
}
