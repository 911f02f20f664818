/*
 * Hooks the add, update, delete and load data events of forms whose type is "DORBEFEN_InspRead"
 * and routes them through an inspection-reading UDO document made by UdoFactoryClass. Each Before
 * handler freezes the form and copies its contents into a new document. The form and document are
 * kept in the shared TemporaryForm and TemporaryUdo fields, and the action is cancelled with the
 * error text if the copy fails. The matching After handler reuses those fields to pass on the
 * outcome, unfreeze the form and release its COM object, so it depends on its Before handler
 * having run first for the same action. The load handler uses local objects only.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.ApplicationEvents;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Abstract;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.UI.Utils;
using CylaLia.Core;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// The same form type literal is checked in HandleEvent, so the two must be kept in step.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
            : base()
        {

        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Stored in fields rather than locals because OnFormDataAddAfter reads them; on
                // success the form stays frozen until that handler unfreezes it.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.UDO_T_PF_INSPREAD);
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the cleanup is done here, and the add is cancelled with the
                    // exception message instead of letting the exception propagate.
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
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // Errors from the after-add step are logged and shown, not thrown; the finally
                    // block still unfreezes and releases the form frozen in OnFormDataAddBefore.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same pattern as the add path, but the document prepares the form through its
                // before-update loader, and OnFormDataUpdateAfter consumes the fields.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.UDO_T_PF_INSPREAD);
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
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
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                    // After the document reloads the form, the user data source "Load" is set to
                    // "3", and it is created first when the form lacks it.
                    DataSource ds = TemporaryForm.DataSources;
                    UserDataSources uds = ds.UserDataSources;

                    try
                    {
                        // Item throws when no user data source with this name exists, which sends
                        // control to the catch branch that adds it (short number, size 5) and sets
                        // the same value.
                        UserDataSource udsLoad = uds.Item("Load");
                        try
                        {
                            udsLoad.ValueEx = "3";
                        }
                        finally
                        { Memory.ReleaseComObject(udsLoad); }
                    }
                    catch
                    {
                        UserDataSource udsLoad = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            udsLoad.ValueEx = "3";
                        }
                        finally
                        { Memory.ReleaseComObject(udsLoad); }
                    }

                    finally
                    {
                        // Both collections are released whichever branch ran; each UserDataSource
                        // has already been released in its own finally.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add and update, the form is loaded without the extra flag, and the
                // document is only asked whether deletion is allowed.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.UDO_T_PF_INSPREAD);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                    // When CanDelete refuses, its ErrorDescription becomes the cancellation
                    // message shown to the user.
                    if (!(TemporaryUdo).CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;

                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    // Here the form is unfrozen in the Before handler itself, not left frozen
                    // across the delete.
                    TemporaryForm.Freeze(false);
                    // The form is released only when the delete was cancelled; otherwise
                    // TemporaryForm stays alive for OnFormDataDeleteAfter, which releases it.
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterDelete receives the success flag of the delete, so it can act on both
                // outcomes.
                try
                {
                    ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // No After handler follows a load, so the form and document are locals and are
                // released within this method.
                Form form = businessObjectInfo.CurrentForm;
                IInspectionReading tmpUdo = null;
                tmpUdo = UdoFactoryClass.CreateDocument(ObjectTypes.UDO_T_PF_INSPREAD);
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)tmpUdo).LoadFromForm(form);
                    ((UIUDOBean)tmpUdo).LoadToFormAfterLoad(form);
                    // Fully qualified because, inside this namespace, the simple name
                    // InspectionReading resolves to the namespace segment and not to the class.
                    global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, tmpUdo);
                    // After the reload, any mode other than view is set to OK; view mode is left
                    // as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }

                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
            try
            {
                // Limits every handler in this class to the one form type named in the EnableEvent
                // attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
