/*
 * Handles SAP Business One form data events (add, update, delete, load) for one form type by
 * passing the form's contents through a meter reading UDO document. Each Before handler stores the
 * current form and a newly created document in the inherited TemporaryForm and TemporaryUdo
 * fields, freezes the form and loads the document from it. If that fails, it cancels the event
 * with the exception message. The matching After handler reads those fields, so it must follow its
 * Before handler: it reports the action result to the document, then unfreezes and releases the
 * form. The load handler uses its own local form and document instead.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.UDOBean;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The same form type string is checked in HandleEvent, which filters incoming events by it.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields rather than locals because
                // OnFormDataAddAfter reads them; on success the form stays frozen until that
                // handler unfreezes and releases it.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMeterReading)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(UDO, CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);


                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception e)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                    // ...) stops the add and carries the exception message.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (System.Exception)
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
                catch (System.Exception ex)
                {
                    // Errors from the document's after-add step are registered and displayed but
                    // not rethrown; the finally block still unfreezes and releases the form frozen
                    // in OnFormDataAddBefore.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same pattern as the add path, except the document prepares the form with
                // LoadToFormBeforeUpdate; both fields are consumed by OnFormDataUpdateAfter.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMeterReading)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(UDO, CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                    ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception e)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (System.Exception)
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
                    {
                        // After the document rewrites the form, the form's user data source "Load"
                        // is set to "3"; DataSources and UserDataSources are COM objects, released
                        // in the finally block below.
                        DataSource ds = TemporaryForm.DataSources;
                        UserDataSources uds = ds.UserDataSources;
                        try
                        {
                            // Item throws when no source with that name exists, so the catch
                            // creates it as a short number of size 5 and writes the same value;
                            // each UserDataSource is released right after its write.
                            UserDataSource u = uds.Item("Load"); try { u.ValueEx = "3"; } finally { Memory.ReleaseComObject(u); }
                        }
                        catch
                        {
                            {
                                UserDataSource u = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5); try { u.ValueEx = "3"; } finally { Memory.ReleaseComObject(u); }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMeterReading)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(UDO, CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
                // This flag decides who releases the form: on cancellation it is released here,
                // otherwise it stays in TemporaryForm for OnFormDataDeleteAfter.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                    // CanDelete lets the document veto the delete, and its ErrorDescription
                    // becomes the message sent back with the cancelled event.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    }
                }
                catch (System.Exception e)
                {
                    cancelled = true;
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike the add and update paths, the form is unfrozen here in every case, so
                    // it is not left frozen while the delete runs.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    // Delete-result errors are displayed rather than rethrown; the form held since
                    // OnFormDataDeleteBefore is released in the finally block.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Locals are used instead of the shared fields, so this handler neither depends on
                // nor overwrites a pending Before/After pair.
                var form = businessObjectInfo.CurrentForm;
                IMeterReading dmsoHeader = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(UDO, CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
                try
                {
                    form.Freeze(true);
                    (dmsoHeader as UIUDOBean).LoadFromForm(form);
                    (dmsoHeader as UIUDOBean).LoadToFormAfterLoad(form);
                    // Once the document has filled the form, UISetFormControls adjusts the form's
                    // controls using the loaded document.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, dmsoHeader);
                    // A freshly loaded record is put in OK mode, which marks it as having no
                    // pending changes, while view mode is left as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are registered and displayed without rethrowing; the finally
                    // block always unfreezes and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals this exact string are handled; the ==
            // comparison is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
