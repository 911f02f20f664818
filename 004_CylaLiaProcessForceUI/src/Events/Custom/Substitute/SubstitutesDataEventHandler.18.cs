/*
 * Handles data events of the substitute form. Before an add, update or delete, it builds a
 * substitute document from the form and lets that document check or adjust the form, cancelling
 * the event with a translated message if this fails. After the action, it passes the success flag
 * back to the same document. The document and form from a Before handler are kept in the shared
 * temporaryUdo and temporaryForm fields, so each After handler relies on its Before handler having
 * run first. After a load, a separate document refreshes the form and clears the BOM
 * configurations.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document goes into temporaryUdo so that OnFormDataAddAfter can call AfterAdd
                // on this same instance.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Udt_Substitutes);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add through SetBubbleEvent(false). The document's
                // ErrorDescription is placed into the translated message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"SubstituteAddError", (temporaryUdo as IUDOBean).ErrorDescription));
                    return;
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged and also cancels the add, so a half-prepared record is
                // not saved.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"SubstituteAddError", ex.Message));
                return;
            }
            finally
            {
                // Runs on every path, including the early returns above, so the form is unfrozen
                // and released whatever happened.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // This try is separate so that a failure in AfterAdd is only reported on the
                // status bar and the ItemName reset below still runs.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }

                catch (Exception ex)
                {

                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(@"SubstituteAddError", ex.Message);
                }

                // Clears the ItemName user data source after the add. Any failure here, such as
                // the source not existing, is swallowed.
                try
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var dms = userDataSources.Item("ItemName");
                    // The inner finally releases the data source, its collection and the
                    // DataSources object in reverse order of acquisition.
                    try
                    {
                        dms.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dms);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                    return;
                }
                catch
                {
                    // ignored
                }

            }
            finally
            {
                // Releases the form taken from businessObjectInfo on every path.
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On success the form stays frozen and held in temporaryForm.
                // OnFormDataUpdateAfter later unfreezes and releases it.
                temporaryForm = businessObjectInfo.CurrentForm;

                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Udt_Substitutes);

                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                // BOM configurations on the form are copied into the document before
                // LoadToFormBeforeUpdate sees it.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);


                // On a false result there is no finally block, so the form is unfrozen and
                // released here before the update is cancelled.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"SubstituteUpdateError", (temporaryUdo as IUDOBean).ErrorDescription));
                    return;
                }
                return;
            }
            catch (Exception ex)
            {
                // Does the same cleanup for exceptions and cancels the update with the exception
                // text.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"SubstituteUpdateError", ex.Message));
            }

        }



        /// <summary>
        /// Uses temporaryUdo and temporaryForm as set by OnFormDataUpdateBefore, then reloads the
        /// form from the document after AfterUpdate.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);


                // Sets the Load user data source to "2". If Item throws, for example because the
                // source is absent, the catch creates it as a short number of size 5 and sets the
                // same value.
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var loadSource = userDataSources.Item("Load");
                    try
                    {
                        loadSource.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        var loadSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadSource.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadSource);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }

            }
            catch (Exception ex)
            {

                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(@"SubstituteUpdateError", ex.Message);
            }


            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form held since
                // then.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are taken before the try, and both are kept in fields for
            // OnFormDataDeleteAfter.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Udt_Substitutes);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete false cancels the delete. Otherwise BOM configurations are cleared
                // first, and failures there are ignored so that the delete can still proceed.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
                return;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"SubstituteDeleteError", ex.Message));
            }
            finally
            {
                // Only unfreezes the form. It is not released here because OnFormDataDeleteAfter
                // still uses temporaryForm and releases it.
                temporaryForm.Freeze(false);
            }

        }

        /// <summary>
        /// Passes the delete result to the document created in OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                return;
            }
            catch (Exception ex)
            {

                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage(@"SubstituteDeleteError", ex.Message);
            }


            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                // A local document is used here instead of temporaryUdo, so a load does not
                // replace the document shared between Before and After handlers.
                ISubstitute temporaryUdo2 = UdoFactoryClass.CreateDocument("", ObjectTypes.Udt_Substitutes);
                (temporaryUdo2 as UIUDOBean).LoadFromForm(form);
                (temporaryUdo2 as UIUDOBean).LoadToFormAfterLoad(form);
                // Clears BOM configurations after the form is refilled from the loaded document.
                SubstituteDataManager.ClearBomConfigurations(form);
                return;
            }
            catch (Exception ex)
            {


                // Errors are logged and shown. Because a load cannot be cancelled, no bubble flag
                // is set.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

            finally
            {
                Memory.ReleaseComObject(form);
            }

        }
        /// <summary>
        /// Only events from forms of type DORBEFEN_Substitute reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive comparison, so any other form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }

    }
}
