/*
 * Keeps a preferred-vendors form and the form that opened it in sync through the client's form
 * data events, validating and reloading a preferred-vendors document object around update, delete
 * and load. The tempUdo field is shared state: each Before handler and the load-after handler
 * build a fresh document from the form, and OnFormDataUpdateAfter reuses the one built by
 * OnFormDataUpdateBefore to write results back. After a successful update, a second document read
 * from the form supplies the default vendor code, which is written into the parent form. The
 * parent is located through the form ID stored in the "ParentForm" user data source. Every COM
 * object obtained is released in a finally block, child objects before the collections that
 * produced them.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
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
    /// Events are routed here only for forms whose FormTypeEx equals "PreferredVendorsForm", the
    /// same string HandleEvent checks.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stored in the shared field so that OnFormDataUpdateAfter can write this same
            // object's state back into the form after the save.
            tempUdo =
                UdoFactoryClass.CreateDocument("", ObjectTypes.Document_PreferredVendors) as
                    IPreferredVendors;

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                string parentFormId = GetParentFormId(form);
                if (string.IsNullOrEmpty(parentFormId))
                {
                    // With no parent ID stored, the new values could not reach the parent form, so
                    // the update is cancelled.
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                try
                {
                    // The lookup serves only as an existence check: a throw is taken to mean the
                    // parent form has been closed, so the reference is released at once.
                    var parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                    Memory.ReleaseComObject(parentForm);
                }
                catch
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                // Freeze(false) in the finally block runs even on the early returns above, where
                // the form was never frozen.
                form.Freeze(true);

                (tempUdo as UIUDOBean).LoadFromForm(form);
                // The document copies its state back into the form before the update proceeds; a
                // false result cancels the update and shows the document's error text.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, (tempUdo as IUDOBean).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                // Any exception cancels the update with its message as well as registering and
                // displaying it.
                SetBubbleEvent(false, e.Message);
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after the update attempt. This handler never cancels anything, and a failure in it
        /// is reported.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    // The form is refreshed only when the save succeeded; on failure it is left as
                    // the user edited it.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(form);
                        try
                        {
                            var dataSources = form.DataSources;
                            var userDataSources = dataSources.UserDataSources;
                            // A missing "Load" data source is ignored by the empty catch below, so
                            // the mode change still happens.
                            SAPbouiCOM.UserDataSource uds = userDataSources.Item("Load");
                            try
                            {
                                uds.ValueEx = ((int)API.Configuration.Page.MasterDataPageForms.Document_ItemDetails_PreferredVendors).ToString();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(uds);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSources);
                            }
                        }
                        catch
                        {
                        }

                        // Values written back by LoadToForm and the "Load" source are not meant to
                        // count as pending edits, so the form is returned to OK mode.
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }

                try
                {
                    // A new document is read from the form as it stands after the refresh,
                    // independent of tempUdo, to supply the default vendor code.
                    IPreferredVendors document =
                        UdoFactoryClass.CreateDocument("", ObjectTypes.Document_PreferredVendors) as
                            IPreferredVendors;

                    (document as UIUDOBean).LoadFromForm(form);
                    
                    string parentFormId = GetParentFormId(form);
                    if (!string.IsNullOrEmpty(parentFormId))
                    {
                        Form parentForm = null;
                        try
                        {
                            // A failed lookup leaves parentForm null, so a closed parent is
                            // skipped silently instead of raising an error after a save that
                            // already succeeded.
                            parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                        }
                        catch
                        {
                        }

                        if (parentForm != null)
                        {
                            try
                            {
                                SetDefaultVendor(parentForm, document.GetDefaultVendorCode());
                            }
                            finally
                            {
                                Memory.ReleaseComObject(parentForm);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                // The outer finally releases the form only after both the refresh and the parent
                // update have finished with it.
                Memory.ReleaseComObject(form);
            }
        }
        
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo =
                UdoFactoryClass.CreateDocument("", ObjectTypes.Document_PreferredVendors) as
                    IPreferredVendors;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // The document decides whether deletion is allowed; a refusal cancels the delete
                // with the document's error description.
                if (!(tempUdo as IUDOBean).CanDelete())
                {
                    SetBubbleEvent(false, (tempUdo as IUDOBean).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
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
            try
            {
                // Everything here sits inside a try with an empty catch, so a form lacking the
                // "Load" source still loads normally.
                Form form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var uds = userDataSources.Item("Load");
                try
                {
                    // Sets the "Load" source to the Start page value before data arrives; a
                    // successful update sets it to the preferred-vendors page value instead.
                    uds.ValueEx = ((int)API.Configuration.Page.MasterDataPageForms.Start).ToString();
                }
                finally
                {
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo =
                UdoFactoryClass.CreateDocument("", ObjectTypes.Document_PreferredVendors) as
                    IPreferredVendors;

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The document is read from the freshly loaded form and written straight back, so
                // its LoadToForm runs on every record load.
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Writing values during the load can leave the form in update mode; resetting to
                // OK runs even if the round trip threw.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the attribute's form type exactly; any other form type is not handled.
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Returns the ValueEx string of the "ParentForm" user data source, which callers pass to
        /// Forms.Item; an empty string means no parent is recorded.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var uds = userDataSources.Item("ParentForm");
            try
            {
                // The value is captured before the finally block releases the COM objects it came
                // from.
                return uds.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Writes vendorCode into the edit text of the parent form's item "16"; the caller owns and
        /// releases the parent form itself.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            var items = form.Items;
            var item = items.Item("16");
            var editTextItem = item.Specific as EditText;
            try
            {
                editTextItem.Value = vendorCode;
            }
            finally
            {
                Memory.ReleaseComObject(editTextItem);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
