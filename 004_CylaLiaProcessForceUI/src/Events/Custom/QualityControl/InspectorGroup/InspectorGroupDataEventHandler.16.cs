/*
 * Runs the data events of the inspector group form, and only for forms whose FormTypeEx matches
 * the id in HandleEvent. Before an add, update or delete, each handler builds a new inspector
 * group document from the form's values and lets that document check the change. A failed check or
 * an exception sets the bubble event to false with a translated message, which cancels the action.
 * An update spans two calls: the before handler keeps the form and document in tempForm and
 * tempUdo, and the after handler writes the document back and releases the form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [Log]
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// LoadToFormBeforeAdd makes the decision here. If it returns false, its ErrorDescription
        /// becomes the argument of the translated add error, and the add is refused.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // The form is frozen while the document reads it. The finally block unfreezes and
                // releases the COM form on every path, including failures.
                form.Freeze(true);
                IInspectorGroup inspectorGroup = (IInspectorGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)inspectorGroup).LoadFromForm(form, true);
                if (!((UIUDOBean)inspectorGroup).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[]
                    {
                    ((IUDOBean)inspectorGroup).ErrorDescription
                    }));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[]
                {
                ex.Message
                }));
                // RegisterError is called after the bubble event is set, so the log and the user
                // see the same exception message.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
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

        /// <summary>
        /// Locals are not used here, unlike in the add handler, because OnFormDataUpdateAfter
        /// reuses tempForm and tempUdo. When the check passes, the form stays held until that
        /// handler releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = (IInspectorGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
                    {
                    ((IUDOBean)tempUdo).ErrorDescription
                    }));
                    // A cancelled update gets no after call, so the form must be released and
                    // cleared here.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
                {
                ex.Message
                }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // tempForm is still null if the exception was thrown before it was assigned.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// This depends on the before handler having filled tempForm and tempUdo for the same
        /// update; LoadToForm copies the document's values onto the form. The update has already
        /// been saved, so errors can only be shown on the status bar and logged, not used to
        /// cancel.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
                // The finally block still runs after this return, so the form is released and
                // tempForm is reset to null for the next update.
                return;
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
                // Reached on both the success and error paths, so tempForm never carries over
                // between updates.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// The delete is refused when the document's CanDelete returns false, and this refusal has
        /// its own quality control message. Exceptions get the generic delete error instead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IInspectorGroup inspectorGroup = (IInspectorGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)inspectorGroup).LoadFromForm(form, true);
                if (!((IUDOBean)inspectorGroup).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // The return does not skip the finally block, so the form is still unfrozen
                    // and released.
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[]
                {
                ex.Message
                }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and LoadToFormAfterLoad
        /// writes its values back. The form is then set to OK mode so it shows as unchanged, unless
        /// it is in view mode, which is kept.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IInspectorGroup inspectorGroup = (IInspectorGroup)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.oInspectorGroup);
                ((UIUDOBean)inspectorGroup).LoadFromForm(form, true);
                ((UIUDOBean)inspectorGroup).LoadToFormAfterLoad(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown on the status bar and logged; no bubble event is set.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[]
                {
                ex.Message
                });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Every handler above runs only when this returns true; the string is the same id given to
        /// EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
