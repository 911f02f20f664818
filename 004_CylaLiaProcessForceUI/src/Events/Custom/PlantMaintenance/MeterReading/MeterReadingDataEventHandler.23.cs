/*
 * Runs business logic for the meter reading form around data add, update, delete and load events.
 * Each before-handler stores the current form in the inherited TemporaryForm and creates a meter
 * reading document from the factory in TemporaryUdo. It then freezes the form and copies the
 * form's values into that document. The matching after-handler passes ActionSuccess to the
 * document, then unfreezes and releases the same form. Because the two handlers share these
 * fields, a before call must come before its after call. Load handling uses only local variables,
 * and HandleEvent limits all of this to one form type.
 */
#region

using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;
using DataSource = SAPbouiCOM.DataSource;
using MeterReadingDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The key here is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
        {
        }

        /// <summary>
        /// If this succeeds, the form stays frozen and held in TemporaryForm until
        /// OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

                try
                {
                    // The freeze wraps both the read from the form and the write back, so the form
                    // is not redrawn in between. Nothing in this method releases the freeze on
                    // success.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception exc)
                {
                    // If the load fails, the form is unfrozen and released here.
                    // SetBubbleEvent(false, message) then vetoes the add and carries the exception
                    // text.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exc.Message);
                }
            }
            catch (Exception)
            {
                
                throw;
            }           
        }

        /// <summary>
        /// Uses TemporaryUdo and TemporaryForm as left by OnFormDataAddBefore. ActionSuccess tells
        /// the document whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception exc)
                {
                    // Errors are reported rather than rethrown, so the finally block below still
                    // unfreezes and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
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
        /// Same flow as the add case, except the document writes back through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
             
            try {                      
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

            try {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

            } catch (Exception exc) {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, exc.Message);
            }

        } catch (Exception) {
                
            throw;
        }
        }

        /// <summary>
        /// After the update hook runs, LoadToForm refreshes the still-frozen form from the
        /// document. The user data source "Load" is then set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                    // DataSources and UserDataSources are separate COM wrappers, and the finally
                    // block below releases both in reverse order of retrieval.
                    DataSource dataSources = TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        try
                        {
                            // If "Load" does not exist yet on this form, Item throws and the catch
                            // below creates it instead. Either way the value ends up as "3".
                            UserDataSource userDataSourceItem = userDataSources.Item("Load");
                            try
                            {
                                userDataSourceItem.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSourceItem);
                            }
                        }
                        catch
                        {
                            // Creates "Load" as a short number of size 5, then sets it. The new
                            // wrapper is released in its own finally block.
                            UserDataSource newUserDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                newUserDataSource.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(newUserDataSource);
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception exc)
                {
                    // A failure anywhere in the update hook, reload or data source step is shown
                    // to the user. The form is still unfrozen and released afterwards.
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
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
        /// LoadFromForm is called here without the second argument that the add and update paths
        /// pass. CanDelete decides whether deletion may go on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

                bool deleteCancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                    if (!((IUDOBean)TemporaryUdo).CanDelete())
                    {
                        deleteCancelled = true;
                        // A false CanDelete vetoes the delete, using the document's
                        // ErrorDescription as the message.
                        SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                    }
                }
                catch (Exception exc)
                {
                    deleteCancelled = true;
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    // Unlike add and update, this path always unfreezes here. It releases the form
                    // only when the delete was cancelled; otherwise the reference stays in
                    // TemporaryForm for OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (deleteCancelled)
                    {
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Relies on TemporaryUdo and TemporaryForm from OnFormDataDeleteBefore. The form is
        /// unfrozen again and released in the finally block.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Works on local variables only, so a load does not overwrite the shared TemporaryForm or
        /// TemporaryUdo fields.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = businessObjectInfo.CurrentForm;

                IMeterReading TemporaryUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

                try
                {
                    Form.Freeze(true);
                    (TemporaryUDO as UIUDOBean).LoadFromForm(Form);

                    (TemporaryUDO as UIUDOBean).LoadToFormAfterLoad(Form);

                    // Control state is set from the document after its load-time values have been
                    // written back into the form.
                    MeterReadingDocument.UISetFormControls(Form, TemporaryUDO);

                    // Any mode other than view mode is forced to OK mode once loading ends. A form
                    // in view mode is left as it is.
                    if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        Form.Mode = BoFormMode.fm_OK_MODE;
                    }



                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    // Runs whether or not loading failed, so the form is always unfrozen and its
                    // COM reference released.
                    Form.Freeze(false);
                    Memory.ReleaseComObject(Form);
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
                // Returns true only when FormTypeEx is exactly "DORBEFEN_MeterRead". Every other
                // form type is ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
            }
            catch (Exception)
            {
                throw;
            }

        }
    }
}
