/*
 * Connects the data events of a meter reading form to a document object that reads from the form
 * and writes back to it. For add, update and delete, the Before handler stores the current form
 * and a new document in TemporaryForm and TemporaryUdo, freezes the form and loads the document
 * from it. The matching After handler then passes ActionSuccess to that document, unfreezes the
 * same form and releases it. A Before call must therefore come before its After call, and these
 * shared members hold only one pending operation at a time. The load handler uses locals and
 * finishes within one call.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() : base() { }

        /// <summary>
        /// If loading fails, the add is cancelled through SetBubbleEvent with the exception
        /// message, and the form is unfrozen and released at once. On success the form stays frozen
        /// and held until OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.htMeterReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    UIUDOBean baseBean = TemporaryUdo as UIUDOBean;
                    // The document is filled from the form first, so LoadToFormBeforeAdd works
                    // from the current entries when it writes back to the form.
                    baseBean.LoadFromForm(TemporaryForm, true);
                    baseBean.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                    return;
                }

            }
            catch (System.Exception error)
            {
                // An exception raised outside the inner try, such as from CurrentForm or
                // CreateDocument, is rethrown unchanged. In that case the form was never frozen.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    UIUDOBean baseBean = TemporaryUdo as UIUDOBean;
                    // AfterAdd is told whether the add succeeded. Errors are shown to the user
                    // instead of thrown, and the finally always unfreezes and releases the form
                    // held since OnFormDataAddBefore.
                    baseBean.AfterAdd(businessObjectInfo.ActionSuccess);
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
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same pattern as the add handler, with LoadToFormBeforeUpdate as the
        /// write-back step. A failure cancels the update and releases the form. Success leaves the
        /// form frozen for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.htMeterReading);
                try
                {
                    TemporaryForm.Freeze(true);

                    UIUDOBean baseBean = TemporaryUdo as UIUDOBean;
                    baseBean.LoadFromForm(TemporaryForm, true);
                    baseBean.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
            }
            catch (System.Exception error)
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
                    UIUDOBean baseBean = TemporaryUdo as UIUDOBean;
                    baseBean.AfterUpdate(businessObjectInfo.ActionSuccess);
                    // After AfterUpdate runs, the document is written back to the form, so the
                    // form shows the document's state after the update.
                    baseBean.LoadToForm(TemporaryForm);
                    SAPbouiCOM.DataSource sources = TemporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources Datasrc = sources.UserDataSources;
                    SAPbouiCOM.UserDataSource ds;
                    try
                    {
                        try
                        {
                            // Datasrc.Item throws when no user data source named Load exists. The
                            // catch then adds one as a short number of size 5 and sets the same
                            // value "3", so the value is set on either path.
                            ds = Datasrc.Item("Load");
                            try
                            {
                                ds.ValueEx = "3";
                            }
                            finally
                            {
                                // Each UserDataSource obtained here is released right after use,
                                // whether the value assignment succeeds or not.
                                Memory.ReleaseComObject(ds);
                            }
                        }
                        catch
                        {
                            ds = Datasrc.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                ds.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(ds);
                            }
                        }
                    }
                    finally
                    {
                        // The collection and its parent DataSources object are released even if
                        // setting the value failed.
                        Memory.ReleaseComObject(Datasrc);
                        Memory.ReleaseComObject(sources);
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
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// The cancelled flag is set when CanDelete refuses or when loading throws. The finally
        /// uses it to decide whether the form must be released now or left for
        /// OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.htMeterReading);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    IUDOBean baseBean = (IUDOBean)TemporaryUdo;
                    // A refusal cancels the delete and shows the document's own ErrorDescription,
                    // not an exception message.
                    if (!(baseBean.CanDelete()))
                    {
                        cancelled = true;
                        SetBubbleEvent(false, baseBean.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here on every path and is
                    // released only when the delete is cancelled, because otherwise the After
                    // handler still needs TemporaryForm.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception error)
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
                    UIUDOBean baseBean = TemporaryUdo as UIUDOBean;
                    // AfterDelete receives ActionSuccess. It relies on TemporaryUdo and
                    // TemporaryForm still holding what OnFormDataDeleteBefore stored, and the form
                    // is released in the finally.
                    baseBean.AfterDelete(businessObjectInfo.ActionSuccess);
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
            catch (System.Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses a local form and document instead of the shared members, so it does not affect a
        /// pending add, update or delete.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                IMeterReading UDO = (IMeterReading)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.htMeterReading);
                try
                {
                    Form.Freeze(true);
                    UIUDOBean baseBean = UDO as UIUDOBean;
                    baseBean.LoadFromForm(Form);
                    baseBean.LoadToFormAfterLoad(Form);
                    // The form's controls are set from both the form and the freshly loaded
                    // document.
                    API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(Form, UDO);
                    // View mode is kept as is. Any other mode becomes OK mode after loading.
                    if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                        Form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Form.Freeze(false);
                    // The form is unfrozen and released even when loading failed and the error was
                    // only displayed.
                    Memory.ReleaseComObject(Form);
                }
            }
            catch (System.Exception error)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_MeterRead" are handled here, the same type
            // named in EnableEvent.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead");
        }
    }
}
