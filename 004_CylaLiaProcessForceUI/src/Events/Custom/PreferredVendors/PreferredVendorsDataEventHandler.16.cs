/*
 * Handles the data events of the preferred vendors form, which is tied to a parent form whose id
 * is held in its "ParentForm" user data source. Before an update it reads a preferred vendors
 * document from the form, checks that the parent form is still open and lets the document
 * validate, keeping it in tempUdo. After a successful update, that same tempUdo writes back to the
 * form, and a fresh document copies its default vendor code into the parent form. Before a delete
 * the document decides whether deletion may go ahead, and after a load it refreshes the form.
 * Every COM object fetched is released once it has been used.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public partial class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the update with a status message when the parent form id is empty or no open
        /// form has that id. Otherwise it cancels with the document's error description when
        /// LoadToFormBeforeUpdate returns false. The tempUdo created here is read again by
        /// OnFormDataUpdateAfter, so this handler has to run first.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Item_PreferredVendors) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    var parentFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // Forms.Item throws when no open form has the id. The form it returns is
                        // only released, so this lookup serves purely as a check that the parent
                        // is open.
                        Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while loading or validating also cancels the update, besides
                    // being logged and shown.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // This also runs on the two early returns above. It unfreezes a form that was
                    // not frozen here and releases the current form reference.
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
        /// Works on the document stored by OnFormDataUpdateBefore rather than building one from the
        /// form again.
        /// </summary>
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
                        // Only a successful update writes tempUdo back to the form and returns it
                        // to OK mode. The parent sync further down runs either way and passes
                        // ActionSuccess on to AfterUpdate.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as UIUDOBean).LoadToForm(form);
                            try
                            {
                                SAPbouiCOM.DataSource dataSource = form.DataSources;
                                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                                SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");
                                try
                                {
                                    // A failure on the "Load" data source is swallowed by the
                                    // empty catch, so the switch to OK mode below still happens.
                                    userDataSource.ValueEx = 5.ToString();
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
                            }
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The form is unfrozen before the parent form is touched.
                        form.Freeze(false);
                    }

                    try
                    {
                        // A new document is read from the form as it stands after the update,
                        // separate from tempUdo.
                        var newTempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Item_PreferredVendors) as IPreferredVendors;

                        (newTempUdo as UIUDOBean).LoadFromForm(form);
                        var parentFormId = GetParentFormId(form);
                        if (!string.IsNullOrEmpty(parentFormId))
                        {
                            Form parentForm = null;
                            try
                            {
                                // A failed lookup leaves parentForm null and skips the sync
                                // without any message, unlike the Before handler, which reports a
                                // closed parent.
                                parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                            }
                            catch { }
                            if (parentForm != null)
                            {
                                // The parent is released before AfterUpdate runs.
                                // SetBubbleEvent(false) is reached only when the parent form was
                                // found.
                                SetDefaultVendor(parentForm, newTempUdo.GetDefaultVendorCode());
                                Memory.ReleaseComObject(parentForm);
                                (newTempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                                SetBubbleEvent(false);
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
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads a new tempUdo from the form and cancels the delete with its error description when
        /// CanDelete returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Item_PreferredVendors) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions cancel the delete as well as being logged and shown.
                    SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
        /// An empty override: nothing happens after a delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// An empty override: loading goes ahead without any check.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses a local document rather than tempUdo, so a load between the two update events
        /// leaves the stored document unchanged.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IPreferredVendors tmpUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_Item_PreferredVendors) as IPreferredVendors;
                    (tmpUdo as UIUDOBean).LoadFromForm(form, true);
                    (tmpUdo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Refreshing the form after a load can leave it in update mode. Switching back
                    // to OK mode keeps the freshly loaded form from appearing edited, and this
                    // runs even when loading failed.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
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
        /// Claims the event only when the form type is exactly "PreferredVendorsForm".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the raw value of the "ParentForm" user data source. Callers treat null or empty
        /// as "no parent form". The data source objects are released in the reverse order of
        /// acquisition, after the value has been read.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("ParentForm");
            try
            {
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
        /// Writes the vendor code into the edit text of item "16" on the given form. The caller
        /// still owns that form and releases it afterwards.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("16");
            SAPbouiCOM.EditText editText = item.Specific as SAPbouiCOM.EditText;
            try
            {
                editText.Value = vendorCode;
            }
            finally
            {
                // Releases the edit text, item and items collection in the reverse order they were
                // fetched, even when setting the value throws.
                Memory.ReleaseComObject(editText);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
