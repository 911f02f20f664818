/*
 * Handles the data events of the form type "PreferredVendorsForm", using a preferred-vendors UDO
 * to validate and move data between the form and the business object. OnFormDataUpdateBefore
 * builds the UDO into the shared tempUdo field, checks through the "ParentForm" user data source
 * that the parent form is still open, and validates the record. OnFormDataUpdateAfter reuses that
 * same tempUdo, so it depends on the before-handler having run for the same update. It then pushes
 * an update to the parent form and returns focus to this form. Every handler freezes the form
 * while it works and releases the COM objects it took in finally blocks.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// Event handler for the Preferred Vendors child form.
    /// Intercepts update, delete and load actions and delegates UDO logic to IPreferredVendors.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler() { }

        /// <summary>
        /// Cancels the update when the parent form id is empty, when the parent form cannot be
        /// found, or when LoadToFormBeforeUpdate returns false; each case passes false to
        /// SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This instance stays in tempUdo until OnFormDataUpdateAfter writes it back to the
                // form, so the next before-handler overwrites it.
                this.tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otPreferredVendors)
                    as IPreferredVendors;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The parent form id is stored on this form itself, so the check needs no
                    // outside state.
                    var parentFormId = this.GetParentFormId(form);
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        this.SetBubbleEvent(false);
                        return;
                    }

                    try
                    {
                        // The form fetched here is released straight away and never used. The
                        // lookup only proves the form exists: if Item throws, the catch cancels
                        // the update with the same message as an empty id.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        this.SetBubbleEvent(false);
                        return;
                    }

                    // The freeze starts inside the inner try so that the finally always unfreezes
                    // and releases the form, even when a check above returns early.
                    form.Freeze(true);
                    (this.tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        // Sending the UDO's ErrorDescription with the cancel shows the user why
                        // validation refused the update.
                        this.SetBubbleEvent(false, this.tempUdo.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception during validation also cancels the update, so a half-checked
                    // record is never saved.
                    this.SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs only after the save has been attempted. The record is written back from tempUdo
        /// only when ActionSuccess is true, but the parent refresh below runs whatever the outcome.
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

                        // On a failed save, the form keeps what the user typed and its current
                        // mode.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (this.tempUdo as UIUDOBean).LoadToForm(form);
                            try
                            {
                                SAPbouiCOM.DataSource dataSource = form.DataSources;
                                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                                SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");
                                // Writes a value to the "Load" user data source. Any failure here,
                                // including a missing data source, is swallowed so that the form
                                // can still be set to OK mode.
                                try { userDataSource.ValueEx = 5.ToString(); }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                                }
                            }
                            catch { }
                            // Setting OK mode after the write-back stops the values loaded from
                            // tempUdo from counting as unsaved user edits.
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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

                    // Errors in the parent refresh are reported; the record stays saved.
                    try
                    {
                        // Unlike tempUdo, this is a fresh UDO read from the form as saved, which
                        // is then used to notify the parent.
                        CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors parentUdo =
                            CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(
                                string.Empty, ObjectTypes.otPreferredVendors)
                            as CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                        (parentUdo as UIUDOBean).LoadFromForm(form);

                        var parentFormId = this.GetParentFormId(form);
                        if (!string.IsNullOrEmpty(parentFormId))
                        {
                            SAPbouiCOM.Form parentForm = null;
                            // A closed parent form makes Item throw; the exception is ignored and
                            // parentForm stays null, so the refresh is skipped without an error.
                            try { parentForm = ConnectionHolder.Application.Forms.Item(parentFormId); }
                            catch { }

                            // While the parent is open, it receives AfterUpdate with the save
                            // result, is selected, and has menu "1304" activated; after that,
                            // focus returns to this form.
                            if (parentForm != null)
                            {
                                (parentUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                                parentForm.Select();
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                                ConnectionHolder.Application.Menus.Item("1304").Activate();
                                form.Select();
                                // The bubble flag is set to false only on this parent-refresh
                                // path.
                                this.SetBubbleEvent(false);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Errors here are only reported, because the save has already happened.
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
                finally
                {
                    // The form is released only after both blocks, since each of them uses it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false or when loading the form data into the
        /// UDO throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otPreferredVendors)
                    as IPreferredVendors;

                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    (this.tempUdo as UIUDOBean).LoadFromForm(form);
                    if (!this.tempUdo.CanDelete())
                    {
                        this.SetBubbleEvent(false, this.tempUdo.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a delete; the empty handler only overrides the base behaviour.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs before a load; the UDO is filled after the load instead.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // LoadFromForm is called in OnFormDataLoadAfter instead
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The UDO reads the freshly loaded form and then writes its adjusted values back with
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(
                        string.Empty, ObjectTypes.otPreferredVendors) as IPreferredVendors;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Writing values back in LoadToFormAfterLoad can switch the form to update
                    // mode, so it is reset to OK mode. This step is in finally, so it happens even
                    // when loading throws.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Restricts this handler to business-object events of the "PreferredVendorsForm" form
        /// type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Returns the "ParentForm" user data source value, which is empty when no parent was
        /// recorded.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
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
                // The return value is read before the finally runs, so releasing these COM objects
                // does not affect the string returned.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }
    }
}
