/*
 * Reacts to SAP Business One data events on the maintainable item form, keeping a maintainable
 * item document in step with the form around add, update, delete and load. For add and update, the
 * Before handler freezes the form and reads it into a new document. It keeps the form and that
 * document in TemporaryForm and TemporaryUdo, and the matching After handler uses those same
 * objects to report the outcome and to unfreeze and release the form. So each After call relies on
 * its own Before call having run first on this handler. The load handler works only with local
 * variables and leaves the shared fields alone.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Helpers;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterial;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Procedures;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.UDO;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.DI.Tools;
using NLog;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Subscribes the handler to the DORBEFEN_MainItem form type; HandleEvent compares against the
    /// same literal, so the two must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base() { }

        /// <summary>
        /// Reads the form into a fresh document and lets it write its pre-add values back, so the
        /// add runs with the document's adjusted values.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // The instance stored here is the one OnFormDataAddAfter later calls AfterAdd on,
                // so it must not be replaced between the two events.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                try
                {
                    // On success the form stays frozen; OnFormDataAddAfter lifts the freeze in its
                    // finally block.
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)(TemporaryUdo)).LoadFromForm(TemporaryForm, true);
                    ((UIUDOBean)(TemporaryUdo)).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    // On failure the form is unfrozen and released here, and false plus the error
                    // text go to the base class, as the delete handler does when CanDelete
                    // refuses.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lets the document from OnFormDataAddBefore react to ActionSuccess, then resets control
        /// access; errors are logged and shown rather than thrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)(TemporaryUdo)).AfterAdd(businessObjectInfo.ActionSuccess);
                    // Passes null as the document here, while the update and load handlers pass
                    // the loaded document.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Ends the freeze started in OnFormDataAddBefore and releases the form stored
                    // there, whether or not AfterAdd threw.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Same sequence as the add case, except the document writes its pre-update values back
        /// through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);

                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)(TemporaryUdo)).LoadFromForm(TemporaryForm, true);
                    ((UIUDOBean)(TemporaryUdo)).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After an update the document reacts to ActionSuccess and its values are written back to
        /// the form. Access on the meter matrix and assigned objects is then reapplied, and the
        /// "Load" user data source is set to 7.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)(TemporaryUdo)).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((UIUDOBean)(TemporaryUdo)).LoadToForm(TemporaryForm);
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                    // The data source collections are COM objects, released in the finally below
                    // in reverse order of fetching.
                    DataSource ds = TemporaryForm.DataSources;
                    UserDataSources uds = ds.UserDataSources;
                    try
                    {
                        try
                        {
                            // If fetching an existing "Load" source throws, the catch below
                            // creates it instead, so either path leaves its value at 7.
                            UserDataSource ds_load = uds.Item("Load");
                            try
                            {
                                ds_load.ValueEx = "7";
                            }
                            finally
                            {
                                // Releases the wrapper as soon as the value is written, before the
                                // outer collections are released.
                                Memory.ReleaseComObject(ds_load);
                            }
                        }
                        catch
                        {
                            // Creates the missing "Load" source as a short number and sets it to
                            // the same value as the path above.
                            UserDataSource ds_load = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                            try
                            {
                                ds_load.ValueEx = "7";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(ds_load);
                            }
                        }
                    }
                    finally
                    {
                        // Released in the opposite order to how they were fetched: user data
                        // sources first, then the data source collection.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Asks the loaded document whether deletion is allowed and cancels with a translated
        /// message carrying its Code when CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                // Tracks whether the delete was stopped; only then is the form released here,
                // otherwise OnFormDataDeleteAfter still needs TemporaryForm.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)(TemporaryUdo)).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, the freeze is lifted here in every case instead of
                    // being held until the After event.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports the delete outcome to the document from OnFormDataDeleteBefore, resets control
        /// access and releases the form kept from that event.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)(TemporaryUdo)).AfterDelete(businessObjectInfo.ActionSuccess);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the local f and s100 rather than TemporaryForm and TemporaryUdo, so a load does not
        /// overwrite state kept for a pending After event.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form f = businessObjectInfo.CurrentForm;
                IMaintainableItem s100 = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                try
                {
                    f.Freeze(true);
                    // Meter units are set up before the form is read into the document, and the
                    // rest of the load depends on that order.
                    MaintainableItemForm.InitializeMeterUnits(f);
                    ((UIUDOBean)(s100)).LoadFromForm(f);
                    // The revision list is filled only when an item code is present; a null or
                    // empty code skips it.
                    if (!string.IsNullOrEmpty(s100.U_ItemCode))
                        MaintainableItemUITools.LoadItemRevisions(f, s100.U_ItemCode);
                    ((UIUDOBean)(s100)).LoadToFormAfterLoad(f);
                    // View mode is kept; any other mode is set to OK after the loaded values are
                    // written back.
                    if (f.Mode != BoFormMode.fm_VIEW_MODE)
                        f.Mode = BoFormMode.fm_OK_MODE;
                    // Access is set from the freshly loaded document, so the controls match the
                    // record that was just read.
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(f, s100);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(f, s100);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    f.Freeze(false);
                    Memory.ReleaseComObject(f);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_MainItem are handled, matching the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
