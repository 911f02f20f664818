/*
 * Handles data events for forms of type "PreferredVendorsForm", using a preferred-vendors document
 * built from the form's current data. Before an update or delete, that document validates the data
 * and can cancel the event; it is kept in tempUdo so the after-update handler can write it back to
 * the form. Updates are refused when the parent form named in the "ParentForm" user data source is
 * empty or no longer open. After an update, a second document is built, the parent form is
 * activated, menu "1304" is triggered, and focus returns to this form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Documents.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the update if the parent form is gone or the document rejects the form data; on
        /// a failed check its error text is passed on.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document replaces tempUdo on every update, so OnFormDataUpdateAfter works with
            // the data captured here.
            tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfPreferredVendors) as IPreferredVendors;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                string parentFormId = GetParentFormId(form);
                if (string.IsNullOrEmpty(parentFormId))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }
                try
                {
                    // Looking up the parent form only checks that it is still open; the lookup
                    // throws when it is not, and the returned object is released at once.
                    Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                }
                catch
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                // Freezing comes after the early returns; those returns still pass through the
                // finally, which unfreezes and releases the form.
                form.Freeze(true);
                ((tempUdo as UIUDOBean)).LoadFromForm(form, true);
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception cancels the update and is also logged and shown, so a failure
                // never lets the update go through silently.
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the update attempt. On success it reloads tempUdo into the form and returns
        /// it to OK mode. It then rebuilds a document from the form and, if the parent form is
        /// open, activates the parent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    // When the update failed, tempUdo is not written back and the mode is left
                    // unchanged.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((tempUdo as UIUDOBean)).LoadToForm(form);
                        try
                        {
                            var dataSources = form.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            // A missing "Load" data source throws here; the empty catch swallows
                            // that, so the form still goes to OK mode.
                            var udsLoad = userDataSources.Item("Load");
                            try
                            {
                                udsLoad.ValueEx = 5.ToString();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(udsLoad);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        catch { }
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
                try
                {
                    // This is a second document, separate from tempUdo, filled from the form after
                    // it was reloaded above; its AfterUpdate receives the update's success flag.
                    var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfPreferredVendors) as IPreferredVendors;
                    ((document as UIUDOBean)).LoadFromForm(form);

                    string parentFormId = GetParentFormId(form);
                    // With no parent form recorded, nothing else happens; the outer finally still
                    // releases this form.
                    if (string.IsNullOrEmpty(parentFormId))
                        return;

                    Form parentForm = null;
                    try
                    {
                        // A closed parent form makes this lookup throw; parentForm stays null, and
                        // the method returns below.
                        parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                    }
                    catch
                    { }
                    if (parentForm == null)
                        return;
                    try
                    {
                        (document as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                        parentForm.Select();
                        // The menu is activated while the parent form is selected, and only after
                        // that is focus moved back to this form.
                        ConnectionHolder.Application.Menus.Item("1304").Activate();
                        form.Select();
                        SetBubbleEvent(false);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(parentForm);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                // This form is released however the method exits, including the early returns
                // above.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Cancels the delete when tempUdo reports that the record cannot be deleted, passing its
        /// error text on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // tempUdo is replaced here as well, so its content always comes from the last
            // before-update or before-delete event.
            tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.pfPreferredVendors) as IPreferredVendors;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((tempUdo as UIUDOBean)).LoadFromForm(form);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// An error while preparing loaded data is reported, and the record still opens.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is unfrozen and released in every case, and an error is only logged, so the
            // record is still shown.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPreferredVendors document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.pfPreferredVendors) as IPreferredVendors;
                (document as UIUDOBean).LoadFromForm(form, true);
                (document as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Loading data into the form can switch it to update mode. This check runs in the
                // finally, so a freshly loaded record is shown in OK mode even after an error.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms whose type is exactly "PreferredVendorsForm" are handled; every
        /// other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Reads the parent form's id from the "ParentForm" user data source. The data source item
        /// and its collections are released in the finally after the value is read.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var udsPerenetForm = userDataSources.Item("ParentForm");
            try
            {
                return udsPerenetForm.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(udsPerenetForm);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
