/*
 * Runs the downtime document's checks and follow-up work around the form's add, update, delete and
 * load events. Before an add or update, it builds a downtime document from the form and keeps it,
 * with the form, in the shared tempUdo and tempForm fields. If the document rejects the data or
 * throws, SetBubbleEvent(false) cancels the event. The matching After handler reads those same
 * fields, so a Before call must run first on the same handler instance. Delete-before and
 * load-after use a fresh local document, and every failure is shown on the status bar and
 * registered with ExceptionHandler.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Fills a new downtime document from the form with LoadFromForm(form, true), then asks
        /// LoadToFormBeforeAdd whether the add may go on. A false result cancels the add and passes
        /// on the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    // The form is looked up again by FormUID and kept in tempForm, because
                    // OnFormDataAddAfter reloads that form after the add.
                    tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DowntimeDocument) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(form,true);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (tempUdo as IUDOBean).ErrorDescription);
                        SetBubbleEvent(false,
                            (tempUdo as IUDOBean).ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    // An exception also cancels the add, so the add is not written when the
                    // document could not be built or checked.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false, e.Message);
                }
            }
            finally
            {
                // This runs on success, rejection and exception alike, so the form is never left
                // frozen after this handler.
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Clears every user data source on the form, then passes ActionSuccess to AfterUpdate on
        /// the document stored by OnFormDataAddBefore and reloads tempForm from it. For example,
        /// with three user data sources, indices 0, 1 and 2 are each set to "".
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                int count = form.DataSources.UserDataSources.Count;
                UserDataSources items = form.DataSources.UserDataSources;
                for (int index = 0; index < count; index++)
                {
                    items.Item((object) index).Value = "";
                }

                // The collection is released right after the loop because nothing later in this
                // method uses it.
                Memory.ReleaseComObject((object) items);
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    // The form is unfrozen on the failure path too, since the Freeze(false) call
                    // in the try block is skipped when AfterUpdate or LoadToForm throws.
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, but reads the form into the document from tempForm and
        /// checks it with LoadToFormBeforeUpdate. The document and form it stores are read by
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                
                    tempUdo =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DowntimeDocument) as IDownTime;

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm,true);

                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription);
                        SetBubbleEvent(false,
                            (tempUdo as IUDOBean).ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    // A failure while building or checking the document cancels the update with
                    // the exception message.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);

                    SetBubbleEvent(false, e.Message);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Finishes the update with the document stored by OnFormDataUpdateBefore, then sets a user
        /// data source named "Load" to "1". Both the creation of "Load" and the setting of its
        /// value swallow their exceptions, so neither can stop the reload.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from Add is ignored, so the code goes on to reuse the data
                    // source when adding it fails.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }


                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // The flag is written only after LoadToForm has run, whether or not the reload
                    // succeeded.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Fills a local downtime document from the form and cancels the delete when CanDelete
        /// returns false. The status bar shows the document's ErrorDescription in that case.
        /// </summary>
        public override void OnFormDataDeleteBefore(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    IDownTime downTimeDocument =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DowntimeDocument) as
                            IDownTime;
                    
                    (downTimeDocument as UIUDOBean).LoadFromForm(form);
                    if (!downTimeDocument.CanDelete())
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",
                            downTimeDocument.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                    // An exception cancels the delete as well, so nothing is removed when the
                    // check itself fails.
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// After the form's data is loaded, it builds a document from the form and lets
        /// LoadToFormAfterLoad write its values back to the form, all while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(
            ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);

                    IDownTime downTimeDocument =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DowntimeDocument) as
                            IDownTime;

                    (downTimeDocument as UIUDOBean).LoadFromForm(form);
                    (downTimeDocument as UIUDOBean).LoadToFormAfterLoad(form);
                    // Puts any mode except view into OK mode, so the form counts as unchanged
                    // after the load. For example, update mode becomes OK mode, while view mode
                    // stays as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // This runs whether the load succeeded or threw, so the form is always
                    // unfrozen when the handler returns.
                    form.Freeze(false);
                }
            }
            finally
            {
            }
        }
    }
}
