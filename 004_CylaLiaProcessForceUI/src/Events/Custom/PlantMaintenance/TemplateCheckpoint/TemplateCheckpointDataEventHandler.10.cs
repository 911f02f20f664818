/*
 * Handles SAP Business One form data events (add, update, delete and load) for forms of type
 * DORBEFEN_TempCheck by mirroring each operation into a TemplateCheckpoint document from
 * UdoFactoryClass. Each Before handler freezes the form, creates a fresh document, fills it from
 * the form and lets it prepare the form. It keeps the form and document in the shared
 * TemporaryForm and TemporaryUdo fields. The matching After handler reads those fields to report
 * the outcome, then unfreezes and releases the form. A Before call must therefore precede its
 * After call, and only one operation can be pending at a time.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Copies the form into a new document with LoadFromForm(form, true), lets the document
        /// write values back before the add, and refreshes the controls. Any failure in those steps
        /// cancels the add through SetBubbleEvent(false, message), passing the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Overwrites TemporaryUdo, so a new add starts from a fresh document rather than
                // one left over from an earlier operation.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                try
                {
                    // On success the form stays frozen after this method returns;
                    // OnFormDataAddAfter unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                    TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
                }
                catch (Exception ex)
                {
                    // A cancelled add may not be followed by the After event, so the form is
                    // unfrozen and released here to avoid leaving it frozen.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                // The bare throw keeps the original stack trace. Errors outside the inner try,
                // such as from creating the document, reach the caller instead of cancelling the
                // add.
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document stored by OnFormDataAddBefore, so it runs whether
        /// or not the add succeeded. Errors are registered and displayed rather than thrown. The
        /// finally block always unfreezes and releases the form frozen in the Before handler.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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

        /// <summary>
        /// Follows the same steps as OnFormDataAddBefore, but calls LoadToFormBeforeUpdate and does
        /// not refresh the controls.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports the update result to the stored document, writes the document back into the form
        /// and sets the form's user data source "Load" to "1". Unfreezing and releasing the form
        /// happen last, even when one of these steps fails.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    DataSource dataSource = TemporaryForm.DataSources;
                    UserDataSources dataSources = dataSource.UserDataSources;
                    // Item("Load") throws when the form has no such source. The catch then adds it
                    // as a short number of size 5 and sets the same value. The first update on a
                    // form creates the source, and later updates reuse it.
                    try
                    {
                        UserDataSource userDataSource = dataSources.Item("Load");
                        try { userDataSource.ValueEx = "1"; }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        UserDataSource userDataSource = dataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try { userDataSource.ValueEx = "1"; }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        // The UserDataSources collection is released before the DataSources object
                        // it came from. Both are released whether the lookup or the add path ran.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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

        /// <summary>
        /// Loads the form into the document without the true flag that add and update pass. It then
        /// asks the document whether its entry may be deleted before the delete is allowed to go
        /// ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The document stored here is the one OnFormDataDeleteAfter calls AfterDelete on.
                // The form is released in that After handler, or here when the delete is cancelled.
                bool cancelled = false;
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    // When CanDelete returns false, the delete is cancelled with the translated
                    // DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry message, filled with the
                    // document's Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here whether the delete goes
                    // ahead or not. When it goes ahead, OnFormDataDeleteAfter then unfreezes again
                    // and releases the form.
                    TemporaryForm.Freeze(false);
                    // The form is released only on cancel, because a delete that goes ahead still
                    // needs TemporaryForm in OnFormDataDeleteAfter.
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document stored by OnFormDataDeleteBefore. Errors are
        /// displayed rather than thrown, and the form is always unfrozen and released.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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

        /// <summary>
        /// Works on local variables instead of TemporaryForm and TemporaryUdo, so loading a record
        /// leaves the shared fields untouched. Failures are only displayed.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = null;
                API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint udo = null;
                form = businessObjectInfo.CurrentForm;
                udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                try
                {
                    form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // A form in view mode stays in view mode. In any other mode, for example
                    // update mode, the form is set to OK mode, so the freshly loaded record does
                    // not appear to have unsaved changes.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                    TemplateCheckpointForm.SetControls(form, udo, false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form obtained from CurrentForm is released in every case, after it has
                    // been unfrozen.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only data events from forms of type DORBEFEN_TempCheck reach the handlers in this
                // class; every other form type is ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
            }
            catch (Exception ex)
            {
                // The bare throw passes any error from reading FormTypeEx to the caller with its
                // stack trace intact.
                throw;
            }
        }
    }
}
