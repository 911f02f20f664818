/*
 * Handles data events for maintainable item forms. Each add, update or delete "Before" handler
 * stores the current form and a new document object in the shared fields TemporaryForm and
 * TemporaryUdo, freezes the form and loads the document from it. The matching "After" handler then
 * uses those same fields: it passes the action's success flag to the document, refreshes control
 * access, and unfreezes and releases the form. Each After handler therefore depends on its Before
 * handler having set the fields earlier. The load handler uses only local variables. HandleEvent
 * limits all of this to one form type.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Items.Log;
using CylaLia.Core.UI.Classes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen when this method succeeds; OnFormDataAddAfter unfreezes and
        /// releases it. It is unfrozen here only when loading fails.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field rather than a local so that OnFormDataAddAfter can use the same
                // form and document objects.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMainItem);
                try
                {
                    TemporaryForm.Freeze(true);
                    // The document is first filled from the form, with user data sources skipped.
                    // LoadToFormBeforeAdd then writes its values back to the form before the add
                    // goes ahead.
                    TemporaryUdo.LoadFromForm(TemporaryForm, ignoreUserData: true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // Cancelling the add means the After handler may not run, so the form is
                    // unfrozen and released here instead.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            finally { }
        }

        /// <summary>
        /// Uses the TemporaryForm and TemporaryUdo set by OnFormDataAddBefore. Exceptions here are
        /// registered and shown to the user, not turned into a cancel.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    try
                    {
                        // The document receives whether the add succeeded, so it can act on both
                        // outcomes.
                        TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);

                        MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, ex: ex);
                    }
                    finally
                    {
                        // Runs whether or not the steps above throw, which ends the form's frozen,
                        // held state that began in OnFormDataAddBefore.
                        TemporaryForm.Freeze(false);
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            finally { }
        }

        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore. The difference is that the document
        /// prepares the form through LoadToFormBeforeUpdate. On success the form stays frozen for
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    TemporaryForm = businessObjectInfo.CurrentForm;
                    TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMainItem);
                    try
                    {
                        TemporaryForm.Freeze(true);
                        TemporaryUdo.LoadFromForm(TemporaryForm,ignoreUserData:true);
                        TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                    }
                    catch (Exception ex)
                    {
                        TemporaryForm.Freeze(false);
                        Memory.ReleaseComObject(TemporaryForm);
                        SetBubbleEvent(false, ex.Message);
                    }
                }
            }
            finally { }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    try
                    {
                        // Unlike the add path, the document is written back to the form after the
                        // update. Both access helpers then receive the document as well as the
                        // form.
                        TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);

                        // Reloading the form here means the access checks below see the values
                        // left after AfterUpdate.
                        TemporaryUdo.LoadToForm(TemporaryForm);

                        MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);

                        MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                        // Both collections are COM objects, so they are held in variables in order
                        // to be released in the finally block below.
                        var DataSources = TemporaryForm.DataSources;
                        var UserDataSources = DataSources.UserDataSources;
                        try
                        {
                            try
                            {
                                // Item throws when no "Load" user data source exists yet. The
                                // catch below then creates it. Either way it ends up holding the
                                // value 7.
                                var UserDataSource = UserDataSources.Item("Load");
                                try
                                {
                                    UserDataSource.ValueEx = "7";
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(UserDataSource);
                                }
                            }
                            catch
                            {
                                // Creates the source as a short number with size 7, then assigns
                                // the same value as the branch above.
                                var dsUomMeterOut_Counter = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                                try
                                {
                                    dsUomMeterOut_Counter.ValueEx = "7";
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(dsUomMeterOut_Counter);
                                }
                            }
                        }
                        finally
                        {
                            // These are released only after the inner steps have finished using
                            // them, so the user data source above is released first.
                            Memory.ReleaseComObject(UserDataSources);
                            Memory.ReleaseComObject(DataSources);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, ex: ex);
                    }
                    finally
                    {
                        TemporaryForm.Freeze(false);
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            finally { }
        }

        /// <summary>
        /// Checks whether the entry may be deleted, and cancels the delete if it may not. Unlike
        /// add and update, the document is loaded with user data included.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    TemporaryForm = businessObjectInfo.CurrentForm;
                    TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMainItem);
                    // Set both when the document refuses deletion and when loading throws. The
                    // finally block uses it to decide whether to release the form.
                    bool cancelled = false;

                    try
                    {
                        TemporaryForm.Freeze(true);

                        TemporaryUdo.LoadFromForm(TemporaryForm);

                        // CanDelete is reached through the IUDOBean interface, so the document
                        // object must implement it for this cast to succeed.
                        if (!((IUDOBean)TemporaryUdo).CanDelete())
                        {
                            cancelled = true;
                            // The refusal message is translated and includes the entry's Code.
                            SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                        }
                    }
                    catch (Exception ex)
                    {
                        cancelled = true;
                        SetBubbleEvent(false, ex.Message);
                    }
                    finally
                    {
                        // Unfreezes on every path; the form is released only when the delete is
                        // cancelled, because otherwise OnFormDataDeleteAfter still uses it.
                        TemporaryForm.Freeze(false);
                        if (cancelled)
                            Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            finally { }
        }

        /// <summary>
        /// Uses the fields set by OnFormDataDeleteBefore. It runs only when that handler did not
        /// cancel, which is why the form was not released there.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    try
                    {
                        TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);

                        MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, ex: ex);
                    }
                    finally
                    {
                        TemporaryForm.Freeze(false);
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            finally { }
        }

        /// <summary>
        /// Works on local variables, so it neither reads nor changes TemporaryForm or TemporaryUdo.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    var form = businessObjectInfo.CurrentForm;
                    IMaintainableItem udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMainItem);

                    try
                    {
                        form.Freeze(true);

                        // Meter units are initialized before the document reads the form.
                        MaintainableItemForm.InitializeMeterUnits(form);

                        udo.LoadFromForm(form);
                        // Item revisions are loaded only when an item code is present. An empty or
                        // null code skips them.
                        if(!string.IsNullOrEmpty(udo.U_ItemCode))
                        {
                            MaintainableItemUITools.LoadItemRevisions(form, udo.U_ItemCode);
                        }
                        udo.LoadToFormAfterLoad(form);

                        // View mode is left as it is. Any other mode is set to OK mode after the
                        // values are loaded.
                        if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        }

                        MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);

                        MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, ex: ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The form is unfrozen and released here whether the steps above succeed
                        // or throw.
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            finally { }
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_MainItem reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                {
                    // The == comparison on strings is exact and case-sensitive, so a form type
                    // that differs only in letter case does not match.
                    return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
                }
            }
            finally { }
        }
    }
}
