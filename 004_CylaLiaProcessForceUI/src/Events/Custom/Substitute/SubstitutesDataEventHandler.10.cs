/*
 * Reacts to data events of DORBEFEN_Substitute forms. Before add, update and delete it builds a
 * substitute document from the form and lets that document check or adjust the form. When the
 * check fails, it cancels the event with a translated message. After each action it passes the
 * success flag back to the same document. The add, update and delete pairs share the temporaryUdo
 * and temporaryForm fields, so each after-handler relies on its matching before-handler having run
 * first on this instance. Forms are frozen while the work runs to hold off redraws, and COM
 * objects taken from the form are released in finally blocks.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        // before add
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The local form is released in the finally block whether the check passes or not,
            // while the temporaryUdo built below stays in the field for OnFormDataAddAfter.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Substitute);

                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result means the document rejected the form data; cancelling the bubble
                // stops the add and shows the document's ErrorDescription inside the translated
                // message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception anywhere in the try block, document creation included, is logged
                // and also cancels the add.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        // after add
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Errors from AfterAdd are only logged and shown in the status bar, without
                // SetBubbleEvent, so the field reset below still runs.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
                }

                // Clears the ItemName user field after an add; any failure while doing so is
                // swallowed, so it never shows as an error after the add.
                try
                {
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource userField = userDataSources.Item("ItemName");
                    // The inner finally releases the field, the collection and the data source in
                    // reverse order of acquisition, even if the assignment throws.
                    try
                    {
                        userField.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userField);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    // Do nothing
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        //before update
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the UDO are kept in fields so OnFormDataUpdateAfter can reuse them.
                // Unless the update is cancelled, the form stays frozen and unreleased here; the
                // after-update handler unfreezes and releases it.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Substitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // Called before LoadToFormBeforeUpdate, so whatever it puts into the document is
                // already there when the document checks the form.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // On rejection this handler ends its own freeze and releases the form, the
                    // same cleanup the catch block below performs.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                // An exception gets the same steps as a rejection: unfreeze, log, cancel with the
                // translated message, release.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        //after update
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Works on the temporaryUdo and temporaryForm left by OnFormDataUpdateBefore; the
            // finally block ends the freeze started there and releases the form.
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);

                // Sets the Load user field to 2; if reading the field through Item throws, the
                // catch below creates it instead.
                try
                {
                    SAPbouiCOM.DataSource dataSource = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource loadField = userDataSources.Item("Load");
                    try
                    {
                        loadField.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadField);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    // The fallback adds Load as a short number field of size 5 and writes the same
                    // value, so the form ends with Load = 2 either way unless Add also throws,
                    // which reaches the outer catch.
                    SAPbouiCOM.DataSource dataSource = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {
                        SAPbouiCOM.UserDataSource loadField = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadField.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadField);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }

            }
            catch (Exception e)
            {
                // Failures after an update are logged and shown in the status bar; nothing is
                // cancelled.
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        //before delete
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept for OnFormDataDeleteAfter, which unfreezes and releases it. This
            // handler releases it only when the delete is cancelled.
            bool cancelled = false;
            temporaryForm = businessObjectInfo.CurrentForm;

            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Substitute);

            try
            {

                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                
                // CanDelete decides whether the delete may go on; on refusal the event is
                // cancelled and the cancelled flag makes the finally block release the form.
                if (!temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }

                else
                {
                    // Errors from clearing BOM configurations are ignored, so they cannot block a
                    // delete that CanDelete allowed.
                    try
                    {
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                cancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
            finally
            {
                // The freeze ends here in every case; only a cancelled delete also releases the
                // form, otherwise the release is left to OnFormDataDeleteAfter.
                temporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        //after delete
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete receives the success flag on the document built in
            // OnFormDataDeleteBefore; its errors are logged and shown, not cancelled.
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                // Repeats the unfreeze already done in the before-handler, then releases the form
                // kept since then.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        // after load
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // A fresh local document is used instead of temporaryUdo, so a load does not
                // overwrite state held between a before and after pair.
                ISubstitute udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Substitute);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // BOM configurations are cleared after the form is refilled, the same call the
                // delete path makes before a delete.
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception e)
            {
                // Load errors are logged and displayed; the form is still released in finally.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms whose type is DORBEFEN_Substitute are routed to this handler. All other forms
        /// fall through to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The == comparison on strings is ordinal and case-sensitive, so a form type differing
            // only in letter case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
