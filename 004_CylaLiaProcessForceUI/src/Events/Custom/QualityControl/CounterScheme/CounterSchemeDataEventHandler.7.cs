/*
 * Handles data events of the counter scheme form by building a counter scheme object from the form
 * and letting it check or react around each add, update, delete and load. The before-add,
 * before-update and before-delete handlers each create a fresh object in the shared temporaryUdo
 * field. They can stop the action by setting the bubble event to false with a translated message.
 * The matching after handler then passes the action's success flag to that same object. Update and
 * delete also keep the still-frozen form in the shared temporaryForm field for the after handler
 * to unfreeze and release, so each after call expects its before call to have run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.Translations;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.DI.Database.Extensions;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.DI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_CtScheme")]
    internal partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes and releases the form whether the checks pass, fail
                // or throw.
                form.Freeze(true);

                // Stored in the shared field so OnFormDataAddAfter reports the outcome to this
                // same object.
                temporaryUdo = (ICounterScheme)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);

                // A false return means the object rejected the form data; its ErrorDescription
                // fills the translated message and the add is cancelled.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                // A failure while loading also cancels the add instead of letting it go on.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", e.Message));
            }
            finally
            {
                form.Freeze(false);

                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // If temporaryUdo was never assigned, the cast yields null and the call throws; that
            // exception is logged and shown below.
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                // Unlike the before handler, no bubble flag is set here; the error is only logged
                // and shown on the status bar.
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", e.Message);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the shared field, not a local: on success the form stays frozen and
                // unreleased until OnFormDataUpdateAfter unfreezes and releases it.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);

                temporaryUdo = (ICounterScheme)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // Because the update is cancelled on rejection, the form is unfrozen and
                    // released here rather than in the after handler.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception e)
            {
                // Same cleanup as a rejection; temporaryForm was assigned by the first statement,
                // so it is set even when a later step throws.
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", e.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // After the object writes its values back to the form, a user data source named
                // Load is set to 1. This inner try uses an existing one, and the catch below adds
                // it when the lookup throws.
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var UserDataSources = dataSources.UserDataSources;
                    SAPbouiCOM.UserDataSource userDataSource;
                    try
                    {
                        userDataSource = UserDataSources.Item("Load");
                    }
                    catch
                    {
                        // The collections are released before rethrowing, since the outer catch
                        // fetches fresh references to them.
                        Memory.ReleaseComObject(UserDataSources);
                        Memory.ReleaseComObject(dataSources);
                        throw;
                    }
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(UserDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    var dataSources = temporaryForm.DataSources;
                    var UserDataSources = dataSources.UserDataSources;
                    try
                    {
                        // Added as a short number of size 5 when the lookup failed, then given the
                        // same value 1.
                        var userDataSource = UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(UserDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }

            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", e.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form held since
                // then, even when the update logic threw.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Both shared fields are filled before the try, so OnFormDataDeleteAfter works on this
            // same object and form.
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = (ICounterScheme)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
            try
            {
                temporaryForm.Freeze(true);

                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete decides from the loaded data; false cancels the delete with a fixed
                // translated message that takes no detail.
                if (!((IUDOBean)temporaryUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", e.Message));
            }
            finally
            {
                // The form is released here only on a cancel; else OnFormDataDeleteAfter does.
                temporaryForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                // Releases the form kept in the shared field since OnFormDataDeleteBefore.
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // A local object suffices because load has no paired before handler; it reads the
                // form, then writes its after-load values back.
                var udo = (ICounterScheme)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

            }
            catch (System.Exception e)
            {
                // Unlike the other handlers, logging and display happen in one call, and nothing
                // is cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {

                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the same form type named in the EnableEvent
            // attribute; other forms are not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
