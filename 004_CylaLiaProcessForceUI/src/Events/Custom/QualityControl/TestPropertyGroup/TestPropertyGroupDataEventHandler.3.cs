/*
 * Validates and refreshes a test property group form around SAP Business One data events. Before
 * an add, update or delete, it builds a document object from the form's current values, and when
 * the object rejects the change it cancels the event through SetBubbleEvent with a translated
 * message. Update is split across two events: the before-update handler stores the form and object
 * in tempForm and tempUdo, and the after-update handler reuses them to write results back, so it
 * relies on the before step having run first. After a load, the form is refreshed from a new
 * object built from the loaded values. HandleEvent limits all of this to forms of type
 * DORBEFEN_TestPrpGrp.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.UDO;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraw while the object reads and writes form values, and the
                // finally block unfreezes even when validation throws.
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptTestPropertiesGroup);
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form, true);
                // A false result blocks the add and shows the object's ErrorDescription; if this
                // check passes without SetBubbleEvent, the add proceeds.
                if (!((udo as API.Core.UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                // An exception also cancels the add, so the add is not carried out after an error,
                // and the error is logged through RegisterError.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The release comes after Freeze(false) because the form must still be usable to
                // unfreeze it.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals so OnFormDataUpdateAfter can write
                // back through the same object once the save is done.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptTestPropertiesGroup);
                ((tempUdo as API.Core.UIUDOBean)).LoadFromForm(tempForm, true);
                if (!((tempUdo as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This relies on tempUdo and tempForm from the before-update handler; errors are only
            // shown on the status bar, because the update is not cancelled from this handler.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptTestPropertiesGroup);
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form, true);
                // CanDelete alone decides here, and a refusal shows a fixed message with no detail
                // from the object.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptTestPropertiesGroup);
                ((udo as API.Core.UIUDOBean)).LoadFromForm(form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Setting OK mode after a load keeps the freshly loaded values from counting as
                // unsaved changes, while a form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                // Load errors are only displayed, because this after-load handler does not cancel
                // the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A case-sensitive exact match on FormTypeEx decides whether the handlers above run
            // for a given form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
