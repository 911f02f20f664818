/*
 * Handles data events for forms whose type is "DORBEFEN_InspectorGrp". Before an add, update or
 * delete, it builds an inspector group document object from the form's current contents and
 * refuses the action through SetBubbleEvent(false, translated message) when the object reports a
 * problem or an exception occurs. After a load, it writes the object's data back to the form. Add,
 * delete and load each finish within one call. Update spans two calls: OnFormDataUpdateBefore
 * stores the form and the object in the instance fields tempForm and tempUdo, and
 * OnFormDataUpdateAfter uses them and then clears tempForm, so the before call must come first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using PostSharp;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    internal partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler() : base()
        {
        }

        [PostSharp.Patterns.Diagnostics.Extreeme()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try so that the finally can unfreeze and release it
            // whether the add succeeds, is refused or throws.
            SAPbouiCOM.Form _Form = businessObjectInfo.CurrentForm;
            try
            {
                _Form.Freeze(true);
                // A new document object is created for every event and filled from the form;
                // LoadToFormBeforeAdd then decides whether the add may go on, and a false result
                // carries its reason in ErrorDescription.
                IInspectorGroup tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument(IInspectorGroup.ObjectType, ObjectTypes.otUserObjectDocument);
                ((UIUDOBean)tempUdo).LoadFromForm(_Form, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(_Form))
                {
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also refuses the add, putting the exception message into the same
                // translated text, and is passed on to the error handler.
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                _Form.Freeze(false);
                // After this release the form reference must not be used again in this method.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_Form);
            }
        }

        [PostSharp.Patterns.Diagnostics.Extreeme()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [PostSharp.Patterns.Diagnostics.Extreeme()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add path, the form and object go into instance fields rather than
                // locals so that OnFormDataUpdateAfter can reuse them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument(IInspectorGroup.ObjectType, ObjectTypes.otUserObjectDocument);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    // When the update is refused, the stored form is released and cleared at once;
                    // tempUdo keeps its object.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                // tempForm may already be null here, so it is released only while it is still set.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        [PostSharp.Patterns.Diagnostics.Extreeme()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the object prepared in OnFormDataUpdateBefore back to the stored form, so
            // both fields must have been set by that call.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Unlike add and delete, this path never sets Freeze(true), and it releases the
                // form COM object only in the finally; it relies on the instance fields staying
                // alive between the two update events.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Errors after the update go to the status bar rather than through SetBubbleEvent,
                // as in the load handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releasing and clearing tempForm on every path ends the two-call update cycle.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        [PostSharp.Patterns.Diagnostics.Extreeme()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _Form = businessObjectInfo.CurrentForm;
            try
            {
                _Form.Freeze(true);
                IInspectorGroup tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument(IInspectorGroup.ObjectType, ObjectTypes.otUserObjectDocument);
                ((UIUDOBean)tempUdo).LoadFromForm(_Form, true);
                // The delete path only asks CanDelete; the object is loaded from the form to
                // answer that question and nothing is written back.
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                _Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_Form);
            }
        }

        [PostSharp.Patterns.Diagnostics.Extreeme()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form _Form = businessObjectInfo.CurrentForm;
            try
            {
                _Form.Freeze(true);
                IInspectorGroup tempUdo = (IInspectorGroup)UdoFactoryClass.CreateDocument(IInspectorGroup.ObjectType, ObjectTypes.otUserObjectDocument);
                ((UIUDOBean)tempUdo).LoadFromForm(_Form, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(_Form);

                // A form in any mode other than view mode is set to OK mode, so a freshly loaded
                // record shows as unchanged; a form in view mode keeps that mode.
                if (_Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    _Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are shown on the status bar and no action is refused.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                _Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(_Form);
            }
        }

        [PostSharp.Patterns.Diagnostics.Extreeme()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly matches the string given to EnableEvent are
            // handled; the comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
