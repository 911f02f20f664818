/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_TempCheck by passing each
 * add, update, delete and load through a template checkpoint document made by UdoFactoryClass.
 * Each Before handler stores the current form and a new document in the shared TemporaryForm and
 * TemporaryUdo fields, freezes the form and copies the form's data into the document. The matching
 * After handler then gives that same document the outcome, unfreezes the form and releases its COM
 * reference. When a Before handler fails, it cancels the action through SetBubbleEvent with the
 * error text. The load handler uses only locals and leaves the shared fields alone.
 */
using System;

using CylaLia.Core.DI.Database;
using CylaLia.Core.Documents;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Helpers;

using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler() : base() { }
        #region OnFormDataAddBefore
        /// <summary>
        /// Obsługa zdarzenia OnFormDataAddBefore
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are kept in fields because OnFormDataAddAfter reads them, so
            // that handler relies on this one having run first for the same add.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTemplateCheckpoint);
            try
            {
                // On success the form stays frozen after this method returns, and
                // OnFormDataAddAfter unfreezes it, so the freeze covers the whole add.
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (Exception Exc)
            {
                // On failure the form is unfrozen and released at once, and SetBubbleEvent(false,
                // ...) cancels the add with the exception message.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, Exc.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        #endregion
        #region OnFormDataAddAfter
        /// <summary>
        /// Obsługa zdarzenia OnFormDataAddAfter
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess tells the document whether the add went through. Errors are
                // registered and shown to the user, not rethrown.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Whatever AfterAdd did, this ends the freeze begun in OnFormDataAddBefore and
                // drops the stored form reference.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        #endregion
        #region OnFormDataUpdateBefore
        /// <summary>
        /// Obsługa zdarzenia OnFormDataUpdateBefore
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This follows the same store-freeze-load pattern as the add path, and
            // OnFormDataUpdateAfter depends on these fields.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTemplateCheckpoint);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception Exc)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, Exc.Message);
            }
        }
        #endregion
        #region OnFormDataUpdateAfter
        /// <summary>
        /// Obsługa zdarzenia OnFormDataUpdateAfter
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // After the update, the document's data is written back to the form, and then the
                // user data source named Load is set to "1".
                TemporaryUdo.LoadToForm(TemporaryForm);
                DataSource DataSource = TemporaryForm.DataSources;
                UserDataSources UserDataSources = DataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no data source named Load exists yet. The catch then
                        // adds one as a short number of size 5 and sets the same value, so Load
                        // ends up as "1" either way.
                        UserDataSource Load = UserDataSources.Item("Load");
                        try
                        {
                            Load.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Load);
                        }
                    }
                    catch
                    {
                        UserDataSource Load = UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            Load.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Load);
                        }
                    }
                }
                finally
                {
                    // Each COM object fetched here is released in its own finally block, and each
                    // inner object is released before the collection it came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSource);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        #endregion
        #region OnFormDataDeleteBefore
        /// <summary>
        /// Obsługa zdarzenia OnFormDataDeleteBefore
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTemplateCheckpoint);
            // Cancelled records whether the delete was stopped, and that decides which handler
            // releases the form.
            bool Cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm);
                // When the document refuses deletion, the event is cancelled with a translated
                // message that includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                    Cancelled = true;
                }
            }
            catch (Exception Exc)
            {
                SetBubbleEvent(false, Exc.Message);
                Cancelled = true;
            }
            finally
            {
                // Unlike add and update, the freeze ends here in every case. The form reference is
                // released now only if the delete was cancelled; otherwise OnFormDataDeleteAfter
                // releases it.
                TemporaryForm.Freeze(false);
                if (Cancelled)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }

        }
        #endregion
        #region OnFormDataDeleteAfter
        /// <summary>
        /// Obsługa zdarzenia OnFormDataDeleteAfter
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess tells the document whether the delete actually went through. Any
                // exception is shown to the user, not rethrown.
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The finally block calls Freeze(false) and releases the form reference that
                // OnFormDataDeleteBefore kept when it did not cancel.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        #endregion
        #region OnFormDataLoadAfter
        /// <summary>
        /// Obsługa zdarzenia OnFormDataLoadAfter
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This handler uses locals rather than the shared fields, so it does not depend on any
            // Before handler and does not disturb an add, update or delete in progress.
            Form TempForm = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTemplateCheckpoint);
            try
            {
                TempForm.Freeze(true);
                UDO.LoadFromForm(TempForm);
                UDO.LoadToFormAfterLoad(TempForm);
                // After data is loaded into the form, any mode other than view mode is set to OK
                // mode. A form in view mode keeps its mode.
                if (TempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    TempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                TemplateCheckpointForm.SetControls(TempForm, UDO, false);
            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
            finally
            {
                // The form is unfrozen and released here whether or not loading succeeded, because
                // this handler has no After counterpart to do it.
                TempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TempForm);
            }
        }
        #endregion
        #region HandleEvent
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_TempCheck reach the handlers below; all other forms' data
            // events are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
        #endregion
    }
}
