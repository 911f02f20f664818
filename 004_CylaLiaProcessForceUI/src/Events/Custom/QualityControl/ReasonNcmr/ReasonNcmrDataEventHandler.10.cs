/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_ReasonNcmr". Before add, update
 * and delete, it creates a ReasonNcmr document through UdoFactoryClass and fills it from the form.
 * The document then validates or prepares the form, and any failure cancels the event through
 * SetBubbleEvent with a translated message. After an add, and before an allowed delete, four user
 * data sources are cleared. Update spans two events: OnFormDataUpdateBefore stores the form and
 * document in the shared fields tempForm and tempUdo, and OnFormDataUpdateAfter uses them, so it
 * depends on the before handler having run. COM wrappers obtained from the form are released in
 * finally blocks.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler() : base() { }
        /// <summary>
        /// Validates a new record before it is saved; returning with the bubble event set to false
        /// stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptReasonNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // LoadToFormBeforeAdd returns false when the document rejects the data, and
                    // its ErrorDescription becomes part of the message shown while the add is
                    // cancelled.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add; the message is shown and the exception is
                    // registered with ExceptionHandler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing here in finally means the form is redrawn again whether
                    // validation passed, failed or threw.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // The outer catch rethrows unchanged, so failures outside the inner try, such as
                // reading CurrentForm, reach the caller.
                throw;
            }
        }
        /// <summary>
        /// After a successful add, sets the user data sources RnGrCodDs, RnGrNamDs, RnGrRmkDs and
        /// RnUseDs to empty strings.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSources DS = form.DataSources;
                UserDataSources userDS = DS.UserDataSources;
                UserDataSource RnGrCodDS = userDS.Item("RnGrCodDs");
                UserDataSource RnGrNamDS = userDS.Item("RnGrNamDs");
                UserDataSource RnGrRmkDS = userDS.Item("RnGrRmkDs");
                UserDataSource RnUseDS = userDS.Item("RnUseDs");

                try
                {
                    form.Freeze(true);

                    RnGrCodDS.ValueEx = "";
                    RnGrNamDS.ValueEx = "";
                    RnGrRmkDS.ValueEx = "";
                    RnUseDS.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // Wrappers are released in reverse order of acquisition, each item before the
                    // collection and the form last.
                    Memory.ReleaseComObject(RnUseDS);
                    Memory.ReleaseComObject(RnGrRmkDS);
                    Memory.ReleaseComObject(RnGrNamDS);
                    Memory.ReleaseComObject(RnGrCodDS);
                    Memory.ReleaseComObject(userDS);
                    Memory.ReleaseComObject(DS);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field so that OnFormDataUpdateAfter can write to the same
                // form after the update completes.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When the document rejects the data, the update is cancelled and the stored form
                // is released and cleared here, because the after handler does its own release.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                // On an exception the update is cancelled and the form is released only if it was
                // already taken, since the exception may occur before tempForm is assigned.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }
        /// <summary>
        /// Uses tempForm and tempUdo set by OnFormDataUpdateBefore and writes the document's state
        /// back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // An after event cannot be cancelled, so errors are only shown on the status bar
                // and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releasing and nulling tempForm in finally ensures that no form reference carries
                // over to the next update.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        /// <summary>
        /// Refuses the delete when the document reports that it cannot be deleted, and otherwise
        /// clears the four user data sources before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptReasonNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        // Returning here still runs the outer finally, so the form is unfrozen and
                        // released.
                        return;
                    }

                    // These data sources are cleared only once CanDelete has allowed the delete.
                    DataSources DS = form.DataSources;
                    UserDataSources userDS = DS.UserDataSources;
                    UserDataSource RnGrCodDS = userDS.Item("RnGrCodDs");
                    UserDataSource RnGrNamDS = userDS.Item("RnGrNamDs");
                    UserDataSource RnGrRmkDS = userDS.Item("RnGrRmkDs");
                    UserDataSource RnUseDS = userDS.Item("RnUseDs");

                    try
                    {
                        RnGrCodDS.ValueEx = "";
                        RnGrNamDS.ValueEx = "";
                        RnGrRmkDS.ValueEx = "";
                        RnUseDS.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(RnUseDS);
                        Memory.ReleaseComObject(RnGrRmkDS);
                        Memory.ReleaseComObject(RnGrNamDS);
                        Memory.ReleaseComObject(RnGrCodDS);
                        Memory.ReleaseComObject(userDS);
                        Memory.ReleaseComObject(DS);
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
        /// <summary>
        /// After a record is loaded, rebuilds the document from the form and lets it adjust the
        /// form through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {

                    form.Freeze(true);

                    IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptReasonNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                    // Forms not in view mode are set to OK mode, so that the adjustments made
                    // while loading do not leave the form marked as changed.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;


                }
                catch (Exception ex)
                {
                    // Load errors are reported without cancelling anything, because this runs
                    // after the load.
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
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the same id used in the EnableEvent attribute are
            // handled; any other form returns false.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
            return result;
        }
    }
}
