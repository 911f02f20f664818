/*
 * Handles the data events of the inspector group form: before add, before and after update, before
 * delete and after load. Each handler builds an inspector group document through UdoFactoryClass,
 * fills it from the form with LoadFromForm, and then runs the document's check or write-back step
 * for that event. A failure in a Before handler is reported through SetBubbleEvent(false, ...)
 * with a translated message. Failures in After handlers go to the status bar instead. HandleEvent
 * limits all of this to one form type.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup;

[EnableEvent("DORBEFEN_InspectorGrp")]
[Log]
partial class InspectorGroupDataEventHandler : ApplicationDataEvent
{
    /// <summary>
    /// The form is unfrozen and its COM reference released in finally, so every path, including the
    /// exception path, ends with the form redrawn and released.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        var formUid = businessObjectInfo.CurrentForm;
        try
        {
            formUid.Freeze(true);

            // This local tempUdo hides the field of the same name, so an add never touches the
            // document kept between the update handlers.
            IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
            ((UIUDOBean)tempUdo).LoadFromForm(formUid);
            // A false result from LoadToFormBeforeAdd passes the document's ErrorDescription into
            // the add error message.
            if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(formUid))
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
        }
        catch (Exception ex)
        {
            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
            // Exceptions are reported through the same SetBubbleEvent path as a refused add and
            // are also registered with ExceptionHandler.
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
            formUid.Freeze(false);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formUid);
        }
    }

    /// <summary>
    /// Nothing is done after a successful add.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }


    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        try
        {
            // The update pair shares state through tempForm and tempUdo, so the After handler
            // depends on this Before handler having run first for the same form. Unlike add and
            // delete, this handler neither freezes the form nor releases it unless the update is
            // cancelled, because the After handler still uses it.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
            ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
            // On refusal, tempForm is released and cleared at once rather than kept for the After
            // handler.
            if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        catch (Exception ex)
        {
            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            // This guards against tempForm being null, for example when it was already cleared or
            // when reading CurrentForm threw before it was reassigned.
            if (tempForm != null)
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
    }

    /// <summary>
    /// Writes the document prepared by OnFormDataUpdateBefore back into the same form. The finally
    /// block then releases and clears tempForm, so each update pair starts without a form left over
    /// from the last one.
    /// </summary>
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
            // An After handler reports errors on the status bar rather than through
            // SetBubbleEvent.
            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            tempForm = null;
        }

    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        var formUid = businessObjectInfo.CurrentForm;
        try
        {
            formUid.Freeze(true);
            IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
            ((UIUDOBean)tempUdo).LoadFromForm(formUid);
            // When CanDelete returns false, the delete is refused with a fixed message that
            // carries no document error text.
            if (!tempUdo.CanDelete())
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
        }
        catch (Exception ex)
        {
            SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
            formUid.Freeze(false);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formUid);
        }
    }

    /// <summary>
    /// Refreshes form fields from the loaded record through LoadToFormAfterLoad, freezing the form
    /// during the work and releasing it in finally as the add handler does.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
        var formUid = businessObjectInfo.CurrentForm;
        try
        {
            formUid.Freeze(true);
            IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
            ((UIUDOBean)tempUdo).LoadFromForm(formUid);
            ((UIUDOBean)tempUdo).LoadToFormAfterLoad(formUid);
            // A form opened in view mode keeps that mode; any other mode is set to OK mode after
            // loading.
            if (formUid.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
            {
                formUid.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
        }
        catch (Exception ex)
        {
            CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
        }
        finally
        {
            formUid.Freeze(false);
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formUid);
        }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
        // The comparison is exact and case-sensitive, so only a form type equal to the name in the
        // EnableEvent attribute is handled.
        return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
    }

}
