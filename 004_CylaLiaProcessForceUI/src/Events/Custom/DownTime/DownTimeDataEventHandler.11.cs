/*
 * Handles SAP Business One form data events for the DORBEFEN_DownTime object. Before an add or
 * update, it builds a down time document from the form and lets it validate and write back; if
 * that fails, it cancels the event and shows a status bar error. The before handlers keep the
 * document and form in tempUdo and tempForm, and the matching after handlers reuse them to run
 * AfterUpdate and reload the form, so each after handler depends on its before handler having run.
 * Delete checks CanDelete on a fresh document. Load lets a fresh document adjust the form and then
 * sets OK mode unless the form is in view mode.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DownTime;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// The event key matches the object type that each handler below passes to the factory.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // currentForm and the field tempForm point to the same form; the field lets
                // OnFormDataAddAfter reach it later.
                Form currentForm = tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The document is kept in tempUdo so the after-add handler calls AfterUpdate
                    // on this same instance; if the cast gives null, the next line throws and the
                    // catch cancels the add.
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(currentForm, true);
                    // A false return means the document rejected the form data, so its
                    // ErrorDescription is shown and passed to SetBubbleEvent(false, ...),
                    // cancelling the add.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[]
                        {
                            tempUdo.ErrorDescription
                        });
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[]
                    {
                        ex.Message
                    });
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // The form is unfrozen whether validation passed, failed or threw.
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only exceptions outside the inner catch, such as from reading CurrentForm or
                // from unfreezing, reach here, and they are rethrown unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The count is read once before the loop, and each source is then cleared by its
                // index.
                int count = businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count;
                UserDataSources userDataSources = businessObjectInfo.CurrentForm.DataSources.UserDataSources;
                for (int i = 0; i < count; i++)
                {
                    // Each user data source is reset to an empty string after the add, including
                    // values the form holds outside its database-bound sources.
                    userDataSources.Item(i).Value = "";
                }

                // The collection wrapper is released as a COM object once every value is cleared.
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);

                // Uses tempUdo and tempForm from OnFormDataAddBefore; ActionSuccess tells
                // AfterUpdate whether the add succeeded. Failures here are reported as update
                // errors and do not cancel the event.
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
                    {
                        ex.Message
                    });
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                try
                {
                    // Unlike add, the form is fetched by FormUID from the application's Forms
                    // collection and stored in tempForm for the after-update handler.
                    tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DownTime) as IDownTime;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // As with add, a false return cancels the update with the document's
                    // ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
                        {
                            tempUdo.ErrorDescription
                        });
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
                    {
                        ex.Message
                    });
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                    // Adds a short-number user data source named Load with size 1; the empty catch
                    // absorbs the error raised when an earlier update already added it.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }

                // Runs the post-save step on the document built in OnFormDataUpdateBefore, then
                // writes its state back to the form.
                try
                {
                    (tempUdo as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[]
                    {
                        ex.Message
                    });
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Load is set to "1" only after the form has been reloaded; any failure is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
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
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    // This freeze is paired with the unfreeze in the finally block.
                    currentForm.Freeze(true);
                    IDownTime downTime = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DownTime) as IDownTime;
                    // Here LoadFromForm is called through IDownTime with only the form, not the
                    // two-argument UIUDOBean call used for add and update.
                    downTime.LoadFromForm(currentForm);
                    // A false CanDelete cancels the delete, and SetBubbleEvent gets no message
                    // here.
                    if (!downTime.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[]
                        {
                            downTime.ErrorDescription
                        });
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[]
                    {
                        ex.Message
                    });
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // Any exception also cancels the delete, so an error in the check never lets
                    // it proceed.
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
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
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    IDownTime downTime = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DownTime) as IDownTime;
                    downTime.LoadFromForm(currentForm);
                    downTime.LoadToFormAfterLoad(currentForm);
                    // OK mode marks the loaded record as unchanged, while a form in view mode
                    // keeps that mode.
                    if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        currentForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[]
                    {
                        ex.Message
                    });
                    // Load errors are only shown and registered; the event is not cancelled.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
