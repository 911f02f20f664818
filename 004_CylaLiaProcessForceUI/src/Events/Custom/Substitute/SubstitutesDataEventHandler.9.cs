/*
 * Handles add, update, delete and load data events of the Substitute form by building a Substitute
 * document from the form, letting it check or change the data, and writing results back. The
 * Before handlers create the document, fill it from the form and cancel the action with
 * SetBubbleEvent(false, ...) and a translated message when the document's check fails or an
 * exception occurs. The After handlers then call the matching After method on that same document,
 * passing the action's success flag. The document is kept in temporaryUdo, and for update and
 * delete the form is kept in temporaryForm, so each After handler relies on its Before handler
 * having run first. The form is frozen while the work runs and is released as a COM object when it
 * ends.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute

{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent

    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // Stored in the field rather than a local so that OnFormDataAddAfter works on this
                // same document.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the add, and the message is built from the document's own
                // ErrorDescription.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError" , temporaryUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError" , e.Message));
            }
            finally
            {
                // Runs on success, on a failed check and on an exception, so the form is never
                // left frozen after the add check.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Has its own try so that an error here is shown on the status bar but the
                // ItemName value below is still cleared.
                try { (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess); }
                catch (Exception e) { Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e); Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message); }

                // Any exception from clearing ItemName is ignored, so a missing data source does
                // not turn a finished add into an error.
                try { form.DataSources.UserDataSources.Item("ItemName").ValueEx = ""; } catch { }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field and is not released here, because
                // OnFormDataUpdateAfter unfreezes and releases it later.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);

                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // The BOM configurations on the form are copied into the document before the
                // update check, so the check sees them.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // The update is being cancelled, so the form is unfrozen at this point.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError" , temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                temporaryForm.Freeze(false);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError" , e.Message));
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Sets "Load" to "2". If reading the data source throws, it is added as a short
                // number of size 5 and then set to "2".
                try
                {
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "2";
                }
                catch
                {
                    temporaryForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "2";
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                // Ends the freeze started in OnFormDataUpdateBefore.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            // Created before the try, and held in the field for OnFormDataDeleteAfter.
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);

                // A false CanDelete result cancels the delete, and the BOM configurations are then
                // left in place.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // Runs only when the delete is allowed, and any error here is ignored so
                        // that it does not stop the delete.
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
            finally
            {
                // Unfreezes the form but does not release it, because OnFormDataDeleteAfter still
                // uses temporaryForm and releases it.
                temporaryForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // A local that hides the field, so loading a record does not replace a document
                // that a pending After handler still needs.
                ISubstitute temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(form);

                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception e)
            {
                // Load errors are both logged and shown, and the load itself is never cancelled
                // here.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }

            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Substitute" go to the handlers in this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
