/*
 * Checks and mirrors preferred-vendor data between the form whose type is "PreferredVendorsForm"
 * and a UDO document built by UdoFactoryClass. Before an update, the handler confirms that the
 * parent form named in the "ParentForm" user data source is still open, then lets the document
 * check the data and write it back to the form. Before a delete, the document decides whether the
 * delete may go ahead. Both before handlers store their document in tempUdo, which
 * OnFormDataUpdateAfter reuses, so an update-after depends on the update-before that ran ahead of
 * it. After an update, the document's default vendor code is copied into item "16" of the parent
 * form, and each COM object the handlers obtain is released in a finally block.
 */
using System;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The update is cancelled through SetBubbleEvent(false) when the parent form id is empty,
        /// when it no longer resolves to an open form, or when LoadToFormBeforeUpdate returns
        /// false. Any exception also cancels the update and is reported.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document replaces tempUdo on every update, so OnFormDataUpdateAfter refreshes
            // the form from the document loaded here.
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otPreferredVendors) as IPreferredVendors;
            Form form = (Form)businessObjectInfo.CurrentForm;

            try
            {
                string parentFormId = GetParentFormId(form);
                if (string.IsNullOrEmpty(parentFormId))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                try
                {
                    // This lookup only tests that the parent form is still open. Forms.Item throws
                    // for a form id that is not open, and the returned reference is released at
                    // once.
                    Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                }
                catch
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                // Freezing stops repainting while the document reads and writes the form. The
                // finally block unfreezes the form even when a step throws.
                form.Freeze(true);
                ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                // A false result cancels the update and shows the document's ErrorDescription.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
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

        /// <summary>
        /// The parent form and AfterUpdate are handled by a second document read from the form
        /// rather than by tempUdo. AfterUpdate receives the real ActionSuccess value, even when the
        /// save failed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = (Form)businessObjectInfo.CurrentForm;

            try
            {
                try
                {
                    form.Freeze(true);
                    // The form is refreshed and set back to OK mode only when the save succeeded.
                    // A failure while refreshing is reported, and the write-back step below still
                    // runs.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((UIUDOBean)tempUdo).LoadToForm(form);
                        try
                        {
                            DataSource dataSource = form.DataSources;
                            UserDataSources userDataSources = dataSource.UserDataSources;
                            // If the form has no "Load" user data source, Item throws. The empty
                            // catch then skips the write, and the form is still set to OK mode.
                            UserDataSource userDataSource = userDataSources.Item("Load");
                            try
                            {
                                userDataSource.ValueEx = 5.ToString();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSource);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                        catch { }
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
                    // This document is read after the refresh, so on a successful save it holds
                    // the values that LoadToForm just wrote.
                    IPreferredVendors preferredVendors = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPreferredVendors) as IPreferredVendors;
                    ((UIUDOBean)preferredVendors).LoadFromForm(form);

                    string parentFormId = GetParentFormId(form);
                    // An empty parent id or a closed parent form ends the handler quietly: no
                    // vendor code is written, AfterUpdate is not called, and the event is not
                    // cancelled.
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        return;
                    }

                    SAPbouiCOM.Form parentForm = null;
                    try
                    {
                        // Forms.Item throws for a form that is not open. The empty catch leaves
                        // parentForm null, which the next check handles.
                        parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                    }
                    catch { }

                    if (parentForm == null)
                    {
                        return;
                    }
                        
                    try
                    {
                        // If SetDefaultVendor throws, parentForm is still released. AfterUpdate is
                        // then skipped, and the outer catch reports the error.
                        SetDefaultVendor(parentForm, preferredVendors.GetDefaultVendorCode());
                    }
                    finally
                    {
                        Memory.ReleaseComObject(parentForm);
                    }
                    
                    ((UIUDOBean)preferredVendors).AfterUpdate(businessObjectInfo.ActionSuccess);
                    
                    // This point is reached only after the parent form was updated and AfterUpdate
                    // ran.
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the update path, a delete does not check the parent form. Only the document's
        /// CanDelete result can cancel it, with its ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otPreferredVendors) as IPreferredVendors;
            Form form = (Form)businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ((UIUDOBean)tempUdo).LoadFromForm(form);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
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
        /// A new document is read from the loaded form and then writes its after-load values back
        /// into the same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = (Form)businessObjectInfo.CurrentForm;

            try
            {
                // Load errors are reported, and a failed refresh still unfreezes the form and
                // resets its mode.
                try
                {
                    form.Freeze(true);
                    IPreferredVendors preferredVendors = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otPreferredVendors) as IPreferredVendors;
                    ((UIUDOBean)preferredVendors).LoadFromForm(form, true);
                    ((UIUDOBean)preferredVendors).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Only update mode is changed. Add mode, find mode and any other mode are left
                    // as they are.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }

                    form.Freeze(false);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx matches the form type named in the EnableEvent
            // attribute are accepted.
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        #region Private Methods
        /// <summary>
        /// Returns the stored id of the parent form, which callers pass to Application.Forms.Item.
        /// Callers treat an empty value as "no parent".
        /// </summary>
        private string GetParentFormId(Form form)
        {
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("ParentForm");

            try
            {
                // The value is read before the finally block releases the data source wrappers, so
                // returning it is not affected by the release.
                return userDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Writes vendorCode into the edit text of item "16" on the form passed in, which the
        /// update-after path supplies as the parent form.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("16");
            EditText editText = item.Specific as EditText;

            try
            {
                editText.Value = vendorCode;
            }
            finally
            {
                // The wrappers are released innermost first: the edit text, then the item, then
                // the items collection.
                Memory.ReleaseComObject(editText);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        #endregion Private Methods
    }
}
