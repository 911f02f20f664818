/*
 * Handles data events for forms of type "PreferredVendorsForm". Before an update it loads a
 * preferred-vendors document from the form and lets it check and rewrite the form, cancelling the
 * update if that fails. After an update it reloads the form on success, then copies the default
 * vendor code into the parent form named by the "ParentForm" user data source. Before a delete it
 * asks the document whether deletion is allowed, and after a load it refreshes the form from the
 * document. OnFormDataUpdateBefore stores its document in tempUdo and OnFormDataUpdateAfter reuses
 * it, so they must run in that order for one update.
 */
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
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// HandleEvent filters on the same form type string as this attribute.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the update through SetBubbleEvent(false) in three cases: the parent form id is
        /// empty, the parent form cannot be fetched, or LoadToFormBeforeUpdate returns false. The
        /// tempUdo created here is read again in OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.conPF_UDO_PreferredVendors) as IPreferredVendors;
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    string parentFormId = GetParentFormId(form);

                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        // An empty id means no parent was recorded, and it is reported with the
                        // same message as a closed parent form.
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    try
                    {
                        // Forms.Item throws when no open form has this id, which the catch reports
                        // as a closed parent. The returned form is only a presence check, so it is
                        // released at once.
                        Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The Freeze(false) in the finally below also runs after the early returns
                    // above.
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    // A false result means the document rejected the form's data, and its
                    // ErrorDescription becomes the cancel message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    // Any exception also cancels the update before being logged and shown.
                    SetBubbleEvent(false, exception.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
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
        /// Only when ActionSuccess is true is the form reloaded from tempUdo and set to OK mode.
        /// The parent sync further down runs whether or not the save succeeded, using a fresh
        /// document read from the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    try
                    {
                        form.Freeze(true);

                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as UIUDOBean).LoadToForm(form);

                            try
                            {
                                DataSource dt = form.DataSources;
                                UserDataSources uds = dt.UserDataSources;

                                // Fetching and writing "Load" sits inside an empty catch, so a
                                // form without that data source still reaches the mode change.
                                UserDataSource userDS = uds.Item("Load");
                                try
                                {
                                    userDS.ValueEx = 5.ToString();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(userDS);
                                    Memory.ReleaseComObject(uds);
                                    Memory.ReleaseComObject(dt);
                                }
                            }
                            catch { }

                            // Reached only on a successful save; a failed save leaves the form's
                            // mode unchanged.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Errors while reloading are shown but do not stop the parent sync below.
                        ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                    try
                    {
                        // A new document is built from the form instead of reusing tempUdo, so the
                        // default vendor comes from what the form holds after the reload.
                        IPreferredVendors vendors = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.conPF_UDO_PreferredVendors) as IPreferredVendors;

                        (vendors as UIUDOBean).LoadFromForm(form);

                        string parentFormId = GetParentFormId(form);

                        // With no parent id, or with the parent no longer open, the sync and
                        // AfterUpdate are skipped silently.
                        if (string.IsNullOrEmpty(parentFormId)) return;

                        Form parentForm = null;

                        try
                        {
                            parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                        }
                        catch { }

                        if (parentForm == null) return;

                        try
                        {
                            // The code from GetDefaultVendorCode is written into item "16" of the
                            // parent form by SetDefaultVendor, and the parent is released even if
                            // that write throws.
                            SetDefaultVendor(parentForm, vendors.GetDefaultVendorCode());
                        }
                        finally
                        {
                            Memory.ReleaseComObject(parentForm);
                        }

                        (vendors as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                        SetBubbleEvent(false);
                    }
                    catch (Exception exception)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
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
        /// Cancels the delete with the document's ErrorDescription when CanDelete returns false. If
        /// loading or checking throws, the exception message becomes the cancel message instead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.conPF_UDO_PreferredVendors) as IPreferredVendors;
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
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

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Fills a document from the freshly loaded form, then lets LoadToFormAfterLoad write back
        /// into it. The finally turns update mode back into OK mode even when loading throws.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IPreferredVendors vendors = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.conPF_UDO_PreferredVendors) as IPreferredVendors;

                    (vendors as UIUDOBean).LoadFromForm(form, true);
                    (vendors as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    // Only update mode is changed; add, find and OK modes are left as they are.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }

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
        /// Returns true only when FormTypeEx equals "PreferredVendorsForm" exactly, compared
        /// case-sensitively.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the parent form's unique id from the "ParentForm" user data source.
        /// OnFormDataUpdateBefore treats an empty result as having no parent. The value is returned
        /// before the finally releases the three COM wrappers.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            DataSource dt = form.DataSources;
            UserDataSources uds = dt.UserDataSources;

            UserDataSource userDS = uds.Item("ParentForm");
            try
            {
                return userDS.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(userDS);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(dt);
            }
        }

        /// <summary>
        /// Writes vendorCode into the edit text of item "16" on the given form. The wrappers are
        /// released in reverse order of acquisition, even if setting Value throws.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            Items its = form.Items;

            Item item = its.Item("16");

            EditText editText = item.Specific as EditText;
            try
            {
                editText.Value = vendorCode;
            }
            finally
            {
                Memory.ReleaseComObject(editText);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(its);
            }
        }
    }
}
