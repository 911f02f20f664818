/*
 * Handles data events for forms of type "DORBEFEN_TempCheck" by copying the form into a new
 * checkpoint template document from UdoFactoryClass, then letting that document adjust the form
 * and react to the outcome. The add, update and delete Before handlers store the form and document
 * in TemporaryForm and TemporaryUdo. The matching After handler reuses them, so it depends on its
 * Before handler having run first for the same form. The form is frozen in the Before step. It is
 * unfrozen and released in the After step, or in the Before step itself when that step fails or
 * cancels. Load events use local variables instead of the shared fields.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the document from the form, writes pre-add values back, then sets the controls. On
        /// success the form is left frozen and held in TemporaryForm so OnFormDataAddAfter can
        /// finish with it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.tmCheckPointTemplate);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);

                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (Exception ex)
            {
                // Unfreezes and releases the form here, because SetBubbleEvent(false, ...) cancels
                // the add and shows the exception message.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Passes the add's success flag to the document stored by OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The finally block unfreezes and releases the form whether AfterAdd succeeds or
                // throws.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, but uses the update preparation and does not set the
        /// controls.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.tmCheckPointTemplate);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the update is cancelled, so the form is unfrozen and released here.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After the update the document gets the success flag, refills the form, and sets the
        /// form's "Load" user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" source exists yet, and the catch below then
                        // creates it.
                        SAPbouiCOM.UserDataSource existingLoad = userDataSources.Item("Load");
                        try
                        {
                            existingLoad.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(existingLoad);
                        }
                    }
                    catch
                    {
                        // Creates "Load" as a short number of size 5 and sets it to the same value
                        // "1" as the branch above.
                        SAPbouiCOM.UserDataSource newLoad = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            newLoad.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(newLoad);
                        }
                    }
                }
                finally
                {
                    // Releases the collection before the data sources object it was taken from.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Cancels the delete with a translated message naming the document's Code when CanDelete
        /// returns false. Any exception also cancels it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.tmCheckPointTemplate);
            bool deleteCancelled = false;

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                if (TemporaryUdo.CanDelete() == false)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                    deleteCancelled = true;
                }
            }
            catch (Exception ex)
            {
                deleteCancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is always unfrozen. It is released only when the delete was cancelled,
                // because otherwise OnFormDataDeleteAfter still needs TemporaryForm and releases
                // it there.
                TemporaryForm.Freeze(false);
                if (deleteCancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete's success flag to the document stored by OnFormDataDeleteBefore, then
        /// unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Runs after a record loads. It copies the form into a new document and lets it update the
        /// form, then sets the controls. Errors are only reported, not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.tmCheckPointTemplate);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode. Any other mode is set to OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                TemplateCheckpointForm.SetControls(form, udo, false);
            }
            catch (Exception eX)
            {
                ExceptionHandler.RegisterErrorAndDisplay(eX.Message, true, eX);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only for the form type that also appears in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck");
        }
    }
}
