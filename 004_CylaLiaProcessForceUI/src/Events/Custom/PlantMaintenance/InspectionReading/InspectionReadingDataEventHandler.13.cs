/*
 * Handles SAP Business One UI data events for inspection reading forms. Each add, update and
 * delete Before handler stores the form and a new inspection reading document in the shared
 * TemporaryForm and TemporaryUdo fields, then freezes the form and loads the form's data into the
 * document. The matching After handler reads those same fields, passes the action's success flag
 * to the document, and then unfreezes and releases the form. This means a Before event must come
 * before its After event on the same form. The load handler uses only locals and does all of its
 * work in one call.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspRead")]
    partial class InspectionReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field because the After handler unfreezes and releases
                // this same object.
                TemporaryForm = businessObjectInfo.CurrentForm;

                // A new document is created on every event, so no state from an earlier add
                // carries over.
                this.TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ctRPInspectionReading);

                try
                {
                    // If no exception occurs, the form stays frozen here, and OnFormDataAddAfter
                    // unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                    // message) passes the exception text back instead of letting the add continue.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    base.SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace, so the outer
                // try only passes errors through.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterAdd receives ActionSuccess, so the document can act on whether the add
                // actually succeeded.
                try
                {
                    ((API.Core.UIUDOBean)(object)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // Errors here are shown to the user rather than rethrown, and the finally
                    // block still unfreezes and releases the form.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // This undoes the freeze left on by OnFormDataAddBefore when that method
                    // succeeded.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                this.TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ctRPInspectionReading);

                try
                {
                    // This follows the same steps as the add path, except that
                    // LoadToFormBeforeUpdate prepares the form for an update.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    base.SetBubbleEvent(false, ex.Message);
                }
                
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (((API.Core.UIUDOBean)(object)TemporaryUdo)).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (((API.Core.UIUDOBean)(object)TemporaryUdo)).LoadToForm(TemporaryForm);
                    // After the document's values are written back to the form, the user data
                    // source "Load" is set to "3".
                    SAPbouiCOM.DataSource DS = TemporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources UDS = DS.UserDataSources;
                    // Item throws when "Load" does not yet exist on the form, and the catch then
                    // creates it. For example, on the first update of a form, Item fails, Add
                    // creates "Load" as a short number of size 5, and its value is set to "3".
                    // Later updates find it and only set the value.
                    try
                    {
                        SAPbouiCOM.UserDataSource oCreditLine = UDS.Item("Load");
                        try
                        {
                            oCreditLine.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oCreditLine);
                        }
                    }
                    catch
                    {
                        SAPbouiCOM.UserDataSource oCreditLine = UDS.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            oCreditLine.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oCreditLine);
                        }
                    }
                    finally
                    {
                        // The collections are released in the finally block, so they are released
                        // whether the item was found or created.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DS);
                    }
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
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                this.TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ctRPInspectionReading);

                // This flag records whether the delete was stopped. The form is released here only
                // in that case, because otherwise OnFormDataDeleteAfter releases it.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                    // When CanDelete returns false, the delete is stopped and the document's
                    // ErrorDescription is passed as the message.
                    if (!((API.Core.IUDOBean)TemporaryUdo).CanDelete())
                    {
                        base.SetBubbleEvent(false, ((API.Core.IUDOBean)TemporaryUdo).ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (Exception ex)
                {
                    base.SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen right away.
                    // OnFormDataDeleteAfter calls Freeze(false) again on an already unfrozen form.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    (((API.Core.UIUDOBean)(object)TemporaryUdo)).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // A failure in AfterDelete is shown to the user, and the form is still
                    // released in the finally block.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Locals are used here instead of the shared fields, because the load has no
                // Before/After pair that needs them.
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                IInspectionReading temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ctRPInspectionReading);

                try
                {
                    form.Freeze(true);
                    (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(form);
                    (temporaryUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // After the document has loaded the form's data, UISetFormControls sets up the
                    // form's controls from that document.
                    API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, temporaryUdo);

                    // Every mode except view mode is switched to OK mode. For example, a form in
                    // update mode after loading is shown as OK, with no pending changes.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is unfrozen and released on every load, whether or not an error was
                    // shown.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_InspRead" are handled, matching the type
                // given in the EnableEvent attribute on the class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
