/*
 * Handles the data events of forms of type "PreferredVendorsForm" by passing their data through a
 * preferred-vendors document object created by UdoFactoryClass. Before an update, the document is
 * loaded from the form and checked. The same instance, kept in tempUdo, is written back to the
 * form after a successful save, so the before and after update handlers must run as a pair and in
 * that order. After the update, a fresh copy is read from the form and its default vendor code is
 * pushed into the parent form named by the "ParentForm" user data source. Deletes are vetoed when
 * the document refuses them, and loads are post-processed and returned to OK mode.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// The form type given here must match the string checked in HandleEvent, so both must change
    /// together.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        /// <summary>
        /// Vetoes the save unless the parent form still exists and the document accepts the form
        /// data; each veto passes its reason to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in the shared field rather than a local because OnFormDataUpdateAfter
                // writes this same instance back to the form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Preferred_Vendors) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // An empty ParentForm value means no parent is linked, so the update is
                    // refused with the same message as a closed parent.
                    var itemMasterDataFormId = GetParentFormId(form);
                    if (string.IsNullOrEmpty(itemMasterDataFormId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        this.SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // The lookup is only an existence check: the returned COM object is
                        // released at once, and a failed lookup means the parent was closed, which
                        // cancels the update.
                        Memory.ReleaseComObject(CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(itemMasterDataFormId));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        this.SetBubbleEvent(false);
                        return;
                    }

                    // The finally block below unfreezes and releases the form on every path out of
                    // this try, including the early returns above.
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A false result rejects the save, and the document's ErrorDescription becomes
                    // the veto message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        this.SetBubbleEvent(false, (tempUdo as IUDOBean).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during validation also cancels the save rather than letting it
                    // go ahead.
                    this.SetBubbleEvent(false, ex.Message);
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
        /// Runs after the save. On success it restores the form from the document captured in
        /// OnFormDataUpdateBefore. The default vendor is then sent to the parent form whether or
        /// not the save succeeded, and AfterUpdate receives that outcome.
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

                        // Only a successful save writes tempUdo back; after a failed save the form
                        // keeps the values the user entered.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as UIUDOBean).LoadToForm(form);

                            // Handle Load User data source
                            try
                            {
                                var dataSources = form.DataSources;
                                var userDataSources = dataSources.UserDataSources;
                                // A missing "Load" user data source is tolerated: the empty catch
                                // skips the write, and the form is still switched to OK mode.
                                var loadUserDataSource = userDataSources.Item("Load");
                                try
                                {
                                    loadUserDataSource.ValueEx = 5.ToString();
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(loadUserDataSource);
                                    Memory.ReleaseComObject(userDataSources);
                                    Memory.ReleaseComObject(dataSources);
                                }
                            }
                            catch
                            {
                            }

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
                        // A separate copy is read from the form here instead of reusing tempUdo,
                        // so the default vendor reflects what the form now shows.
                        var copy = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Preferred_Vendors) as IPreferredVendors;
                        (copy as UIUDOBean).LoadFromForm(form);

                        var itemMasterDataFormId = GetParentFormId(form);
                        // A missing or closed parent ends the handler quietly. Unlike the check
                        // before the update, nothing is reported and bubbling is not stopped.
                        if (string.IsNullOrEmpty(itemMasterDataFormId))
                            return;
                        SAPbouiCOM.Form itemMasterDataForm = null;
                        try
                        {
                            itemMasterDataForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(itemMasterDataFormId);
                        }
                        catch
                        {
                        }

                        if (itemMasterDataForm == null)
                            return;

                        try
                        {
                            // The parent form's COM object is released even if writing the vendor
                            // code throws.
                            SetDefaultVendor(itemMasterDataForm, copy.GetDefaultVendorCode());
                        }
                        finally
                        {
                            Memory.ReleaseComObject(itemMasterDataForm);
                        }

                        (copy as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                        // Bubbling is stopped after the default vendor has been copied to the
                        // parent item form and AfterUpdate has run; a failure in this block is
                        // reported, and the save itself stays done.
                        this.SetBubbleEvent(false);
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
        /// Vetoes a delete when the document, loaded from the form, reports through CanDelete that
        /// it may not be removed. Unlike the update path, LoadFromForm is called here without the
        /// second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Preferred_Vendors) as IPreferredVendors;
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!(tempUdo as IUDOBean).CanDelete())
                    {
                        this.SetBubbleEvent(false, (tempUdo as IUDOBean).ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    // An exception while checking also blocks the delete and is shown to the user.
                    this.SetBubbleEvent(false, ex.Message);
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
        /// After data is loaded into the form, a fresh document reads the form and then
        /// post-processes it through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Preferred_Vendors) as IPreferredVendors;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Writing values back can leave the form in update mode. Resetting it here in
                    // finally means a plain load does not show as an unsaved change, even when the
                    // post-processing failed.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
        /// Returns true only for forms of type "PreferredVendorsForm", so this handler ignores data
        /// events of every other form.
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
        /// Returns the parent form's unique ID as stored in the "ParentForm" user data source;
        /// callers treat an empty string as no parent. The data source COM objects are released
        /// after the value is read.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var parentFormUDS = userDataSources.Item("ParentForm");
            try
            {
                return parentFormUDS.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(parentFormUDS);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Writes vendorCode into the Value of edit text item "16" on the given form, then releases
        /// the edit text, the item and the items collection. The caller still owns and releases the
        /// form itself.
        /// </summary>
        private void SetDefaultVendor(SAPbouiCOM.Form form, string vendorCode)
        {
            var items = form.Items;
            var codeItem = items.Item("16");
            var specific = (codeItem.Specific as SAPbouiCOM.EditText);
            try
            {
                specific.Value = vendorCode;
            }
            finally
            {
                Memory.ReleaseComObject(specific);
                Memory.ReleaseComObject(codeItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
