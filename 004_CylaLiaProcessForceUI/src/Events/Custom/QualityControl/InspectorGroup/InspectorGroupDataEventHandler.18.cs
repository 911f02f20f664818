/*
 * Runs the add, update, delete and load data events of the form whose type is
 * "DORBEFEN_InspectorGrp". Each handler builds a fresh inspector group document from the form's
 * current values and lets that document check or reload the form. A failed check in a before-event
 * cancels the action with a translated message through SetBubbleEvent(false, ...). The update pair
 * shares tempForm and tempUdo, so the after-handler depends on the before-handler of the same
 * update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core.EventHandlers;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
	[EnableEvent("DORBEFEN_InspectorGrp")]
	partial class InspectorGroupDataEventHandler : ApplicationDataEvent
	{
		public InspectorGroupDataEventHandler() : base()
		{
		}

		/// <summary>
		/// Freezes the form so it does not redraw while the document reads from it and writes back
		/// to it. A false result from LoadToFormBeforeAdd cancels the add and shows the document's
		/// ErrorDescription.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);

				IInspectorGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_QualityCtrlInspectorGroup);
				(udo as UIUDOBean).LoadFromForm(form);

				if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
			catch (System.Exception ex)
			{
				// An exception also cancels the add, so a half-validated record is not saved, and
				// it is also registered with the exception handler.
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				// On every path the form is unfrozen and its COM reference from CurrentForm is
				// released.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}

		}

		/// <summary>
		/// Nothing is reloaded after an add.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
		{

		}

		public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				// The form and document are kept in fields rather than locals because
				// OnFormDataUpdateAfter reuses this same form and document to refresh the screen,
				// so this handler releases the form only when the update is cancelled.
				tempForm = businessObjectInfo.CurrentForm;
				tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_QualityCtrlInspectorGroup);
				(tempUdo as UIUDOBean).LoadFromForm(tempForm);

				// If the check fails, the update is cancelled and the held form is released,
				// leaving tempForm null.
				if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
				{
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
					tempForm = null;
				}
			}
			catch (System.Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
				// tempForm can still be null here if reading CurrentForm threw before the field
				// was set.
				if (tempForm != null)
				{
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
					tempForm = null;
				}
			}
		}

		/// <summary>
		/// Writes the document kept by OnFormDataUpdateBefore back into the same form, so the
		/// screen shows the values the document produced.
		/// </summary>
		public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			try
			{
				(tempUdo as UIUDOBean).LoadToForm(tempForm);
				tempForm.Freeze(false);
			}
			catch (System.Exception ex)
			{
				tempForm.Freeze(false);
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				// The form is always released and tempForm cleared, so the next update starts
				// without a held form.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
				tempForm = null;
			}
		}

		/// <summary>
		/// The delete is cancelled when the document's CanDelete returns false. Any exception
		/// cancels it as well.
		/// </summary>
		public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);

				IInspectorGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_QualityCtrlInspectorGroup);
				(udo as UIUDOBean).LoadFromForm(form);

				if (!udo.CanDelete())
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
			}
			catch (System.Exception ex)
			{
				SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Pushes the loaded record through the document so it can fill or adjust the form after
		/// the load.
		/// </summary>
		public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
		{
			var form = businessObjectInfo.CurrentForm;

			try
			{
				form.Freeze(true);

				IInspectorGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_QualityCtrlInspectorGroup);
				(udo as UIUDOBean).LoadFromForm(form);

				(udo as UIUDOBean).LoadToFormAfterLoad(form);
				// For example, an editable form becomes OK mode, so the freshly loaded record is
				// not treated as changed, while a view-mode form keeps view mode.
				if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
					form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
			}
			catch (System.Exception ex)
			{
				// This is an after-event, so errors are only shown on the status bar and nothing
				// is cancelled.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}

		}

		/// <summary>
		/// Accepts only events whose form type matches the string given in the EnableEvent
		/// attribute.
		/// </summary>
		public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
		{
			return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
		}
	}
}
