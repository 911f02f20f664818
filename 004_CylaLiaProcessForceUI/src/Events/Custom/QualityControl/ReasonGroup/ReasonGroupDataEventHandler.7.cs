/*
 * Runs checks and follow-up steps around add, update, delete and load events on forms whose type
 * is "DORBEFEN_ReasonGrp", which HandleEvent picks out. Each handler builds a reason group
 * document from the form's current values. Its LoadToForm step then either vets the action or
 * writes results back to the form. A before-handler stops an action by calling SetBubbleEvent with
 * false and a translated message. Update is split in two: OnFormDataUpdateBefore keeps the form
 * and document in fields, and OnFormDataUpdateAfter must follow it to reuse and then release them.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
	[EnableEvent("DORBEFEN_ReasonGrp")]
    class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter, so they hold state for
        /// a single update at a time.
        /// </summary>
        IReasonGroup tempUdo;
        SAPbouiCOM.Form tempForm;

        public ReasonGroupDataEventHandler()
        {
        }

		[Log]
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				SAPbouiCOM.Form form;
				form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					// The form is frozen first so the reads and writes back to it are not redrawn
					// step by step.
					IReasonGroup udoDocument = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
					((UIUDOBean)udoDocument).LoadFromForm(form, true);
					if (!((UIUDOBean)udoDocument).LoadToFormBeforeAdd(form))
					{
						// Passing false cancels the add, and the message carries the document's
						// own ErrorDescription.
						SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udoDocument).ErrorDescription));
					}
				}
				catch (Exception ex)
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					// Runs on success, on a failed check and on an exception, so the form is never
					// left frozen or held.
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}

			}
			catch (Exception)
			{
				throw;
			}
		}

		[Log]
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
		}

		[Log]
		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The form is kept here rather than released, because OnFormDataUpdateAfter writes
				// the document back to the same form.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
				((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
				if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
					// The update is cancelled, so the form is released now and the field cleared.
					Memory.ReleaseComObject(tempForm);
					tempForm = null;
				}
			}
			catch (Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
				if (tempForm != null)
				{
					Memory.ReleaseComObject(tempForm);
					tempForm = null;
				}
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
		}

		[Log]
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				((UIUDOBean)tempUdo).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// Clearing the field after release means the next update always starts with a
				// fresh form and document.
				Memory.ReleaseComObject(tempForm);
				tempForm = null;
			}
		}

		[Log]
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				SAPbouiCOM.Form form;
				form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					IReasonGroup udoDocument = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
					((UIUDOBean)udoDocument).LoadFromForm(form, true);
					if (!((IUDOBean)udoDocument).CanDelete())
					{
						SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
						// The return leaves the try block, but the finally below still unfreezes
						// and releases the form.
						return;
					}
				}
				catch (Exception ex)
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}
				
			}
			catch (Exception)
			{
				throw;
			}
		}

		[Log]
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				SAPbouiCOM.Form form;
				form = businessObjectInfo.CurrentForm;
				try
				{
					form.Freeze(true);
					IReasonGroup udoDocument = (IReasonGroup)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
					((UIUDOBean)udoDocument).LoadFromForm(form, true);
					((UIUDOBean)udoDocument).LoadToFormAfterLoad(form);
					// After a load, the form goes to OK mode unless it is in view mode, which is
					// left as it is.
					if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
					{
						form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
					}
				}
				catch (Exception ex)
				{
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
					ExceptionHandler.RegisterError(ex.Message, true, ex);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}
				
			}
			catch (Exception)
			{
				throw;
			}
		}

		[Log]
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// Returns false for any other form type, so these handlers are skipped for it.
				return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
			}
			catch (Exception)
			{
				throw;
			}
		}

    }
}
