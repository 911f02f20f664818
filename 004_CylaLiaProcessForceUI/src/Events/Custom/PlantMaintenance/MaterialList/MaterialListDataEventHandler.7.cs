/*
 * Handles SAP Business One form data events for the material list form, pairing each add, update
 * and delete "before" handler with its "after" handler through the shared TemporaryForm and
 * TemporaryUdo members. Each before handler captures the event's form, creates a fresh material
 * list document through UdoFactoryClass, freezes the form and fills the document from it. The
 * matching after handler passes ActionSuccess to that same document, then unfreezes and releases
 * the form. Errors in a before handler reject the event with the error text, errors in an after
 * handler are registered and displayed, and HandleEvent limits all of this to one form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    internal partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {
        }

        /// <summary>
        /// Prepares the document for an add and leaves the form frozen on success, so
        /// OnFormDataAddAfter must follow to unfreeze and release it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These assignments sit outside the try, so a failure here is not turned into a
            // rejected event.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaterialLists);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the event is rejected, so the form is unfrozen and released here
                // rather than being left for the after handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Relies on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore and reports
        /// ActionSuccess to the document whether or not the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The finally block always undoes the freeze from the before handler, even if
                // AfterAdd throws.
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same pattern as the add path, but the form is prepared with LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaterialLists);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After the update, the document writes its state back to the form and the Load user data
        /// source is set to "1"; the form is unfrozen and released whatever the outcome.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                #region wczytanie ponownie danych
                // The data source collections are COM objects too, so they are held in locals and
                // released in the inner finally.
                var dataSources = TemporaryForm.DataSources;
                var udss = dataSources.UserDataSources;
                try
                {
                    // Item throws when no user data source named Load exists yet, which sends
                    // control to the catch that creates it.
                    var load = udss.Item("Load");
                    try
                    {
                        load.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Creates Load as a short number of length 5, then sets it the same way as the
                    // existing-source branch.
                    var load = udss.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Releases run after either branch, so the collections are freed whether Load
                    // was found or added.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udss);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
                #endregion
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, this always unfreezes here; the form is released only when the
        /// delete is cancelled, otherwise OnFormDataDeleteAfter releases it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaterialLists);
            // Tracks whether the event was rejected, either by the CanDelete check or by an
            // exception, so the finally knows whether to release the form.
            bool deleteCancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // A document that refuses deletion cancels the event with a translated message
                // that includes its Code.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                    deleteCancelled = true;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                deleteCancelled = true;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (deleteCancelled)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Unfreezes again even though the before handler already did, then releases the form kept
        /// by a delete that was not cancelled.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Refreshes a freshly loaded form and uses only local objects, so it does not disturb the
        /// shared members used by the paired handlers.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // This local shadows the shared TemporaryUdo member, which stays untouched.
            IMaterialList TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaterialLists);
            try
            {
                form.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(form);
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);

                // A form not in view mode is set to OK mode after loading; view mode is left as it
                // is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                // The code control setup runs only for a record with a non-empty Code, and its
                // errors are ignored so they cannot abort the load.
                if (!string.IsNullOrEmpty(TemporaryUdo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(form,"CodeTbx","DescTbx");
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx matches the EnableEvent form type are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
