/*
 * Handles SAP Business One form data events for one form type by loading the form into an
 * inspection reading document object around each add, update, delete and load. Add, update and
 * delete each come as a before/after pair. The before handler stores the form and a new document
 * object in the inherited TemporaryForm and TemporaryUdo fields and freezes the form. The matching
 * after handler reuses those fields and then unfreezes and releases the form, so it relies on its
 * before handler having run for the same action. Failures before an action cancel it through
 * SetBubbleEvent, while failures afterwards are only reported to the user.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// The same form type id is compared in HandleEvent, so this class only receives events for
    /// that one form.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
            : base()
        {
        }

        #region Data_Add

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the shared field rather than a local because OnFormDataAddAfter must
                // unfreeze and release this same form.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // TemporaryUdo is replaced on every before call, so the after handler sees the
                // object built from the form for this action.
                TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ud_InspectionReading);
                try
                {
                    // On success the form stays frozen until OnFormDataAddAfter, which holds the
                    // matching Freeze(false).
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    // The action is being cancelled, so the freeze and the form reference are
                    // undone here and not left for the after handler.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (System.Exception)
            {
                // Rethrows with the original stack, so the outer try changes nothing about what
                // reaches the caller.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    // The error is shown but not rethrown, so the finally block still unfreezes
                    // and releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Balances the Freeze(true) from OnFormDataAddBefore.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion Data_Add

        #region Data_Update

        /// <summary>
        /// Mirrors OnFormDataAddBefore, except the document prepares the form with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ud_InspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    // Undoes the freeze and releases the form because the update is cancelled.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The document first reacts to the update result and then writes its values back to the
        /// form before the Load user data source is set.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    // Each COM wrapper taken here is released in the finally block below,
                    // whichever branch ran.
                    var formDataSources = TemporaryForm.DataSources;
                    var userDataSources = formDataSources.UserDataSources;
                    try
                    {
                        // If looking up the Load data source throws, the catch block below treats
                        // it as absent.
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            // The same value is written whether the data source already existed or
                            // had to be created.
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        // Creates the data source as a short number of length 5 and then sets the
                        // value that the try block would have set.
                        var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        // Released in reverse order of acquisition: the user data sources first,
                        // then the form's data source collection.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formDataSources);
                    }
                }
                catch (System.Exception ex)
                {
                    // Reported without rethrowing, so the form is still unfrozen and released
                    // below.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion Data_Update

        #region Data_Delete

        /// <summary>
        /// Unlike add and update, this handler unfreezes the form before returning and releases it
        /// only if the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ud_InspectionReading);
                // Records whether the delete was stopped, so the finally block knows whether to
                // release the form now or leave it for OnFormDataDeleteAfter.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    // A false result cancels the delete and shows the document's own
                    // ErrorDescription as the message.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // When the delete goes ahead, the form reference is kept in TemporaryForm for
                    // OnFormDataDeleteAfter to release.
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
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
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Releases the form that OnFormDataDeleteBefore left in TemporaryForm.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        #endregion Data_Delete

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses local variables rather than the shared fields, so a load does not overwrite
                // TemporaryForm or TemporaryUdo.
                var Form = businessObjectInfo.CurrentForm;
                IInspectionReading document = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ud_InspectionReading);
                try
                {
                    Form.Freeze(true);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(Form);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(Form);
                    // Control states are set from the document just loaded, after its values have
                    // been written back to the form.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(Form, document);

                    // View mode is left as it is; any other mode is set to OK mode after the load.
                    if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Form.Freeze(false);
                    // The form is released here in every case, because this handler has no after
                    // counterpart.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for events whose form type id matches exactly.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
