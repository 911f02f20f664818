/*
 * Handles business-object data events for forms of type DORBEFEN_Trade by passing each add, update
 * and delete through a Trade document that UdoFactoryClass builds. Each Before handler stores the
 * current form and a new document in the shared TemporaryForm and TemporaryUdo members, freezes
 * the form and loads the document from it. The matching After handler reports ActionSuccess to
 * that same document, then unfreezes and releases the stored form. Because both handlers share
 * those members, a Before call must come before its After call on the same instance, with no other
 * Before call in between. Load events use only local variables, so they need no pairing.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{

    /// <summary>
    /// HandleEvent compares FormTypeEx against the same string used in this attribute.
    /// </summary>
    [EnableEvent("DORBEFEN_Trade")]
    class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
        {
        }

        /// <summary>
        /// Fills the Trade document from the form and writes it back before an add. If that fails,
        /// the form is unfrozen and released at once, and SetBubbleEvent receives false with the
        /// error text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form captured here is unfrozen and released by the matching After handler
                // (here when the add is cancelled), so Before and After must run in pairs on this
                // instance.
                TemporaryForm = businessObjectInfo.CurrentForm;

                this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // The release happens here because this catch swallows the exception, so the
                    // caller only sees what was passed to SetBubbleEvent.
                    TemporaryForm.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                }
            }
            catch (Exception exc)
            {
                // A bare throw rethrows with the original stack trace. This same outer wrapper
                // appears in every handler and adds no handling of its own.
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document prepared by OnFormDataAddBefore. The finally
        /// unfreezes and releases the stored form whether AfterAdd succeeds or throws, and errors
        /// are displayed rather than rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Follows the same sequence as the add pair, except that LoadToFormBeforeUpdate replaces
        /// the add variant when writing the document back to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                }
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// After a successful update, the document is written back to the stored form and the user
        /// data source Load is set to 2, whether or not that source already exists.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // A failed update returns here, but control still passes through the outer
                    // finally, so the form is unfrozen and released without being reloaded.
                    if (!businessObjectInfo.ActionSuccess)
                        return;
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                    // Both COM wrappers are kept in variables so the finally below can release
                    // them, user data sources first and then the data sources collection.
                    var dataSources = TemporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        try
                        {
                            // If Item throws, the catch below creates the source instead. Any
                            // failure of Item, not only a missing source, takes that Add path.
                            var loadSource = userDataSources.Item("Load");
                            try
                            {
                                loadSource.ValueEx = "2";
                            }
                            finally
                            {
                                DI.Tools.Memory.ReleaseComObject(loadSource);
                            }
                        }
                        catch
                        {
                            // Creates the source as a short number of length 5, then sets it to
                            // the same value the existing-source path uses.
                            var loadSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                loadSource.ValueEx = "2";
                            }
                            finally
                            {
                                DI.Tools.Memory.ReleaseComObject(loadSource);
                            }
                        }
                    }
                    finally
                    {
                        DI.Tools.Memory.ReleaseComObject(userDataSources);
                        DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Unlike add and update, this handler always unfreezes the form in its finally. It
        /// releases the form only when the delete is refused or fails; otherwise the form stays
        /// stored for OnFormDataDeleteAfter to release.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // When CanDelete returns false, the translated message receives the document's
                    // Code as its argument and SetBubbleEvent receives false.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // cancelled is true on both refusal paths, CanDelete returning false or any
                    // step in the try throwing, and only then is the form released here.
                    if (cancelled)
                        DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Reports the delete outcome to the stored document, unfreezes the form again and releases
        /// the form kept by OnFormDataDeleteBefore, even if AfterDelete throws.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Works on a local form and document instead of the shared members, so it leaves
        /// TemporaryForm and TemporaryUdo untouched between a Before and After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                ITrade udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade);
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                    // After loading, any form that is not in view mode is switched to OK mode,
                    // while a form in view mode keeps its mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Handles an event only when FormTypeEx equals DORBEFEN_Trade exactly, using
        /// case-sensitive string equality, and returns false for every other form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
            }
            catch (Exception exc)
            {
                throw;
            }
            finally
            {
            }
        }
    }
}
