/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_CtScheme", running counter
 * scheme business object checks and follow-up work around add, update, delete and load. Each
 * Before handler builds a fresh counter scheme document through the factory and fills it from the
 * form. It can cancel the action by setting the bubble event to false with a translated message.
 * The matching After handler reuses that document from the shared temporaryUdo field and passes it
 * ActionSuccess, so a Before call must precede its After call. For update and delete, the form
 * reference is also kept in temporaryForm until the After handler releases it.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Data;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.UI.Forms.Documents.QualityControl.CounterScheme;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    
    [EnableEvent("DORBEFEN_CtScheme")]
    internal partial class CounterSchemeDataEventHandler: ApplicationDataEvent 
    {
        /// <summary>
        /// Validates a new counter scheme before it is added, cancelling with the document's
        /// ErrorDescription when LoadToFormBeforeAdd returns false, or with the exception message
        /// when anything throws. The form is unfrozen and released here in every case, so
        /// OnFormDataAddAfter takes the form from the event again instead of from a field.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Kept in the shared field rather than a local because OnFormDataAddAfter calls
                // AfterAdd on this same instance.
                temporaryUdo = (ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlCounterScheme);
                ((UIUDOBean)((object)temporaryUdo)).LoadFromForm(form, true);
                if (!((UIUDOBean)((object)temporaryUdo)).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reports the add outcome to the document built in OnFormDataAddBefore. Errors go to the
        /// status bar and do not cancel anything.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ((UIUDOBean)((object)temporaryUdo)).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add, a successful check leaves the form frozen and held in temporaryForm so
        /// OnFormDataUpdateAfter can write back to it. Only a failed LoadToFormBeforeUpdate or an
        /// exception unfreezes the form, cancels the update and releases the reference here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = (ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlCounterScheme);
                ((UIUDOBean)((object)temporaryUdo)).LoadFromForm(temporaryForm, true);
                if (!((UIUDOBean)((object)temporaryUdo)).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }

            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Runs AfterUpdate with the outcome, reloads the document onto the form, then sets the
        /// form's user data source "Load" to "1". The finally block ends the freeze begun in
        /// OnFormDataUpdateBefore and releases temporaryForm whether or not anything failed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)((object)temporaryUdo)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)((object)temporaryUdo)).LoadToForm(temporaryForm);
                try
                {
                    DataSource dataSource = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource userDataSource;
                    try
                    {
                        // Throws when no "Load" source exists. The inner catch releases what it
                        // holds and rethrows, so the outer catch creates the source instead.
                        userDataSource = userDataSources.Item("Load");
                    }
                    catch
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                        throw;
                    }
                    try
                    {
                        userDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    DataSource dataSource = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {
                        // The source is created as a short number of size 5 and then given the
                        // same value "1".
                        UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Checks whether this entry may be deleted, cancelling with a translated message when
        /// CanDelete returns false or an exception occurs. The form and document are stored before
        /// the try, so both are set for the finally block and for OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = (ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlCounterScheme);
            try
            {
                temporaryForm.Freeze(true);
                ((UIUDOBean)((object)temporaryUdo)).LoadFromForm(temporaryForm);
                if (!((IUDOBean)temporaryUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                // The freeze is undone here; unless the delete is cancelled, the COM reference
                // stays in temporaryForm for OnFormDataDeleteAfter to release.
                temporaryForm.Freeze(false);
                // GetBubbleEvent returns false when this handler cancelled the delete; the
                // reference is released here only in that case.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete outcome to the document stored by OnFormDataDeleteBefore, showing any
        /// error on the status bar.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)((object)temporaryUdo)).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
            }
            finally
            {
                // Freeze(false) is called again even though OnFormDataDeleteBefore already unfroze
                // the form. The reference held since that handler is then released.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Lets a counter scheme document adjust the form after a record loads. A local document is
        /// used because no After step needs it. Errors are registered and displayed, and the form
        /// is released in every case.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ICounterScheme udo = (ICounterScheme)UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlCounterScheme);
                ((UIUDOBean)((object)udo)).LoadFromForm(form);
                ((UIUDOBean)((object)udo)).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Accepts only events whose FormTypeEx matches "DORBEFEN_CtScheme" exactly, the same value
        /// given to the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
