/*
 * Handles SAP Business One data events (add, update, delete and load) for counter scheme forms.
 * Each before-event copies the form's values into a counter scheme object made by UdoFactoryClass
 * and lets it check or adjust the form. If that fails, SetBubbleEvent(false, ...) cancels the
 * action with a translated message. The matching after-event hands ActionSuccess to the object
 * kept in the shared temporaryUdo field, so each after-handler depends on its before-handler
 * having run first on this instance. For update and delete, the form reference also stays in the
 * temporaryForm field from the before-event until the after-event unfreezes and releases it.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using CylaLia.ProcessForce.API.Extensions;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Fills a fresh object from the form and lets LoadToFormBeforeAdd write back into it. A
        /// false result cancels the add and shows the object's ErrorDescription. The object stays
        /// in temporaryUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form temporaryForm = businessObjectInfo.CurrentForm;
                try
                {
                    temporaryForm.Freeze(true);
                    temporaryUdo = temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                    if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(temporaryForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", (temporaryUdo as IUDOBean).ErrorDescription));
                }
                catch (Exception e)
                {
                    // Exceptions are logged and turned into a cancelled add instead of reaching
                    // SAP.
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", e.Message));
                }
                finally
                {
                    // Runs on success and failure alike, so the form never stays frozen and this
                    // local COM reference is always released.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                // Rethrows unchanged; only errors outside the inner block, such as reading
                // CurrentForm or the finally steps, get here.
                throw;
            }
        }

        /// <summary>
        /// Passes the add outcome to the object stored by OnFormDataAddBefore. If none was stored,
        /// the cast yields null, and the resulting exception is logged and shown in the status bar.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                Form temporaryForm = businessObjectInfo.CurrentForm;
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage("UdoObjectAddError", e.Message);
                }
                finally
                {
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
		
        /// <summary>
        /// The form goes into the temporaryForm field and is left frozen on success. It is released
        /// here only when the update is cancelled; otherwise OnFormDataUpdateAfter unfreezes and
        /// releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // Unfreezes before cancelling so the form can redraw while the error message
                    // shows.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", (temporaryUdo as IUDOBean).ErrorDescription));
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
        /// Reports the update outcome, writes the object's values back into the form, then sets the
        /// user data source "Load" to "1" so the form can tell a reload happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);

                    DataSource sources = temporaryForm.DataSources;
                    UserDataSources udss = sources.UserDataSources;
                    try
                    {
                        // Item throws when "Load" does not exist yet, which sends control to the
                        // catch below to create it.
                        UserDataSource ds = udss.Item("Load");
                        ds.ValueEx = "1";
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(udss);
                        Memory.ReleaseComObject(sources);
                    }
                    catch
                    {
                        // Releases the collections taken before the failure and fetches them
                        // again, then adds "Load" as a short number of size 5 set to "1".
                        Memory.ReleaseComObject(udss);
                        Memory.ReleaseComObject(sources);
                        sources = temporaryForm.DataSources;
                        udss = sources.UserDataSources;
                        UserDataSource dataSource = udss.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        dataSource.ValueEx = "1";
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(udss);
                        Memory.ReleaseComObject(sources);
                    }
                }
                catch (Exception ex)
                {

                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
                }
                finally
                {
                    // Ends the freeze begun in OnFormDataUpdateBefore and releases the form
                    // reference kept since then.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);

                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds an object from the form and cancels the delete when CanDelete returns false. Both
        /// the object and the form are kept in fields for OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;

                temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);

                
                try
                {
                    temporaryForm.Freeze(true);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                    if (!temporaryUdo.CanDelete())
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
                    temporaryForm.Freeze(false);
                    // The form is released only when the delete was cancelled. On success the
                    // reference is still needed by OnFormDataDeleteAfter.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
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
                    // Releases the form reference that OnFormDataDeleteBefore left in
                    // temporaryForm.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes the form after a record loads by reading it into a new object and letting
        /// LoadToFormAfterLoad adjust it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form temporaryform = businessObjectInfo.CurrentForm;                
                try
                {
                    // This local variable hides the temporaryUdo field, so loading a record leaves
                    // the object held for a pending after-event untouched.
                    ICounterScheme temporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.CounterScheme);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryform);
                    (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(temporaryform);
                }
                catch (Exception ex)
                {
                    // Load errors are logged and shown to the user but not rethrown.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(temporaryform);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of this type are handled; the string matches the EnableEvent
                // attribute on the class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
            }
            catch (Exception E)
            {
                throw;
            }
        }

    }
}
