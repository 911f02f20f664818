/*
 * Handles data events for the form whose type is "DORBEFEN_Defect", using a defect document built
 * from the form's current contents. Before an add, update or delete, the document checks the data,
 * and the event is cancelled through SetBubbleEvent with a translated message when a check fails
 * or throws. After an add, update or load, the handlers write state back to the form or clear its
 * user data sources. Most handlers freeze the form while they work and unfreeze it and release COM
 * objects in finally blocks, so cleanup happens even when an error occurs. HandleEvent limits all
 * of this to the one form type.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect;

[EnableEvent("DORBEFEN_Defect")]
internal partial class DefectDataEventHandler : ApplicationDataEvent
{
    public DefectDataEventHandler()
    {
    }

    /// <summary>
    /// Copies the form into a new defect document, then lets LoadToFormBeforeAdd validate and
    /// prepare it. A false result cancels the add and shows the document's ErrorDescription in the
    /// message.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        SAPbouiCOM.Form form = null;
        form = businessObjectInfo.CurrentForm;
        try
        {
            form.Freeze(true);
            IDefect oDefect = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
            (oDefect as UIUDOBean).LoadFromForm(form, true);
            if (!(oDefect as UIUDOBean).LoadToFormBeforeAdd(form))
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", oDefect.ErrorDescription));

        }
        catch (Exception exception)
        {
            // Any exception also cancels the add, so a partly prepared record is never saved, and
            // the error is registered as well as shown.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
            ExceptionHandler.RegisterError(exception.Message, true, exception);
        }
        finally
        {
            // Runs on success, on cancellation and on exceptions, so the form is never left frozen
            // and the COM reference taken from businessObjectInfo is always released.
            form.Freeze(false);
            Memory.ReleaseComObject(form);
        }
    }

    /// <summary>
    /// After a successful add, clears the four user data sources so their values do not carry over
    /// on the form.
    /// </summary>
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
        SAPbouiCOM.Form form = null;
        form = businessObjectInfo.CurrentForm;
        SAPbouiCOM.DataSource itemDataSource = form.DataSources;
        UserDataSources userDataSources = itemDataSource.UserDataSources;
        UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
        UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
        UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
        UserDataSource DfUseDs = userDataSources.Item("DfUseDs");

        try
        {
            form.Freeze(true);
            // ValueEx is set on each source inside a freeze, so the form redraws once rather than
            // four times.
            DfGrCodDs.ValueEx = "";
            DfGrNamDs.ValueEx = "";
            DfGrRmkDs.ValueEx = "";
            DfUseDs.ValueEx = "";
        }
        finally
        {
            form.Freeze(false);
            // Releases the COM wrappers in the reverse order they were obtained: the sources
            // first, then their collections, then the form.
            Memory.ReleaseComObject(DfUseDs);
            Memory.ReleaseComObject(DfGrRmkDs);
            Memory.ReleaseComObject(DfGrNamDs);
            Memory.ReleaseComObject(DfGrCodDs);
            Memory.ReleaseComObject(userDataSources);
            Memory.ReleaseComObject(itemDataSource);
            Memory.ReleaseComObject(form);
        }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        try
        {
            // tempForm and tempUdo carry state from this handler to OnFormDataUpdateAfter, so the
            // two must run in pairs on the same form. This handler never freezes the form and
            // releases tempForm only when it cancels the update; the After handler unfreezes and
            // releases it.
            tempForm = businessObjectInfo.CurrentForm;
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
            (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
            if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                Memory.ReleaseComObject(tempForm);
            }
        }
        catch (Exception exception)
        {
            // The exception path does the same as a failed check: it cancels the update and
            // releases tempForm, because no After handler follows a cancelled update.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
            ExceptionHandler.RegisterError(exception.Message, true, exception);
            Memory.ReleaseComObject(tempForm);
        }
    }

    /// <summary>
    /// Writes the document kept by OnFormDataUpdateBefore back to the form through LoadToForm, then
    /// unfreezes the form on both the success path and the error path.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
        try
        {
            (tempUdo as UIUDOBean).LoadToForm(tempForm);
            tempForm.Freeze(false);
        }
        catch (Exception exception)
        {
            tempForm.Freeze(false);
            // The update is already saved at this point, so an error is only shown on the status
            // bar and registered; nothing is cancelled.
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
            ExceptionHandler.RegisterError(exception.Message, true, exception);
        }
        finally
        {
            Memory.ReleaseComObject(tempForm);
            // Setting tempForm to null after release keeps a stale COM reference from reaching the
            // next update pair.
            tempForm = null;
        }
    }

    /// <summary>
    /// Cancels the delete when the defect document's CanDelete returns false. Otherwise it clears
    /// the four user data sources and lets the delete go ahead.
    /// </summary>
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
        SAPbouiCOM.Form form = null;
        form = businessObjectInfo.CurrentForm;
        try
        {
            form.Freeze(true);
            IDefect oDefect = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
            (oDefect as UIUDOBean).LoadFromForm(form, true);
            if (!oDefect.CanDelete())
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            else
            {
                SAPbouiCOM.DataSource itemDataSource = form.DataSources;
                UserDataSources userDataSources = itemDataSource.UserDataSources;
                UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
                UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
                UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
                UserDataSource DfUseDs = userDataSources.Item("DfUseDs");

                // This inner try/finally releases the data source wrappers on its own, while the
                // outer finally still unfreezes and releases the form.
                try
                {
                    DfGrCodDs.ValueEx = "";
                    DfGrNamDs.ValueEx = "";
                    DfGrRmkDs.ValueEx = "";
                    DfUseDs.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(DfUseDs);
                    Memory.ReleaseComObject(DfGrRmkDs);
                    Memory.ReleaseComObject(DfGrNamDs);
                    Memory.ReleaseComObject(DfGrCodDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(itemDataSource);
                }
            }
        }
        catch (Exception exception)
        {
            // An exception while checking or clearing cancels the delete, so the record survives
            // any failure in this handler.
            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
            ExceptionHandler.RegisterError(exception.Message, true, exception);
        }
        finally
        {
            form.Freeze(false);
            Memory.ReleaseComObject(form);
        }
    }

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
        SAPbouiCOM.Form form = null;
        form = businessObjectInfo.CurrentForm;
        try
        {
            form.Freeze(true);
            // Builds the document from the freshly loaded form, then LoadToFormAfterLoad writes
            // the derived values back to the form.
            IDefect oDefect = UdoFactoryClass.CreateDocument("", ObjectTypes.Defect);
            (oDefect as UIUDOBean).LoadFromForm(form, true);
            (oDefect as UIUDOBean).LoadToFormAfterLoad(form);
            // Resets the mode to OK after those writes, except when the form is in view mode,
            // which is left unchanged.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
                form.Mode = BoFormMode.fm_OK_MODE;
        }
        catch (Exception exception)
        {
            // Load errors cannot be cancelled, so they are only shown on the status bar and
            // registered.
            StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
            ExceptionHandler.RegisterError(exception.Message, true, exception);
        }
        finally
        {
            form.Freeze(false);
            Memory.ReleaseComObject(form);
        }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
        // Returns true only for an exact, case-sensitive match with the form type, so the handlers
        // above never run for other forms.
        return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
    }
}
