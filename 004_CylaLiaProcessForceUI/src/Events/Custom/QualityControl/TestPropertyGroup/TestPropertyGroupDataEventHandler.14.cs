/*
 * Checks and syncs Test Property Group forms around SAP Business One add, update, delete and load
 * events. Each handler builds a new Test Property Group document from the factory and fills it
 * from the open form. It then lets the document validate or refill the form. A failed check or
 * exception in a "before" handler calls SetBubbleEvent(false, …) with a translated message.
 * Update-before stores the form and document in the fields tempForm and tempUdo, and update-after
 * reads them back, so the two must run in that order on the same instance.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup;

[EnableEvent("DORBEFEN_TestPrpGrp")]
internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
{
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        // The form is read before the try block so the finally block can still unfreeze and
        // release it when loading throws.
        var form = businessObjectInfo.CurrentForm;
        try
        {
            form.Freeze(true);
            ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
            (tempUdo as UIUDOBean).LoadFromForm(form, true);
            // A false result means the document rejected the add, and its ErrorDescription becomes
            // part of the translated message.
            if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
        }
        catch (Exception exception)
        {
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
            // The message goes to the user through SetBubbleEvent, and the full exception is also
            // logged.
            ExceptionHandler.RegisterError(exception.Message, true, exception);
        }
        finally
        {
            // Unfreezing comes first because the form must still be usable for that call before
            // its COM reference is released.
            form.Freeze(false);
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
            // Fields rather than locals are used so OnFormDataUpdateAfter can refill the same form
            // from the same document after the save. Unlike add, this path does not freeze the
            // form.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
            (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
            if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
        }
        catch (Exception exception)
        {
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
            ExceptionHandler.RegisterError(exception.Message, true, exception);
        }
    }

    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
        // This relies on tempUdo and tempForm set by the preceding update-before. Since the save
        // has already happened, a failure here is only shown on the status bar and nothing is
        // cancelled.
        try
        {
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
        }
        catch (Exception exception) { StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message); }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        var form = businessObjectInfo.CurrentForm;
        try
        {
            form.Freeze(true);
            ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
            (udo as UIUDOBean).LoadFromForm(form, true);
            // A document that refuses deletion blocks it with a fixed message, without the
            // document's ErrorDescription.
            if (!udo.CanDelete())
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
        }
        catch (Exception exception)
        {
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
            ExceptionHandler.RegisterError(exception.Message, true, exception);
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
            ITestPropertyGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyGroup);
            (udo as UIUDOBean).LoadFromForm(form, true);
            (udo as UIUDOBean).LoadToFormAfterLoad(form);
            // After the loaded data is pushed into the form, any mode other than view is reset to
            // OK mode, so the record shows as unchanged. View mode is left as it is.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }
        catch (Exception exception) { StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message); }
        finally { form.Freeze(false); }
    }

    /// <summary>
    /// Only events from the form type "DORBEFEN_TestPrpGrp" are taken by this handler.
    /// </summary>
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    { return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp"; }
}
