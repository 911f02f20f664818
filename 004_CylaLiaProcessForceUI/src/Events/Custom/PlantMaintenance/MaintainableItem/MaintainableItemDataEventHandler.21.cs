/*
 * Handles data events for forms of type "DORBEFEN_MainItem", moving data between the form and a
 * maintainable item business object around add, update, delete and load. Each Before handler
 * stores the current form and a new object from UdoFactoryClass in the shared fields TemporaryForm
 * and TemporaryUdo. It then freezes the form and either prepares it or cancels the action with
 * SetBubbleEvent(false, message). The matching After handler reuses those fields, passes
 * ActionSuccess to the object, recomputes control access, then unfreezes and releases the form. So
 * each After handler relies on its Before handler having run first. Load works only with locals.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base()
        {

        }




        #region Add
        [Log()]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // The form goes into a field rather than a local because OnFormDataAddAfter reads
                // it. On success it is neither unfrozen nor released here; that happens in the
                // After handler.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);

                try
                {
                    // Freezing stops redraws while the object reads form values and writes them
                    // back before the add. On success the form stays frozen until
                    // OnFormDataAddAfter unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception exc)
                {
                    // On failure the form is unfrozen and released at once. SetBubbleEvent(false,
                    // ...) then cancels the add and shows the exception text.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exc.Message);
                }

            }
            catch (Exception exception)
            {

                throw;
            }

        }

        [Log()]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // Called with null instead of the object, as in the delete path, while update
                    // and load pass the loaded object.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
                }
                catch (Exception exc)
                {
                    // Errors are registered and displayed instead of rethrown, so the finally
                    // block still unfreezes and releases the form kept since OnFormDataAddBefore.
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }

        #endregion

        #region Update
        [Log()]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Same sequence as the add path, except the form is prepared with
                // LoadToFormBeforeUpdate.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception exc)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exc.Message);
                }

            }
            catch (Exception exception)
            {

                throw;
            }
        }

        [Log()]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    // The object is written back to the form first. Then matrix entry type access
                    // and assigned object control access are recomputed from that same object.
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                    var ds = TemporaryForm.DataSources;
                    var dbs = ds.UserDataSources;
                    try
                    {
                        try
                        {
                            // Item throws when no user data source named "Load" exists. The catch
                            // then adds it as a short number with length 7 and sets the same
                            // value, so either way "Load" ends up holding "7".
                            var ud = dbs.Item("Load");
                            try
                            {
                                ud.ValueEx = "7";
                            }
                            finally
                            {
                                // The data source wrapper is released even if setting the value
                                // throws.
                                Memory.ReleaseComObject(ud);
                            }
                        }
                        catch
                        {
                            var ud = dbs.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                            try
                            {
                                ud.ValueEx = "7";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(ud);
                            }
                        }
                    }
                    finally
                    {
                        // The collections are released in the reverse order they were taken from
                        // the form, whether or not setting "Load" succeeded.
                        Memory.ReleaseComObject(dbs);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception exception)
            {

                throw;
            }
        }
        #endregion

        #region Delete

        [Log()]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                // cancelled records whether the delete is vetoed. It decides below whether the
                // form is released now or left for OnFormDataDeleteAfter.
                bool cancelled = false;

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                    // CanDelete is asked of the object loaded from the form. A false result
                    // cancels the delete with a translated message that includes the item's Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception exc)
                {
                    cancelled = true;
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here on every path. It is
                    // released only when the delete is cancelled, because otherwise
                    // OnFormDataDeleteAfter still uses it.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                    {
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }

            }
            catch (Exception exception)
            {

                throw;
            }
        }

        [Log()]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);

                }
                catch (Exception exc)
                {
                    // Errors are displayed rather than rethrown, so the form captured before the
                    // delete is always released.
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exception)
            {

                throw;
            }
        }
        #endregion

        #region Load
        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Load uses locals, not the shared fields, so it does not depend on any Before
                // handler having run.
                var Form = businessObjectInfo.CurrentForm;
                IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                try
                {
                    Form.Freeze(true);
                    // Meter units are set up on the form before the object reads its values.
                    MaintainableItemForm.InitializeMeterUnits(Form);
                    (maintainableItem as UIUDOBean).LoadFromForm(Form);
                    // Revisions are loaded only when the object has an item code. For a null or
                    // empty code this step is skipped.
                    if (!string.IsNullOrEmpty(maintainableItem.U_ItemCode))
                    {
                        MaintainableItemUITools.LoadItemRevisions(Form, maintainableItem.U_ItemCode);
                    }
                    (maintainableItem as UIUDOBean).LoadToFormAfterLoad(Form);
                    // Any mode other than view is switched to OK mode, while view mode is left as
                    // it is.
                    if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        Form.Mode = BoFormMode.fm_OK_MODE;
                    }

                    // Control access is computed from the freshly loaded object, as in the update
                    // path.
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(Form, maintainableItem);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(Form, maintainableItem);
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    Form.Freeze(false);
                    // The local form is released in the finally block, so a failed load still
                    // unfreezes it.
                    Memory.ReleaseComObject(Form);
                }

            }
            catch (Exception exception)
            {

                throw;
            }
        }
        #endregion


        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose type is "DORBEFEN_MainItem" are handled; every other form's data
                // events are ignored by this class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
            }
            catch (Exception ex)
            {

                throw;
            }
        }
    }
}
