/*
 * Handles the add, update, delete and load data events of the Substitute form by moving data
 * between the form and a substitute document object made by UdoFactoryClass. Each before-handler
 * builds a fresh object from the form and can cancel the action through SetBubbleEvent. The
 * matching after-handler then passes ActionSuccess to that same object. The temporaryUdo and
 * temporaryForm fields carry state from a before-handler to its after-handler, so the pair must
 * run in that order. For update and delete, the form stays frozen and held across both handlers
 * and is released in the after-handler.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Loads the form into a new object, then lets the object check and fill the form before
        /// the add. On a false result the add is cancelled with a translated message that carries
        /// the object's ErrorDescription. The finally block unfreezes and releases the form on
        /// every path, including both early returns.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Kept in the field so OnFormDataAddAfter calls AfterAdd on the object built from
                // this form.
                this.temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);

                //update UDO from form (custom)
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);

                //retrives all data from udo
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and also cancels the add, so a failed preparation never
                // lets the add go through.
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }


        }

        /// <summary>
        /// Passes the add result to the object built in OnFormDataAddBefore, then empties the
        /// ItemName user data source. The two steps sit in separate try blocks, so a failing
        /// AfterAdd still lets the field be cleared.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    // The add has already happened, so errors here are only shown on the status
                    // bar and cannot cancel anything.
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
                }
                // If ItemName cannot be found or set, the empty catch swallows the error and the
                // form is still released.
                try
                {
                    DataSource sources = form.DataSources;
                    UserDataSources userDataSources = sources.UserDataSources;
                    UserDataSource userDataSource = userDataSources.Item("ItemName");
                    try
                    {
                        userDataSource.ValueEx = "";
                    }
                    finally
                    {
                        // The COM wrappers are released in the reverse order in which they were
                        // taken.
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(sources);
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
        /// Unlike add, a successful update leaves the form frozen and stored in temporaryForm for
        /// OnFormDataUpdateAfter to unfreeze and release. Only the refusal and exception paths undo
        /// the freeze here.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                this.temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                //update UDO from form (custom)
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                //update bom items from form - part of the handling of the "Expand on Add" - column
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);


                //retrives all data from udo
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // A refused update unfreezes and releases the form here instead of leaving
                    // that to the after-handler.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception e)
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
            }

        }


        /// <summary>
        /// Reports the update result to the object, reloads the form from it, and sets the Load
        /// user data source to "2". The finally block ends the freeze started in
        /// OnFormDataUpdateBefore and releases temporaryForm.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);

                //mark form to be fully reloaded on dab_open event - that will caused fully refresh of Base Document grid and clear IsConfigurationLocked property
                //which was not done in fake update after changed in corresponding dab_update event
                try
                {
                    DataSource sources = temporaryForm.DataSources;
                    UserDataSources userDataSources = sources.UserDataSources;

                    // When the Load lookup or the assignment throws, the catch below creates Load
                    // as a short number of size 5 and sets the same value "2".
                    UserDataSource loaded = userDataSources.Item("Load");
                    try
                    {
                        loaded.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loaded);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(sources);
                    }
                }
                catch
                {
                    // The fallback works on fresh DataSources and UserDataSources wrappers,
                    // because the ones from the try block were already released in its finally.
                    DataSource sources = temporaryForm.DataSources;
                    UserDataSources userDataSources = sources.UserDataSources;
                    try
                    {
                        UserDataSource loaded = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loaded.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loaded);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(sources);
                    }

                }
            }
            catch (Exception e)
            {
                // Errors are only reported, because the update has already been carried out.
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }


        /// <summary>
        /// Asks the object built from the form whether the entry may be deleted. If not, the delete
        /// is cancelled; if so, the BOM configurations on the form are cleared. The cancelled flag
        /// decides whether the form is released here or later in OnFormDataDeleteAfter.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            this.temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
            bool cancelled = false;

            try
            {

                //update UDO from form (custom)
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // A refusal sets cancelled so that the finally block releases the form, because no
                // after-delete cleanup is expected.
                if (!temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // Failures while clearing the BOM configurations are ignored, so they
                        // never block a delete that was allowed.
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                // An exception is treated like a refusal, so the form is released in finally.
                cancelled = true;
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
            finally
            {
                // The form is unfrozen here; it is released here only when the delete is refused,
                // otherwise OnFormDataDeleteAfter releases it.
                temporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(temporaryForm);
            }

        }

        /// <summary>
        /// Passes the delete result to the object from OnFormDataDeleteBefore. The form is released
        /// here, which matches the case where the before-handler let the delete go on.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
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
                Memory.ReleaseComObject(temporaryForm);
            }

        }

        /// <summary>
        /// Uses a local object instead of the shared field, since no later handler needs it. It
        /// reads the loaded record from the form and then fills the form from the object. Errors
        /// are logged and shown, and the form is always released.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ISubstitute udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (udo as UIUDOBean).LoadFromForm(form); 
                //load document to UDO
                (udo as UIUDOBean).LoadToFormAfterLoad(form); //load data based on central(!) udo

                // Runs after the form is filled, so any BOM configuration marks it brought in are
                // cleared.
                SubstituteDataManager.ClearBomConfigurations(form); //data source marked for expanding are cleared by default
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_Substitute form type are handled; all others are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
