/*
 * Runs the add, update, delete and load data events of DORBEFEN_CtScheme forms through a
 * counter-scheme document made by the UDO factory. Each before event builds a fresh document from
 * the form and lets it check or adjust the form; when that fails or throws, it logs the error and
 * clears the bubble flag with a translated message. The matching after event calls AfterAdd,
 * AfterUpdate or AfterDelete on the document stored in temporaryUdo, passing ActionSuccess. Update
 * and delete also keep the form in temporaryForm, so their before event must run first, and the
 * after event unfreezes and releases that form. Load keeps no state between calls.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{

    /// <summary>
    /// Data events for DORBEFEN_CtScheme. The fields below are per instance, not static, and they
    /// carry the document from each before event to its after event.
    /// </summary>
    [EnableEvent("DORBEFEN_CtScheme")]
    class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                // OnFormDataAddAfter calls AfterAdd on whatever this field holds, so it must be
                // assigned here before the add goes ahead.
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(oForm, true);
                // A false LoadToFormBeforeAdd means the document rejected the add: its
                // ErrorDescription fills the translated UdoObjectAddError message and the add is
                // stopped.
                if (!(temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", temporaryUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also stops the add; the user sees the exception text in the same
                // message that a failed check would show.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                // Runs on every path, so the form is never left frozen by this event; the form can
                // be released here because the after event takes its own reference from
                // businessObjectInfo.
                oForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            // ActionSuccess tells the document whether the add took effect; errors here can only
            // be logged and shown, not used to stop anything.
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Written by the update and delete before events and read by their after events, so one
        /// operation's before and after must not interleave with another's on the same handler.
        /// </summary>
        private ICounterScheme temporaryUdo;
        /// <summary>
        /// Holds the frozen form between the before and after events; it is released by the after
        /// event, or by the before event when the operation is stopped.
        /// </summary>
        private SAPbouiCOM.Form temporaryForm;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                // The freeze is left on when the check passes; the finally in
                // OnFormDataUpdateAfter unfreezes and releases the form.
                temporaryForm.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);
                // On rejection the form is unfrozen and released in this branch instead of waiting
                // for the after event.
                if (!(temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate gets ActionSuccess; LoadToForm then writes the document back into the
            // form that has stayed frozen since the before event.
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as API.Core.UIUDOBean).LoadToForm(temporaryForm);
                // Sets the form's user data source Load to 1. The first attempt looks it up by
                // name; if the lookup or the assignment throws, the catch below adds Load as a
                // short number of size 5 and sets it there.
                try
                {
                    SAPbouiCOM.DataSource ds = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = ds.UserDataSources;
                    SAPbouiCOM.UserDataSource userLoad;
                    try
                    {
                        userLoad = userDataSources.Item("Load");
                    }
                    catch
                    {
                        // Only the two COM objects obtained so far are released, since userLoad
                        // was never assigned, and the rethrow sends control to the Add path.
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(ds);
                        throw;
                    }
                    try
                    {
                        userLoad.ValueEx = "1";
                    }
                    finally
                    {
                        // Releases from the innermost object, userLoad, out to the DataSources
                        // object.
                        Core.DI.Tools.Memory.ReleaseComObject(userLoad);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
                catch
                {
                    // A fresh DataSources reference is taken because the ones from the first
                    // attempt were already released.
                    SAPbouiCOM.DataSource ds = temporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = ds.UserDataSources;
                    try
                    {
                        SAPbouiCOM.UserDataSource userLoad = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userLoad.ValueEx = "1";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(userLoad);
                        }
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }

                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally
            {
                // This is the unfreeze and release that OnFormDataUpdateBefore left for later; it
                // runs even when AfterUpdate or LoadToForm throws.
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm);
                // A false CanDelete stops the delete with a message that carries no further
                // detail.
                if (!temporaryUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // Releases the form only when the delete was stopped; otherwise temporaryForm
                // stays held for OnFormDataDeleteAfter to release.
                if (!GetBubbleEvent())
                    Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterDelete works on the document loaded in the before event, with ActionSuccess
            // saying whether the delete took effect.
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
            }
            finally
            {
                // Unfreezes and releases the form kept by OnFormDataDeleteBefore.
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load carries nothing over: a local document reads the form and LoadToFormAfterLoad
            // writes back into it, and any error is both logged and shown.
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                ICounterScheme udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.CounterScheme);
                (udo as API.Core.UIUDOBean).LoadFromForm(oForm);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(oForm);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == compares ordinally, so a FormTypeEx that differs only in letter case does
            // not match.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }

}
