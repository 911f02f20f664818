/*
 * Checks and post-processes counter scheme records on one form type during the add, update, delete
 * and load data events. Each Before handler gets a fresh counter scheme object from the factory,
 * fills it from the form and lets it check or adjust the form. A false bubble event with a
 * translated message cancels the operation. The object is kept in a field so that the matching
 * After handler can pass ActionSuccess to that same instance, which means each Before call must
 * run before its After call. Update and delete also keep the form in a field; on success their
 * Before handler leaves it unreleased, and for update still frozen, for the After handler to
 * finish. Errors are logged, then cancel the operation in Before handlers or show a status bar
 * message in After handlers.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [extreme]
    [EnableEvent("DORBEFEN_CtScheme")]
    class CounterSchemeDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// The form is frozen while the object reads it and writes its pre-add changes, so the
        /// screen is not redrawn in between.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
               
                form.Freeze(true);
                // Stored in the field rather than a local because OnFormDataAddAfter reports the
                // add result to this same instance.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udCounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and shows the object's own ErrorDescription
                // inside the translated message.
                if (!((temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form)))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", this.temporaryUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a record is never added after a failed
                // check.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
            }
            finally
            {
                // The form is a local here, so it is unfrozen and released whatever the outcome;
                // the After handler reads CurrentForm again.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Depends on temporaryUdo set by OnFormDataAddBefore; ActionSuccess tells the object
        /// whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true  , ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add, the form is kept in temporaryForm and, on success, is neither unfrozen nor
        /// released here; OnFormDataUpdateAfter's finally block does both.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udCounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                
                if (!((temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm)))
                {
                    // On rejection the form is unfrozen and released here, because the update is
                    // cancelled.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", temporaryUdo.ErrorDescription));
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
        /// Reports the update result, reloads the form from the object, then sets the user data
        /// source named Load to 1.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // If looking up Load or assigning its value throws, the outer catch adds a new
                // Load source of type short number, size 5, and sets it to 1.
                try
                {
                    DataSource dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource loadSource;
                    try
                    {
                        loadSource = userDataSources.Item("Load");
                    }
                    catch
                    {
                        // These references are released before the rethrow; the catch block below
                        // fetches fresh ones.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                        throw;
                    }
                    try
                    {
                        loadSource.ValueEx = "1";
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
                    DataSource dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        UserDataSource loadSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadSource.ValueEx = "1";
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
                StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form kept
                // there, even if the code above threw.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// The form and the object are assigned before the try block so that the finally block and
        /// OnFormDataDeleteAfter can use them.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udCounterScheme);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete returning false cancels the delete with a fixed translated message.
                if (!temporaryUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // The form is released only when the delete has been cancelled; otherwise it stays
                // in the field for OnFormDataDeleteAfter to release.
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
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
            }
            finally
            {
                // OnFormDataDeleteBefore already unfroze the form, so this call only makes sure it
                // is not left frozen before release.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                // A local object that is not stored, because no After step follows a load; it
                // reads the loaded values and then writes its changes back to the form.
                ICounterScheme udo = UdoFactoryClass.CreateDocument("", ObjectTypes.udCounterScheme);
                (udo as UIUDOBean).LoadFromForm(form);
               (udo as UIUDOBean).LoadToFormAfterLoad(form);

            }

            catch (Exception ex)
            {
                // Unlike the other handlers, the error is both logged and shown directly, since
                // there is no operation to cancel.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles only forms whose FormTypeEx is "DORBEFEN_CtScheme". The same value is given in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match; any other form type is not handled by this class.
            return businessObjectInfo.FormTypeEx =="DORBEFEN_CtScheme";
        }
    }
}
