/*
 * Validates and finalises add, update and delete events on the substitute form, and refreshes the
 * form after each data load. Each "before" handler builds a new substitute business object from
 * the form and asks it to approve the change. If it refuses or throws, SetBubbleEvent(false, ...)
 * cancels the action with a translated message. The object is kept in temporaryUdo, and for update
 * and delete the form is kept in temporaryForm, so each "after" handler relies on its "before"
 * handler having run on this instance first. COM objects taken from the form are released through
 * Memory.ReleaseComObject, mostly in finally blocks.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    /// <summary>
    /// This handler is enabled only for the "DORBEFEN_Substitute" form type, and HandleEvent applies
    /// the same check to each event.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Substitute")]
    [Log]
    partial class SubstitutesDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen so the bean can read and write it without repainting in between. A
        /// false result from LoadToFormBeforeAdd cancels the add and reports the bean's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form PForm = businessObjectInfo.CurrentForm;
            PForm.Freeze(true);
            try
            {
                // Stored in the shared field because OnFormDataAddAfter calls AfterAdd on this
                // same object; each new add replaces whatever object an earlier event left there.
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(udoType: ObjectTypes.Substitute);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(PForm, true);
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(PForm))
                {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError",((IUDOBean)temporaryUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and also cancels the add, with the exception text as the
                // message argument.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError",e.Message));
            }
            finally
            {
                // The form is unfrozen and released on every path here, cancelled or not; the
                // add-after handler takes its own form reference from its event argument.
                PForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(PForm);
            }
        }

        /// <summary>
        /// ActionSuccess is passed on so the bean knows whether the add actually went through.
        /// Errors only go to the status bar, since the add can no longer be cancelled at this
        /// point.
        /// </summary>
        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form PForm = businessObjectInfo.CurrentForm;
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
            }
            // These start as null so the finally block releases only the objects that were
            // actually obtained.
            SAPbouiCOM.DataSources DataSources = null;
            SAPbouiCOM.UserDataSources UserDataSources = null;
            SAPbouiCOM.UserDataSource UserDataSource = null;
            try
            {
                DataSources = PForm.DataSources;
                UserDataSources = DataSources.UserDataSources;
                UserDataSource = UserDataSources.Item("ItemName");
                // Clears the "ItemName" user data source once the add has finished; any failure
                // here, including a missing source, is swallowed so the releases below still run.
                UserDataSource.ValueEx = "";
            }
            catch{}
            finally
            {
                // Objects are released in the reverse of the order they were taken.
                if (UserDataSource != null) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                if (UserDataSources != null) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                if (DataSources != null) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(PForm);
            }
        }

        /// <summary>
        /// Unlike add, the form is kept in temporaryForm and left frozen when validation passes,
        /// because OnFormDataUpdateAfter reuses it, unfreezes it and releases it. Only the cancel
        /// paths below unfreeze and release it here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(udoType: ObjectTypes.Substitute);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);
                // Runs after LoadFromForm and before LoadToFormBeforeUpdate, so whatever it
                // changes in the form or the bean is already in place when the update is checked.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm,temporaryUdo);
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError",((IUDOBean)temporaryUdo).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                // Repeats the cancel path for exceptions: unfreeze, log, cancel with the exception
                // text, release.
                temporaryForm.Freeze(false);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError",e.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// AfterUpdate receives the outcome, and LoadToForm then writes the bean back into the same
        /// form instance kept by OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
				((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).LoadToForm(temporaryForm);

                // Sets the "Load" user data source to "2". If Item fails, as when the source does
                // not exist yet, the catch adds it as a short number of length 5 and sets the same
                // value.
                try
                {
                    var DataSources = temporaryForm.DataSources;
                    var UserDataSources = DataSources.UserDataSources;
                    var UserDataSource = UserDataSources.Item("Load");
                    UserDataSource.ValueEx = "2";
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSources);
                }
                catch
                {
                    var DataSources = temporaryForm.DataSources;
                    var UserDataSources = DataSources.UserDataSources;
                    var UserDataSource = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    UserDataSource.ValueEx = "2";
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSources);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                // Ends the update cycle by unfreezing and releasing the form that
                // OnFormDataUpdateBefore froze and kept.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// The business object and form are kept in fields so that OnFormDataDeleteAfter can call
        /// AfterDelete and release the form. The form stays unreleased until that handler runs,
        /// unless the delete is cancelled here, in which case it is released here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(udoType: ObjectTypes.Substitute);
            bool deleteCancelled = false;
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm);
                // When the bean refuses the delete, the event is cancelled with a translated
                // message that takes no argument, and the flag marks the form for release below.
                if  (!((CylaLia.ProcessForce.API.Core.IUDOBean)temporaryUdo).CanDelete())
                {
				 base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
				 deleteCancelled = true;
                }
				else{
                    // Failures while clearing BOM configurations are ignored, so they never cancel
                    // an otherwise allowed delete.
                    try {
                    SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                } catch { }
				}
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError",e.Message));
                deleteCancelled = true;
            }
            finally
            {
                temporaryForm.Freeze(false);
                if (deleteCancelled) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// ActionSuccess tells the bean whether the delete happened. The finally block unfreezes
        /// the form again and releases the temporaryForm kept by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Uses a local object rather than the shared field, since no later handler needs it. The
        /// bean reads the loaded data, LoadToFormAfterLoad writes its result back, and the BOM
        /// configurations are then cleared. Errors are both logged and shown, and the form is
        /// always released.
        /// </summary>
        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form PForm = businessObjectInfo.CurrentForm;
            try
            {
                API.Documents.Inventory.Substitute.ISubstitute Substitute = API.Core.Factory.UdoFactoryClass.CreateDocument(udoType: ObjectTypes.Substitute);
                (Substitute as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(PForm);
                (Substitute as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(PForm);
                SubstituteDataManager.ClearBomConfigurations(PForm);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(PForm);
            }
        }

        /// <summary>
        /// Uses C#'s exact, case-sensitive string comparison, so only a FormTypeEx of exactly
        /// "DORBEFEN_Substitute" returns true. Events from any other form type are not handled.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute");
        }
    }
}
