/*
 * Checks and refreshes the supplier score card form around its add, update, delete and load data
 * events, for forms that HandleEvent accepts. Each before-handler gets a score card document from
 * the factory and fills it from the form. It cancels the event with a translated message when the
 * document rejects the action or an exception is thrown. The after-handlers write document values
 * back to the form and rerun the summary and details queries through
 * SupplierScoreCardEventHandler. OnFormDataUpdateBefore stores the form and document in the
 * tempForm and tempUdo fields, and OnFormDataUpdateAfter reads them and clears tempForm, so the
 * before call must come first.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Logging;
using CylaLia.Core.Logging.Attributes;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    [EnableEvent("DORBEFEN_SupplierSC")]
    [Logger]
    internal partial class SupplierScoreCardDataEventHandler : ApplicationDataEvent
    {
        public SupplierScoreCardDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen while the document reads it. If LoadToFormBeforeAdd returns false,
        /// the add is cancelled and the document's ErrorDescription goes into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ISupplierScoreCard tempUdo = (ISupplierScoreCard)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.dcUdoSupplierScoreCard);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, and the error is registered with the
                // exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                // On every path, including a cancelled add, the finally unfreezes the form and
                // releases its COM object.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Reruns the summary and details queries once the add has gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // These assign fields rather than locals, so OnFormDataUpdateAfter works on the
                // same form and document built here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (ISupplierScoreCard)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.dcUdoSupplierScoreCard);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // A false result cancels the update and shows the document's ErrorDescription.
                // Unlike the add handler, this one does not freeze the form.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document kept since the before-update call back to the form and reruns
            // the queries. Because the update has already happened, a failure only shows on the
            // status bar and does not cancel anything.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(businessObjectInfo.CurrentForm);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The form is put into OK mode and the "Load" user data source is set to "4" only
                // when the update succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;

                    try
                    {
                        // When the "Load" data source does not exist yet, Item throws. The catch
                        // then adds it as a short number of size 5 and sets the value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
            }
            finally
            {
                // Releases both form references and clears tempForm, so the next update works on
                // the form and document its own before-handler stores.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cancels the delete when CanDelete, on a document filled from the form, returns
            // false, or when an exception is raised.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISupplierScoreCard SC = (ISupplierScoreCard)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.dcUdoSupplierScoreCard);
                ((UIUDOBean)SC).LoadFromForm(form, true);
                if (!((IUDOBean)SC).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_SupplierScoreCard_DataCannotBeDeleted"));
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
            // The document is created before the try, so a factory exception escapes this method
            // and the finally does not unfreeze or release the form.
            ISupplierScoreCard SC = (ISupplierScoreCard)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.dcUdoSupplierScoreCard);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)SC).LoadFromForm(form, true);
                ((UIUDOBean)SC).LoadToFormAfterLoad(form);
                SupplierScoreCardEventHandler.ExecuteSummaryAndDetailsQueries(form);
                // A form in view mode stays in view mode. Any other mode becomes OK mode after the
                // load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form type "DORBEFEN_OIOP_CODE" is handled, and every other form's data events
            // are left alone.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_OIOP_CODE";

            return result;
        }
    }
}
