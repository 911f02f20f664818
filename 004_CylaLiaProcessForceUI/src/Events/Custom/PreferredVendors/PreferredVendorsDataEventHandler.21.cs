/*
 * Handles data events for forms of type "PreferredVendorsForm" and keeps them in step with a
 * preferred-vendors document object from UdoFactoryClass. Before an update or delete, it loads the
 * form into a new object and lets that object cancel the action through SetBubbleEvent(false).
 * After an update, it writes that object back to the form and copies the default vendor code to
 * the parent form, whose id is held in the "ParentForm" user data source. OnFormDataUpdateAfter
 * reads this.tempUdo as OnFormDataUpdateBefore left it, so the two must run in that order on the
 * same handler instance. COM objects fetched here are released through Memory.ReleaseComObject in
 * finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAP = CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public partial class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before the update is saved. The save is cancelled when the parent id is empty, when
        /// no open form has that id, when LoadToFormBeforeUpdate returns false, or when anything
        /// throws; an exception is also logged and shown.
        /// </summary>
        public override void OnFormDataUpdateBefore(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The new object is kept in the field so that OnFormDataUpdateAfter can write the
                // same data back to the form after the save.
                this.tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Enum_PreferredVendors) as IPreferredVendors;

                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    //Check Parent Form
                    string parentFormId = this.GetParentFormId(form);
                    // With no parent form id there is no item screen to receive the default
                    // vendor, so the save is blocked and a status bar message is shown.
                    if (string.IsNullOrEmpty(parentFormId))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        base.SetBubbleEvent(false);
                        return;
                    }

                    try
                    {
                        // Forms.Item throws when no open form has this id, so this call only
                        // checks that the parent form is still open. The returned form is released
                        // at once.
                        Memory.ReleaseComObject(SAP.ConnectionHolder.Application.Forms.Item(parentFormId));
                    }
                    catch
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        base.SetBubbleEvent(false);
                        return;
                    }

                    form.Freeze(true);

                    (this.tempUdo as API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeUpdate can refuse the update. Its false result cancels the
                    // save and passes the object's ErrorDescription along.
                    if (!(this.tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        base.SetBubbleEvent(false, this.tempUdo.ErrorDescription);
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    base.SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every exit from the inner try, including the early returns that
                    // happen before Freeze(true), so the form is never left frozen.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the update. The form is refreshed and set to OK mode only when ActionSuccess
        /// is true, but the copy to the parent form below runs either way.
        /// </summary>
        public override void OnFormDataUpdateAfter(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    try
                    {
                        form.Freeze(true);
                        // LoadToForm uses this.tempUdo as it was filled in OnFormDataUpdateBefore.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (this.tempUdo as API.Core.UIUDOBean).LoadToForm(form);

                            try
                            {
                                DataSource dataSource = form.DataSources;
                                UserDataSources userDataSources = dataSource.UserDataSources;
                                UserDataSource userDataSource = userDataSources.Item("Load");
                                try
                                {
                                    // Sets the "Load" user data source to "5". Any failure while
                                    // reading or setting it is swallowed, so the mode change below
                                    // still happens.
                                    userDataSource.ValueEx = "5";
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(userDataSource);
                                    Memory.ReleaseComObject(userDataSources);
                                    Memory.ReleaseComObject(dataSource);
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
                        // This local object shadows the field and reads the form again after
                        // LoadToForm, so the default vendor code comes from what the form now
                        // holds.
                        var tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Enum_PreferredVendors) as IPreferredVendors;
                        (tempUdo as API.Core.UIUDOBean).LoadFromForm(form);

                        string parentFormId = this.GetParentFormId(form);
                        // Unlike the before-update check, a missing parent id or a parent form
                        // that cannot be found ends the method quietly.
                        if (string.IsNullOrEmpty(parentFormId))
                            return;

                        Form parentForm = null;
                        try
                        {
                            parentForm = SAP.ConnectionHolder.Application.Forms.Item(parentFormId);
                        }
                        catch { }

                        if (parentForm == null)
                            return;

                        // Errors while copying are reported; the saved data stays as it is even
                        // if the item screen cannot be updated.
                        try
                        {
                            // Writes the code into item "16" on the parent form. The parent form
                            // is released even if the write throws; the exception then reaches the
                            // outer catch and is reported.
                            this.SetDefaultVendor(parentForm, tempUdo.GetDefaultVendorCode());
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
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a delete. The object loaded from the form decides through CanDelete. A false
        /// result or an exception cancels the delete and passes on the object's ErrorDescription or
        /// the exception message.
        /// </summary>
        public override void OnFormDataDeleteBefore(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Enum_PreferredVendors) as IPreferredVendors;

                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    (this.tempUdo as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!this.tempUdo.CanDelete())
                    {
                        base.SetBubbleEvent(false, this.tempUdo.ErrorDescription);
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    base.SetBubbleEvent(false, ex.Message);
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Takes no action after a delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the "Load" user data source to "0" before a record loads. Every error here is
        /// swallowed, so this step can never block the load.
        /// </summary>
        public override void OnFormDataLoadBefore(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    Form form = businessObjectInfo.CurrentForm;
                    DataSource dataSource = form.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "0";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(form);
                    }
                }
                catch { }
            }
            catch { throw; }
        }


        /// <summary>
        /// After a load, a new object is read from the form and written straight back to it, and it
        /// replaces this.tempUdo. Errors are logged but not rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Enum_PreferredVendors) as IPreferredVendors;

                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    (this.tempUdo as API.Core.UIUDOBean).LoadFromForm(form);
                    (this.tempUdo as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // If the write-back left the form in update mode, the form is set back to OK
                    // mode, so a plain load does not show as unsaved edits.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;

                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx exactly matches "PreferredVendorsForm" are handled. The
        /// string comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(
          ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the raw value of the "ParentForm" user data source, which may be empty. It
        /// releases the three COM objects it fetched; the form itself stays with the caller.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var userDataSource = userDataSources.Item("ParentForm");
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
        /// Sets the Value of the edit text in item "16" on the given form. The form itself is not
        /// released here, because the caller owns it.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            var items = form.Items;
            var item = items.Item("16");
            var editText = item.Specific as EditText;

            try
            {
                editText.Value = vendorCode;
            }
            finally
            {
                Memory.ReleaseComObject(editText);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
