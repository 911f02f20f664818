/*
 * Handles the data events of SAP Business One forms whose type is "DORBEFEN_Reason". Each handler
 * builds a fresh Reason document through UdoFactoryClass, fills it from the form and lets it
 * validate or write back. A failure in a before-event cancels the action through SetBubbleEvent
 * with a translated message and is passed to ExceptionHandler. An update spans two events:
 * OnFormDataUpdateBefore keeps the form and document in the shared fields tempForm and tempUdo,
 * and OnFormDataUpdateAfter consumes and clears them, so that order is required. Each COM object
 * taken here is released in a finally block, after the form is unfrozen.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Reason;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Reason
{
    [EnableEvent("DORBEFEN_Reason")]
    internal class ReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Adds no setup of its own; all behaviour comes from the overrides below and the
        /// ApplicationDataEvent base.
        /// </summary>
        public ReasonDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from repainting while the document reads and rewrites
                // its fields; the finally block always undoes it.
                form.Freeze(true);
                IReason reason = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (reason as UIUDOBean).LoadFromForm(form, true);
                // When the document rejects the add, the add is cancelled and the document's
                // ErrorDescription becomes part of the message.
                if (!((UIUDOBean)reason).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)reason).ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so the add goes ahead only when validation
                // finishes without an error.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form is unfrozen before its reference is released, because Freeze cannot be
                // called once the reference is gone.
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSources dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            // These four user data sources are not part of the saved record, so they are looked up
            // by their IDs to be reset once the add succeeds.
            UserDataSource uds_RnGrCod = userDataSources.Item("RnGrCodDs");
            UserDataSource uds_RnGrNam = userDataSources.Item("RnGrNamDs");
            UserDataSource uds_RnGrRmk = userDataSources.Item("RnGrRmkDs");
            UserDataSource uds_RnUse = userDataSources.Item("RnUseDs");

            try
            {
                form.Freeze(true);
                // Setting each value to an empty string leaves the form blank for the next entry.
                uds_RnGrCod.ValueEx = "";
                uds_RnGrNam.ValueEx = "";
                uds_RnGrRmk.ValueEx = "";
                uds_RnUse.ValueEx = "";

            }
            finally
            {
                form.Freeze(false);
                // Objects are released in the reverse order they were obtained: each data source
                // first, then the collections that held it, and the form last.
                Memory.ReleaseComObject(uds_RnUse);
                Memory.ReleaseComObject(uds_RnGrRmk);
                Memory.ReleaseComObject(uds_RnGrNam);
                Memory.ReleaseComObject(uds_RnGrCod);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The fields are set before validation; a cancelled or failed update releases the
                // form and clears tempForm.
                tempForm = businessObjectInfo.CurrentForm;
                IReason reason = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                // The document is kept in tempUdo so that OnFormDataUpdateAfter can write the
                // saved values back to the same form.
                tempUdo = reason;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // The message carries the document's ErrorDescription, and cancelling the
                    // event stops the update from being saved.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // tempForm may still be null if reading CurrentForm was what failed, so it is
                // released only when set.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Runs only after OnFormDataUpdateBefore has stored tempForm and tempUdo for this update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the error path, and released in
                // the finally block.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // The update has already been saved at this point, so the error is only shown on
                // the status bar and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Clearing tempForm here ends the hand-off, so the next update starts with no form
                // held.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReason reason = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (reason as UIUDOBean).LoadFromForm(form, true);
                // A document that CanDelete rejects blocks the delete with a fixed message that
                // gives no further detail.
                if (!((IUDOBean)reason).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    // These data sources are cleared only when the delete is allowed, so a refused
                    // delete leaves the fields as they were.
                    DataSources dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource uds_RnGrCod = userDataSources.Item("RnGrCodDs");
                    UserDataSource uds_RnGrNam = userDataSources.Item("RnGrNamDs");
                    UserDataSource uds_RnGrRmk = userDataSources.Item("RnGrRmkDs");
                    UserDataSource uds_RnUse = userDataSources.Item("RnUseDs");

                    try
                    {
                        uds_RnGrCod.ValueEx = "";
                        uds_RnGrNam.ValueEx = "";
                        uds_RnGrRmk.ValueEx = "";
                        uds_RnUse.ValueEx = "";
                    }
                    finally
                    {
                        // Inner releases happen here so the outer finally has only the form left
                        // to unfreeze and release.
                        Memory.ReleaseComObject(uds_RnUse);
                        Memory.ReleaseComObject(uds_RnGrRmk);
                        Memory.ReleaseComObject(uds_RnGrNam);
                        Memory.ReleaseComObject(uds_RnGrCod);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IReason reason = UdoFactoryClass.CreateDocument("", ObjectTypes.Reason);
                (reason as UIUDOBean).LoadFromForm(form, true);
                (reason as UIUDOBean).LoadToFormAfterLoad(form);
                // After a load the form is put in OK mode, the state of a loaded record with no
                // pending changes, unless it is in view mode, which is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Loading has already happened, so errors are reported on the status bar rather
                // than by cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms with FormTypeEx "DORBEFEN_Reason" reach the handlers above; all
        /// other forms return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) { return businessObjectInfo.FormTypeEx == "DORBEFEN_Reason"; }
    }
}
