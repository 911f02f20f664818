/*
 * Runs inspection-reading document logic around the add, update, delete and load data events of
 * forms whose type is DORBEFEN_InspRead. Each Before handler stores the current form in
 * TemporaryForm and a new document from the factory in TemporaryUdo, freezes the form and copies
 * the form's data into the document. The matching After handler reuses those two shared fields, so
 * it depends on its Before call having run first on the same handler instance. Before handlers
 * report failures through SetBubbleEvent(false, message). After handlers send errors to
 * ExceptionHandler and, in a finally block, unfreeze and release the form. Load stands alone and
 * uses only local variables.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// Registers this handler for forms of type DORBEFEN_InspRead; HandleEvent filters on the same
    /// string, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    internal class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base() { }
        /// <summary>
        /// When this succeeds, the form stays frozen and unreleased. OnFormDataAddAfter later
        /// unfreezes and releases it, so the two calls work as a pair.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oInspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, loadDocumentLines: true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    // On failure the form is unfrozen and released right here, because the add is
                    // reported with a false bubble flag and nothing else in this method will undo
                    // the freeze.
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
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Undoes the freeze set in OnFormDataAddBefore and releases the stored form.
                    // This runs whether or not AfterAdd threw.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Follows the same steps as OnFormDataAddBefore, but calls LoadToFormBeforeUpdate. On
        /// success the form is left frozen for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oInspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, loadDocumentLines: true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

                }
                catch (System.Exception ex)
                {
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                    using (var dataSources = TemporaryForm.DataSources)
                    using (var userDataSources = dataSources.UserDataSources)
                    {
                        // Sets the user data source named Load to 3. Item throws when that source
                        // does not exist yet, so the catch adds it as a short number of size 5 and
                        // sets the same value. Any other failure from Item also ends up in the Add
                        // path.
                        try
                        {
                            using (var userDataSource = userDataSources.Item("Load"))
                                userDataSource.ValueEx = "3";
                        }
                        catch
                        {
                            using (var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5))
                            {
                                userDataSource.ValueEx = "3";

                            }
                        }
                    }


                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezes and releases the form that OnFormDataUpdateBefore froze and
                    // stored.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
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
                TemporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oInspectionReading);
                // Records whether CanDelete refused the delete. This controls whether the form is
                // released in this method or left for OnFormDataDeleteAfter.
                bool deleteRefused = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!((API.Core.IUDOBean)TemporaryUdo).CanDelete())
                    {
                        deleteRefused = true;
                        // The document's ErrorDescription becomes the message shown when the
                        // delete is refused.
                        SetBubbleEvent(false, ((API.Core.IUDOBean)TemporaryUdo).ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // The form is always unfrozen here. It is released only when the delete was
                    // refused, because otherwise OnFormDataDeleteAfter still uses TemporaryForm
                    // and releases it there.
                    TemporaryForm.Freeze(false);
                    if (deleteRefused)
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
                    (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses a local form and document instead of the shared fields, so loading never
                // overwrites state that another Before/After pair may still need.
                var form = businessObjectInfo.CurrentForm;
                API.Documents.PlantMaintenance.InspectionReading.IInspectionReading temp = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.oInspectionReading);
                try
                {
                    form.Freeze(true);
                    (temp as API.Core.UIUDOBean).LoadFromForm(form);
                    (temp as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // Controls are set from the document after its values have been written into
                    // the form.
                    API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, temp);
                    // View mode is kept. Any other mode is set to OK mode after the load.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Compares the form type against the same string as the EnableEvent attribute,
                // using exact, case-sensitive equality. Events from any other form type are not
                // handled.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead");
            }
            catch (System.Exception)
            {
                throw;
            }
        }

    }
}
