/*
 * Handles the add, update, delete and load data events of the supplier score card form. Each
 * "before" handler builds a score card document from the form and lets it decide whether the
 * action may go on; a refusal or an exception calls SetBubbleEvent(false, ...) with a translated
 * message. Update is split over two calls: OnFormDataUpdateBefore stores the form and document in
 * the class-level tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on
 * the before handler having run first. After add, update and load, the summary and details queries
 * of SupplierScoreCardEventHandler are run again against the form.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.Core.DI.Tools;


namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    internal partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        /// When data event occurs before the add action
        /// Execution of this method can prevent further execution of the code of the event handler
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The cast is done before the try so that the finally block can unfreeze and release
            // this form whichever path is taken.
            SAPbouiCOM.Form tempForm = (SAPbouiCOM.Form) businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back screen redraws while the document reads from and writes to
                // the form; the finally block undoes it.
                tempForm.Freeze(true);
                // A new document is created from the factory on each event and filled from the
                // current form values.
                ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSCAT);
                ((UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
                // A false result keeps the add from going ahead, and the document's
                // ErrorDescription is placed into the translated add error message.
                if (!((UIUDOBean) tempUdo).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                        new object[1] {
                            (object) ((IUDOBean) tempUdo).ErrorDescription
                        }));

            }
            catch (Exception ex)
            {
                // An exception also stops the add; its message is shown to the user and then
                // registered with the error handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                    new object[1]
                    {
                        (object) ex.Message
                    }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                // Unfreezing comes before the release because the release hands back the COM
                // reference this call uses.
                tempForm.Freeze(false);
                Memory.ReleaseComObject((object)tempForm);
            }
        }
        /// When the data event occurs after the add action
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, only the summary and details queries are run again.
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }
        /// When the data event occurs before the update action
        /// Execution of this method can prevent further execution of the code of the event handler
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are class-level fields, not locals, so OnFormDataUpdateAfter can reuse the
                // same form and document after the update completes.
                tempForm = (SAPbouiCOM.Form) businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSCAT);
                ((UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
                // A false result keeps the update from going ahead, with the document's
                // ErrorDescription in the message.
                if(!((UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        new object[1]
                        {
                            (object) ((IUDOBean) tempUdo).ErrorDescription
                        }));

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    new object[1]
                    {
                        (object) ex.Message
                    }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        /// When the data event occurs after the update action
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean) tempUdo).LoadToForm(tempForm);
                // The document kept from OnFormDataUpdateBefore is first written back to the form,
                // and only then are the queries run again.
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception ex)
            {
                // An error here is shown on the status bar, because the update has already
                // happened and can no longer be stopped.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    new object[1]
                    {
                        (object) ex.Message
                    });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // This second step runs whether or not the reload above succeeded.
            SAPbouiCOM.Form oForm = (SAPbouiCOM.Form) businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // Only when the update succeeded is the form set to OK mode and the "Load" user
                // data source set to "4".
                if (businessObjectInfo.ActionSuccess)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        // Item throws when "Load" does not exist yet, so the source is created as
                        // a short number of size 5 and then set.
                        oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// When the data event occurs before the delete action
        /// Execution of this method can prevent further execution of the code of the event handler
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Delete follows the same freeze, build and release pattern as add.
            SAPbouiCOM.Form tempForm = (SAPbouiCOM.Form) businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSCAT);
                ((UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
                // The document decides whether deletion is allowed, and a refusal stops it with
                // its own translated message.
                if(!((IUDOBean) tempUdo).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));

            }
            catch (Exception ex)
            {
                // An exception during the check stops the delete as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError",
                    new object[1]
                    {
                        (object) ex.Message
                    }));
                ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject((object)tempForm);
            }

        }

        /// When the data event occurs after the form load
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = (SAPbouiCOM.Form)businessObjectInfo.CurrentForm;
            // The document is created outside the try, so a failure in the factory is not caught
            // by this handler.
            ISupplierScoreCard tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSCAT);
            try
            {
                oForm.Freeze(true);
                ((UIUDOBean) tempUdo).LoadFromForm(oForm, true);
                ((UIUDOBean) tempUdo).LoadToFormAfterLoad(oForm);
                // The queries run after the document has written its values to the form.
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(oForm);
                // A form in view mode keeps that mode; any other mode is set to OK mode after
                // loading.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only shown and registered, since there is no action left to
                // stop.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                    new object[1]
                    {
                        (object) ex.Message
                    });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject((object)oForm);
            }
        }

        /// Decides whether the event is handled, based on the form type
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handlers above run only for forms whose FormTypeEx is exactly this value.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";
        }
    }
}
