/*
 * Handles data events for forms whose FormTypeEx is exactly "DORBEFEN_InspectorGrp". Each handler
 * builds an inspector group document through the factory, fills it from the form, and then either
 * checks the add, update or delete or refreshes the form after a load. Before-events cancel the
 * action through SetBubbleEvent(false, message) when the check fails or anything throws, while
 * after-events can only report errors on the status bar. An update spans two calls that share the
 * tempForm and tempUdo fields. Every handler releases the form COM object.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form, loads its values into a new document, and cancels the add with the
        /// document's ErrorDescription when LoadToFormBeforeAdd returns false.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The same object is cast to IInspectorGroup, UIUDOBean and IUDOBean, so it must
                // implement all three. A failed cast throws and lands in the catch, which cancels
                // the add.
                IInspectorGroup udo = (IInspectorGroup)API.Core.Factory.UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.CodeStrings.TABLE_NAME, CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);

                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription));
            }
            catch (System.Exception Ex)
            {
                // Cancels the add and puts the exception text into the translated add-error
                // message, then registers the error.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                // Unfreezing comes before the release because it still needs the form object, and
                // the finally block runs on both success and failure.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done once an add has completed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields so that OnFormDataUpdateAfter can reuse
                // them. The after handler therefore depends on this handler having run first for
                // the same update, and the form is released here only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;

                // The document is kept in tempUdo so that OnFormDataUpdateAfter can write it back
                // to the same form.
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.CodeStrings.TABLE_NAME, CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // When the check fails, the update is cancelled and only the form field is
                // released and cleared. tempUdo keeps its value until the next update overwrites
                // it.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception Ex)
            {
                // The null check covers an exception thrown before the form was stored or after it
                // was already released and cleared above.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Copies the document prepared in the before handler back into tempForm and unfreezes it.
        /// This works only when OnFormDataUpdateBefore succeeded for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception Ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                // Clearing the field after the release keeps a stale COM reference from being
                // reused by the next update.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Cancels the delete with a fixed translated message, without any error description, when
        /// CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInspectorGroup udo = (IInspectorGroup)API.Core.Factory.UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.CodeStrings.TABLE_NAME, CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);

                if (!((IUDOBean)udo).CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception Ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form so that LoadToFormAfterLoad can set
        /// any values it derives.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IInspectorGroup udo = (IInspectorGroup)API.Core.Factory.UdoFactoryClass.CreateDocument(CylaLia.ProcessForce.API.CodeStrings.TABLE_NAME, CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);

                // Any mode other than view is reset to OK, so the record that was just loaded
                // appears unchanged. A form in view mode stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception Ex)
            {
                // The load has already happened, so the error is shown on the status bar instead
                // of cancelling the event.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses case-sensitive ordinal equality, so only this exact form type is handled.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp");
        }
    }
}
