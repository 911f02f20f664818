/*
 * Handles the data events of forms whose type is "PreferredVendorsForm" and keeps the Item Master
 * Data form that opened them in step. Before an update, it checks that the parent form named in
 * the "ParentForm" user data source is still open. It then reads the form into a new
 * preferred-vendors document, keeps it in tempUdo and validates it. After a successful update,
 * that same tempUdo is written back to the form and the form returns to OK mode. The default
 * vendor code is then copied to the parent form. OnFormDataUpdateBefore must therefore run before
 * OnFormDataUpdateAfter, and each COM object taken from the UI is released in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// Data event handler that handles actions on BO Forms of type "PreferredVendorsForm"
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Returns true for event initiated on form of type "PreferredVendorsForm"
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        /// <returns></returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive comparison against the same form type named in the
            // EnableEvent attribute, so events from any other form type return false.
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Initialise UDOBean objects
        /// Check if the parent Item Master Data form is still open
        /// Load data from form to UDOBean and run LoadToFormBeforeUpdate
        /// Set Bubble flags
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempUdo is replaced on every before-update and is read again in
                // OnFormDataUpdateAfter, which writes the values captured here back to the form.
                tempUdo = UdoFactoryClass.CreateDocument<IPreferredVendors>();

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    // An empty or null UID in the "ParentForm" user data source refuses the update
                    // with a status bar message, just as a closed parent form does below.
                    string parentFormUID = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormUID))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // Forms.Item throws when no open form has this UID, which is caught below.
                        // The returned form is released at once because only its existence is
                        // checked here.
                        Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormUID));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    // Freezing stops redraw while the bean reads and writes the form. The finally
                    // below also runs for the early returns above, so the form reference is
                    // released on every path.
                    form.Freeze(true);

                    //----------------------------------------------------------
                    // LoadFromForm / Before
                    ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                    // A false result cancels the update and passes the bean's ErrorDescription on
                    // as the message.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, ((IUDOBean)tempUdo).ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the update, besides being logged and shown.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, expected: true, ex: ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Update form of the document
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    try
                    {
                        form.Freeze(true);
                        // The form is refreshed from tempUdo only when the update succeeded. The
                        // parent-form block further down still runs either way.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            ((UIUDOBean)tempUdo).LoadToForm(form);

                            try
                            {
                                var dataSources = form.DataSources;
                                var userDataSources = dataSources.UserDataSources;
                                // Item throws if the form has no "Load" user data source. The
                                // empty catch below swallows that, so the switch to OK mode still
                                // happens.
                                var loadParameter = userDataSources.Item("Load");
                                try
                                {
                                    loadParameter.ValueEx = 5.ToString();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(loadParameter);
                                    Memory.ReleaseComObject(userDataSources);
                                    Memory.ReleaseComObject(dataSources);
                                }
                            }
                            catch
                            {
                                // ignored
                            }

                            // Switching to OK mode after the values are written back means the
                            // form does not remain in a changed state.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, expected: true, ex: ex);
                    }
                    finally
                    {
                        // The form is unfrozen here, before the block below reads it again and
                        // touches the parent form.
                        form.Freeze(false);
                    }

                    try
                    {
                        // A fresh document is read from the form, which holds tempUdo's values
                        // after a successful update, to obtain the default vendor code.
                        var document = UdoFactoryClass.CreateDocument<IPreferredVendors>();
                        ((UIUDOBean)document).LoadFromForm(form);
                        
                        // A missing parent UID, or a parent that can no longer be found, returns
                        // early and skips AfterUpdate and SetBubbleEvent. The outer finally still
                        // releases the form.
                        string parentFormUID = GetParentFormId(form);
                        if (string.IsNullOrEmpty(parentFormUID))
                            return;

                        Form parentForm = null;

                        try
                        {
                            parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                        }
                        catch
                        {
                            //ignore
                        }

                        // parentForm stays null when Forms.Item threw above.
                        if (parentForm == null)
                            return;

                        // The vendor code is written into the parent form's item "16" by
                        // SetDefaultVendor, and the parent reference is released immediately
                        // afterwards.
                        SetDefaultVendor(parentForm, document.GetDefaultVendorCode());
                        Memory.ReleaseComObject(parentForm);
                        
                        ((UIUDOBean)document).AfterUpdate(businessObjectInfo.ActionSuccess);
                        // Setting the bubble flag to false here happens only after the parent
                        // window has been updated; an error in this block is reported.
                        SetBubbleEvent(false);
                    }
                    catch (Exception ex)
                    {
                        // Errors while updating the parent are displayed but not rethrown, so the
                        // handler still reaches the release of the form.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, expected: true, ex: ex);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Check if preferred vendor can be deleted
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempUdo is overwritten here too. If CanDelete returns false, the delete is
                // cancelled and the bean's ErrorDescription is passed on.
                tempUdo = UdoFactoryClass.CreateDocument<IPreferredVendors>();
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    //----------------------------------------------------------
                    // LoadFromForm //Before

                    ((UIUDOBean)tempUdo).LoadFromForm(form);

                    if (!((IUDOBean)tempUdo).CanDelete())
                        SetBubbleEvent(false, ((IUDOBean)tempUdo).ErrorDescription);
                }
                catch (Exception ex)
                {
                    // An exception while checking also cancels the delete.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, expected: true, ex: ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// No action
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// No action
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Load data to form from UDOBean
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // A new document is created with an empty string argument. It is loaded from
                    // the form with isNew set to true, and then LoadToFormAfterLoad writes to the
                    // form.
                    var t = UdoFactoryClass.CreateDocument<IPreferredVendors>(string.Empty);

                    ((UIUDOBean)t).LoadFromForm(form, isNew: true);

                    ((UIUDOBean)t).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, expected: true, ex: ex);
                }
                finally
                {
                    // A form left in update mode after loading is returned to OK mode, even when
                    // loading threw.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Get the <see cref="SAPbouiCOM.Form.UniqueID"/> of <see cref="Form"/> which initialized PreferredVendorsForm
        /// </summary>
        /// <param name="form"></param>
        /// <returns></returns>
        private string GetParentFormId(Form form)
        {
            // Reads the parent form's UID from the "ParentForm" user data source. The value is
            // read inside try, so all three COM references are released even if reading ValueEx
            // throws.
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var parentForm = userDataSources.Item("ParentForm");
            try
            {
                return parentForm.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(parentForm);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Sets the Value of the EditText behind item "16" on the given form. If that item's
        /// Specific is not an EditText, the as cast yields null and the assignment throws, and
        /// OnFormDataUpdateAfter catches and displays the error.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            var items = form.Items;
            var vendorCodeItem = items.Item("16");
            var vendorCodeEditText = vendorCodeItem.Specific as EditText;

            try
            {
                vendorCodeEditText.Value = vendorCode;
            }
            finally
            {
                // The COM references are released in reverse order of acquisition, on both the
                // success and the failure path.
                Memory.ReleaseComObject(vendorCodeEditText);
                Memory.ReleaseComObject(vendorCodeItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
