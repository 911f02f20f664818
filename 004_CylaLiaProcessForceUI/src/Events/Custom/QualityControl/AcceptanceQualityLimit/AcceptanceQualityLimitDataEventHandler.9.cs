/*
 * Runs the acceptance quality limit document's checks and form updates on SAP Business One data
 * events for one form type. Each handler gets a document from the factory, fills it from the form,
 * and asks it to validate or adjust the form. A failed result or any exception cancels the event
 * with a translated message and logs the exception. Updates span two calls: the before handler
 * stores the form and document in fields, and the after handler reuses them. HandleEvent limits
 * handling to the form type named in the attribute.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using System.Runtime.CompilerServices;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events.Checks;
using CylaLia.ProcessForce.UI.Tools;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
	[EnableEvent("DORBEFEN_AccQualLmt")]
	class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
	{
        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter, so the after handler
        /// relies on the before handler having run first for the same update.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        private IAcceptanceQualityLimit tempUdo;

		public AcceptanceQualityLimitDataEventHandler ()
		{
		}

		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				// A new document is built on every event, so no document state carries over
				// between add, delete and load.
				IAcceptanceQualityLimit document = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
				document.LoadFromForm(currentForm, true);
				// A false result cancels the add, and the document's ErrorDescription is put into
				// the message.
				if (!document.LoadToFormBeforeAdd(currentForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[]
							{
								document.ErrorDescription
							}));
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[]
						{
							ex.Message
						}));
				// The exception is logged after the add is cancelled.
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Runs on every path, so the form is unfrozen and its COM reference released even
				// when the add is cancelled.
				currentForm.Freeze(false);
				Memory.ReleaseComObject(currentForm);
			}
		}

		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				tempForm = businessObjectInfo.CurrentForm;
				// The document is kept in a field so the after handler can write it back to the
				// form.
				tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit;
				tempUdo.LoadFromForm(tempForm, true);
				if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
							{
								tempUdo.ErrorDescription
							}));
					// On a failed check the form is released here; on success it stays held until
					// OnFormDataUpdateAfter releases it.
					Memory.ReleaseComObject(tempForm);
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
						{
							ex.Message
						}));
				Memory.ReleaseComObject(tempForm);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}

		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Writes the document stored by the before handler back to the saved form.
				tempUdo.LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
					{
						ex.Message
					});
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Releases the form reference taken in OnFormDataUpdateBefore.
				Memory.ReleaseComObject(tempForm);
			}
		}

		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				IAcceptanceQualityLimit document = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
				document.LoadFromForm(currentForm, true);
				// A false CanDelete blocks the deletion with a fixed message that gives no further
				// detail.
				if (!document.CanDelete())
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[]
						{
							ex.Message
						}));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				currentForm.Freeze(false);
				Memory.ReleaseComObject(currentForm);
			}
		}

		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			Form currentForm = businessObjectInfo.CurrentForm;
			try
			{
				currentForm.Freeze(true);
				IAcceptanceQualityLimit document = (IAcceptanceQualityLimit)UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
				document.LoadFromForm(currentForm, true);
				document.LoadToFormAfterLoad(currentForm);
				// Unless the form is in view mode, it is set to OK mode after the document writes
				// to it.
				if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
					currentForm.Mode = BoFormMode.fm_OK_MODE;
			}
			catch (Exception ex)
			{
				// An error is only shown in the status bar, because the load has already happened.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[]
					{
						ex.Message
					});
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				currentForm.Freeze(false);
				Memory.ReleaseComObject(currentForm);
			}
		}

		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			// The match is exact, so other form types never reach these handlers.
			return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
		}
	}
}
