/*
 * Runs the inspector group form's data events. Before add, update and delete, it builds an
 * inspector group document from the form's current values and cancels the event through
 * SetBubbleEvent when a check fails or an exception is thrown. After a load, it writes document
 * data back onto the form and sets the form mode. Update is split across two calls: the
 * before-handler stores the form and document in the shared tempForm and tempUdo fields, and the
 * after-handler reuses them. Each handler releases its form reference as a COM object when it
 * finishes.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// A new document is filled from the form, then LoadToFormBeforeAdd runs on it. A false
        /// result cancels the add and puts the document's ErrorDescription into the translated
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes it. The
                // finally block always unfreezes and releases the form, even after an exception.
                form.Freeze(true);
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                                                                                                      new object[] { udo.ErrorDescription }));
                }
            }
            catch (Exception exc)
            {
                // Any exception also cancels the add, and it is recorded with the error handler as
                // well as shown in the bubble message.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exc.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Unlike add, this handler does not freeze the form and does not release it on success.
        /// tempForm and tempUdo must survive until OnFormDataUpdateAfter, which writes the document
        /// back and releases the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation
                                                                      .GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                                            new object[] { tempUdo.ErrorDescription }));
                    // The update is cancelled, so no after-handler work follows. The form is
                    // released here and tempForm is cleared.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message,
                                                                        true,
                                                                        exc);
                // This guard is needed because tempForm may still be null if reading CurrentForm
                // threw.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }
        /// <summary>
        /// This runs after the update, so errors here cannot cancel it. They are shown on the
        /// status bar and recorded instead.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both paths; it is the only unfreeze in the update
                // pair.
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exc.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The form is released on both paths, and tempForm is cleared so the next update
                // pair starts from a new form reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        /// <summary>
        /// Only CanDelete is checked. A false result cancels the deletion with a fixed translated
        /// message that carries no document error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete()) SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exc.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a record loads, the document reads the form and LoadToFormAfterLoad writes back
        /// onto it. Errors are displayed and recorded, but a load cannot be cancelled here.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is set to OK mode after loading. View mode is left
                // as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exc.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only forms whose FormTypeEx exactly matches the id in the EnableEvent attribute are
        /// handled. The string comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
