/*
 * Checks and syncs counter scheme documents on forms whose FormTypeEx is "DORBEFEN_CtScheme"
 * around add, update, delete and load data events. Each Before handler creates a counter scheme
 * document with UdoFactoryClass and fills it from the form. It cancels the event with a translated
 * message when the document rejects the operation or an exception is raised. The document is kept
 * in the shared temporaryUdo field so the matching After handler can pass ActionSuccess to it.
 * Update and delete also keep the form in temporaryForm, so each Before call needs its own After
 * call before another Before overwrites these fields.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.CounterScheme;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.CounterScheme
{
    [EnableEvent("DORBEFEN_CtScheme")]
    partial class CounterSchemeDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Creates a fresh counter scheme in temporaryUdo, which OnFormDataAddAfter reads later.
        /// The form itself is only a local reference and is released in this method's finally
        /// block, so no form reference carries over to the After event.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The freeze lasts while the document reads from and writes back to the form;
                    // the finally block unfreezes it on every path, including the early return.
                    form.Freeze(true);
                    temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptCounterScheme);

                    (temporaryUdo as UIUDOBean).LoadFromForm(form,true);
                    // A false result means the document rejected the add; its ErrorDescription
                    // becomes the argument of the translated message and the add is cancelled
                    // through the bubble event.
                    if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and turned into a cancellation of the add instead of
                    // propagating to the caller.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectAddError", ex.Message));
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Depends on temporaryUdo from the preceding OnFormDataAddBefore; ActionSuccess tells the
        /// document whether the add took effect. Errors are logged and shown in the status bar
        /// instead of setting the bubble event.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    return;
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("UdoObjectAddError", ex.Message);
                    return;
                }
                finally
                {
                    // Releases only the COM reference obtained from CurrentForm.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike add, the form is kept in temporaryForm and there is no finally block. On success
        /// it stays frozen and unreleased until OnFormDataUpdateAfter unfreezes and releases it; on
        /// rejection or exception it is unfrozen and released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    temporaryForm = businessObjectInfo.CurrentForm;
                    temporaryForm.Freeze(true);
                    temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptCounterScheme);

                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm,true);
                    if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                    {
                        // Failure path: the unfreeze and release happen here by hand, because on
                        // success both are left to OnFormDataUpdateAfter.
                        temporaryForm.Freeze(false);
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                        Memory.ReleaseComObject(temporaryForm);
                    }
                }
                catch (Exception ex)
                {
                    temporaryForm.Freeze(false);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectUpdateError", ex.Message));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Completes the update begun in OnFormDataUpdateBefore, using its temporaryUdo and the
        /// still frozen temporaryForm. The document is told whether the update succeeded and is
        /// then written back to the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                    // Sets the form's user data source "Load" to "1" and creates it when needed.
                    // If looking it up throws, the inner catch releases the collections it fetched
                    // and rethrows. The outer catch then fetches fresh collections, adds "Load" as
                    // a short number of length 5 and sets the value.
                    try
                    {
                        var ds = temporaryForm.DataSources;
                        var uds = ds.UserDataSources;
                        SAPbouiCOM.UserDataSource loadDs;
                        try
                        {
                            loadDs = uds.Item("Load");
                        }
                        catch
                        {
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(ds);
                            throw;
                        }
                        // The item, the collection and DataSources are released in the finally
                        // block, in reverse order of retrieval.
                        try
                        {
                            loadDs.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadDs);
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    catch
                    {
                        var ds = temporaryForm.DataSources;
                        var uds = ds.UserDataSources;
                        try
                        {
                            var loadDs = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                loadDs.ValueEx = "1";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(loadDs);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    return;
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("UdoObjectUpdateError", ex.Message);
                    return;
                }
                finally
                {
                    // Ends the freeze begun in OnFormDataUpdateBefore and releases the form
                    // reference held since then, on success and error paths alike.
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds a counter scheme from the form and asks whether it may be deleted; if not, the
        /// delete is cancelled with a translated message. Here LoadFromForm is called without the
        /// second argument that add and update pass.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptCounterScheme);
                try
                {
                    temporaryForm.Freeze(true);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                    if (!((IUDOBean)temporaryUdo).CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectCannotDeleteThisEntry"));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("UdoObjectDeleteError", ex.Message));
                    return;
                }
                finally
                {
                    // GetBubbleEvent shows whether the delete is still going ahead. If either
                    // branch above cancelled it, the form is released now. Otherwise temporaryForm
                    // is kept for OnFormDataDeleteAfter, which releases it.
                    temporaryForm.Freeze(false);
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses temporaryUdo and temporaryForm from OnFormDataDeleteBefore; ActionSuccess reports
        /// whether the delete took effect.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                    return;
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("UdoObjectDeleteError", ex.Message);
                    return;
                }
                finally
                {
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form: a local counter scheme is read from the
        /// form and then writes its load-time values back. Nothing is stored in the shared fields,
        /// so this handler does not depend on the add, update and delete pairs.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    ICounterScheme udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptCounterScheme);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    return;
                }
                catch (Exception ex)
                {
                    // Logs the error and shows it in a single call; the exception does not
                    // propagate further.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_CtScheme" exactly. The == comparison
        /// is ordinal and case-sensitive, so a type that differs only in letter case yields false.
        /// </summary>
        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
