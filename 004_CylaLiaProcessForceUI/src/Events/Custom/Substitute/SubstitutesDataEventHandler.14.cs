/*
 * Keeps a substitute document object in step with the substitute form around each add, update,
 * delete and load of its data. Each Before handler creates a fresh document through the factory,
 * fills it from the form and lets it check or adjust the form. When the document refuses, the
 * action is cancelled with a translated message. The matching After handler reuses that document
 * from the temporaryUdo field, so each Before must run before its After on the same handler
 * instance. Update and delete also keep the form in temporaryForm from Before to After, where it
 * is finally unfrozen and released.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using SAPbouiCOM;
using System;
using Form = SAPbouiCOM.Form;
using Application = SAPbouiCOM.Framework.Application;
using CylaLia.Core.UI.Helpers;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Menus;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds off redraws while the document reads from and writes back to the
                // form. The finally block always undoes it.
                form.Freeze(true);
                // Kept in the field rather than a local so OnFormDataAddAfter can call AfterAdd on
                // this same instance.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otSubstituteObjectType);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and shows the document's own ErrorDescription
                // inside the translated message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                // Any exception also cancels the add, after being registered, so a half-checked
                // record is not saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
            }
            finally
            {
                form.Freeze(false);
                // Unlike update and delete, the form is released here in every case, because
                // OnFormDataAddAfter takes its form from its own event argument.
                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // ActionSuccess is passed on so the document can tell a failed add from a
                // successful one. Errors only reach the status bar, since the add can no longer be
                // cancelled.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
                }

                // Empties the ItemName user data source after the add. Any failure, for example a
                // form without that source, is swallowed so the outer finally still releases the
                // form.
                try
                {
                    var dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource itemNameUserDataSource = userDataSources.Item("ItemName");
                    try
                    {
                        itemNameUserDataSource.ValueEx = "";
                    }
                    finally
                    {
                        // The COM wrappers are released in the reverse order they were obtained.
                        Memory.ReleaseComObject(itemNameUserDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch { }

            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The form is kept in temporaryForm and stays frozen until OnFormDataUpdateAfter unfreezes
        /// and releases it. It is only unfrozen and released here when the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otSubstituteObjectType);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // The form's BOM configurations are handed to SubstituteDataManager together with
                // the document after loading it, so they are in place before
                // LoadToFormBeforeUpdate validates.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }

            }
            catch (Exception e)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Errors here are only displayed, because the update has already happened. The finally
            // block still ends the freeze begun in OnFormDataUpdateBefore.
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Sets the Load user data source to "2" after the form is reloaded from the
                // document. If Item("Load") throws, the catch creates the source as a short number
                // of size 5 and sets the same value.
                try
                {
                    var dataSource = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource ud = userDataSources.Item("Load");
                    try
                    {
                        ud.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(ud);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    var dataSource = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {
                        SAPbouiCOM.UserDataSource ud = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            ud.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(ud);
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
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                // This is where the form stored by OnFormDataUpdateBefore is unfrozen and
                // released, whether or not the steps above failed.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Form and document go into fields before the try, so both the finally block and
            // OnFormDataDeleteAfter can reach them.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otSubstituteObjectType);
            bool cancelled = false;
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete on the document decides. A refusal cancels with a fixed message and
                // sets cancelled so the finally block releases the form.
                if (!((IUDOBean)temporaryUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    cancelled = true;
                }
                else
                {
                    // Errors while clearing BOM configurations are ignored so they cannot block a
                    // delete the document allowed.
                    try
                    {
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch{}
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
                cancelled = true;
            }
            finally
            {
                // The form is unfrozen, and released only when the delete is cancelled, because
                // otherwise OnFormDataDeleteAfter still uses temporaryForm and releases it there.
                temporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(temporaryForm);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete gets ActionSuccess so it can react to a failed delete. Its errors are
            // only shown on the status bar.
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
                temporaryForm.Freeze(false);
                // Ends the hold on the form that OnFormDataDeleteBefore kept in temporaryForm for
                // a delete that was not cancelled.
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // A local that hides the field, so loading a record does not replace a document
                // still held between a Before and After handler.
                ISubstitute temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otSubstituteObjectType);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // BOM configurations are cleared after each load, so any left from an earlier
                // record are dropped.
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception e)
            {
                // Load errors are registered and displayed; there is no event to cancel at this
                // point.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only events from the DORBEFEN_Substitute form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == compares ordinally and case-sensitively, so the form type must match
            // exactly.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute");
        }
    }
}
