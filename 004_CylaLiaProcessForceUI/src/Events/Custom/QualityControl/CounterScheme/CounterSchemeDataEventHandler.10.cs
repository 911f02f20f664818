/*
 * Handles SAP Business One form data events (add, update, delete and load) for the
 * DORBEFEN_CtScheme form by passing each one through a counter scheme UDO created by the factory.
 * Each before handler builds a new UDO, fills it from the form and calls its before-action check:
 * LoadToFormBeforeAdd, LoadToFormBeforeUpdate or CanDelete. A false result or an exception cancels
 * the action through SetBubbleEvent with a translated message. The matching after handler reads
 * that UDO back from the shared temporaryUdo field and reports ActionSuccess to it, so each before
 * event must run before its after event. Update and delete also share the form through
 * temporaryForm, which their after handlers unfreeze and release.
 */
using CylaLia.ProcessForce.API;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;



namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [ExtremeDebug]
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler: ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This form reference belongs to this method alone; it is released in the finally, and
            // OnFormDataAddAfter fetches its own reference from CurrentForm.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The UDO is stored in temporaryUdo rather than a local, because
                // OnFormDataAddAfter calls AfterAdd on this same instance.
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ctscheme);
                ((API.Core.UIUDOBean)temporaryUdo).LoadFromForm(form, true);

                // A false result cancels the add, and the UDO's ErrorDescription is appended to
                // the translated "UdoObjectAddError" message.
                if (!((API.Core.UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectAddError",
                        temporaryUdo.ErrorDescription));

                }
            }
            catch (Exception ex)
            {
                // The exception is logged first, and then the add is cancelled with the exception
                // text shown to the user.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                // The unfreeze runs on success, cancel and exception alike, so the form is never
                // left frozen after an add attempt.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// ActionSuccess lets the UDO react to whether the add actually went through. Errors here
        /// are only logged and shown on the status bar, with no SetBubbleEvent call.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ((API.Core.UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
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
                // The form and the UDO are kept in fields because OnFormDataUpdateAfter reads
                // both; that method unfreezes and releases the form, so this handler releases it
                // only when it cancels the update.
                temporaryForm = businessObjectInfo.CurrentForm;
                // The freeze stays on after this method returns and is lifted in the finally of
                // OnFormDataUpdateAfter, unless the update is cancelled here.
                temporaryForm.Freeze(true);
               


                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.ctscheme);
                ((API.Core.UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm, true);
                if(!((API.Core.UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // Unfrozen and released here as well as in the catch, since this method has no
                    // finally and a cancelled update would skip OnFormDataUpdateAfter.
                    temporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectUpdateError", ((API.Core.UIUDOBean)temporaryUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
            }
        }

        /// <summary>
        /// After notifying the UDO and reloading the form from it, the method sets the user data
        /// source "Load" to "1", creating it when the form does not have it yet.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               ((API.Core.UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
               ((API.Core.UIUDOBean)temporaryUdo).LoadToForm(temporaryForm);
                try
                {
                    var s = temporaryForm.DataSources;
                    var uss  =  s.UserDataSources;
                    UserDataSource us;
                    try
                    {
                        // Item throws when no "Load" data source exists. The catch releases both
                        // collections and rethrows, so the outer catch takes the path that creates
                        // the data source.
                        us = uss.Item("Load");
                    }
                    catch
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uss);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(s);
                        throw;
                    }
                    try
                    {
                        // The finally releases the data source and both collections whether or not
                        // the assignment succeeds.
                        us.ValueEx = "1";     
                    }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uss);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(s);
                    }
                }
                catch
                {
                    // A second DataSources reference is taken here, because the one from the try
                    // block was already released before the exception reached this catch.
                    var s = temporaryForm.DataSources;
                    var uss = s.UserDataSources;
                    
                    try
                    {
                        // The new data source is a short number of length 5, and it gets the same
                        // value "1" as the existing-source path.
                        var us = uss.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            us.ValueEx = "1";
                        }
                        finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us); }
                    }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uss); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(s); }
                }
                
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally {
                // This pairs with the Freeze(true) in OnFormDataUpdateBefore and ends that form's
                // shared use between the two handlers.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in temporaryForm because OnFormDataDeleteAfter unfreezes and
            // releases it.
            temporaryForm = businessObjectInfo.CurrentForm;




            // The UDO is created before the try, so an exception from the factory leaves this
            // method before the form is frozen or the finally runs.
            temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ctscheme);
            try
            {
                temporaryForm.Freeze(true);
                ((API.Core.UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);
                // If CanDelete returns false, the delete is cancelled with a fixed translated
                // message that carries no detail from the UDO.
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally{
                // The form is unfrozen here; it is released here only when the delete is
                // cancelled, because otherwise OnFormDataDeleteAfter still uses temporaryForm.
                temporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// The form was already unfrozen in OnFormDataDeleteBefore. This handler unfreezes it again
        /// and then releases the reference that the before handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((API.Core.UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// A local UDO is used here instead of temporaryUdo, so loading data does not replace the
        /// instance that a pending after handler will read.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {

                ICounterScheme tmpUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ctscheme);


                
                ((API.Core.UIUDOBean)tmpUdo).LoadFromForm(form);

                ((API.Core.UIUDOBean)tmpUdo).LoadToFormAfterLoad(form);


                    

            }
            catch (Exception ex)
            {
                // Load has no before/after cancel path, so failures are both logged and shown to
                // the user in one call.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose form type is DORBEFEN_CtScheme are handled, matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
