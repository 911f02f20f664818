/*
 * Add, update, delete and load events on the substitute form are handled by building a fresh
 * substitute document from the form's data. That document validates or adjusts the form before the
 * action and runs its after-action hook once the action finishes. Each Before handler stores the
 * document in temporaryUdo, and the update and delete paths also store the form in temporaryForm;
 * the matching After handler reads those fields, so it depends on its Before handler having run
 * first. Failed checks and exceptions before an action cancel it via SetBubbleEvent with a
 * translated message, while errors after it only go to the status bar. Forms are frozen during the
 * work, then unfrozen and released as COM objects.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using Pf = CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The document read from the form decides through LoadToFormBeforeAdd whether the add may
        /// go ahead, and its ErrorDescription becomes the cancel message. It stays in temporaryUdo
        /// so OnFormDataAddAfter can call AfterAdd on the same instance.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes its data;
                // the finally block unfreezes it on every path, including a cancelled add.
                tmpForm.Freeze(true);
                temporaryUdo = Pf.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.st_Substitute);
                ((UIUDOBean)temporaryUdo).LoadFromForm(tmpForm, true);
                if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(tmpForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, fromBubbleEvent: true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
            }
            finally
            {
                tmpForm.Freeze(false);
                // Only this call's COM reference is released; OnFormDataAddAfter fetches its own
                // form from the event.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmpForm);
            }
        }
        /// <summary>
        /// AfterAdd receives ActionSuccess, so it runs whether or not the add succeeded. The add
        /// has already happened, so errors here go to the status bar instead of cancelling
        /// anything.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    ((UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, fromBubbleEvent: true, e);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
                }
                try
                {
                    // Clears the ItemName user data source after an add; if that source is missing
                    // or the write fails, the exception is swallowed.
                    tmpForm.DataSources.UserDataSources.Item("ItemName").ValueEx = "";
                }
                catch (Exception) { }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmpForm);

            }
        }

        /// <summary>
        /// The form is kept in temporaryForm and, on the success path, left frozen and unreleased.
        /// OnFormDataUpdateAfter later refreshes it, unfreezes it and releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);

                temporaryUdo = Pf.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.st_Substitute);
                 
                ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm, true);
                                // Runs after LoadFromForm and before the validation below, so
                                // LoadToFormBeforeUpdate sees whatever this step puts into the
                                // document.
                                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // A rejected update is cleaned up at once: the form is unfrozen and released
                    // here instead of waiting for the After handler.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, fromBubbleEvent: true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// AfterUpdate gets the success flag, and then LoadToForm writes the document back into the
        /// stored form so it shows the post-update state.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)temporaryUdo).LoadToForm(temporaryForm);
                
                try
                {
                    // Sets the Load user data source to "2"; if Item throws because the source
                    // does not exist, the catch creates it as a short number of size 5 and sets
                    // the same value.
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "2";
                }
                catch
                {
                    temporaryForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "2";                 
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, fromBubbleEvent: true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                // Undoes the freeze applied in OnFormDataUpdateBefore and releases the form it
                // stored.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = Pf.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.st_Substitute);
            // Records whether the delete is blocked, which the finally block uses to decide
            // whether to release the form now.
            bool cancelled = false;
            try
            {
                temporaryForm.Freeze(true);
                ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);

                if (!((IUDOBean)temporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    // Any failure while clearing BOM configurations is ignored, so it never blocks
                    // a delete that CanDelete allowed.
                    try
                    {
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, fromBubbleEvent: true, e);
                cancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
            finally
            {
                // The form is unfrozen here and released only when the delete is cancelled;
                // otherwise OnFormDataDeleteAfter releases the stored form.
                temporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }

        }
        /// <summary>
        /// AfterDelete gets the success flag; the finally block releases the form stored by
        /// OnFormDataDeleteBefore, which was not released there when the delete went ahead.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, fromBubbleEvent: true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }
        /// <summary>
        /// Only local objects are used here and no shared fields, so this handler does not depend
        /// on any other event. The load has already happened, so errors are registered and
        /// displayed rather than cancelling.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = businessObjectInfo.CurrentForm;
            try
            {
                ISubstitute tmpDoc = Pf.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.st_Substitute);
                ((UIUDOBean)tmpDoc).LoadFromForm(tmpForm);
                ((UIUDOBean)tmpDoc).LoadToFormAfterLoad(tmpForm);
                SubstituteDataManager.ClearBomConfigurations(tmpForm);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, fromBubbleEvent: true, e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tmpForm);
            }
        }

        /// <summary>
        /// The string comparison is exact and case-sensitive and uses the same value as the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Substitute form type reach the handlers above.
            return  (businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute");
        }
    }
}
