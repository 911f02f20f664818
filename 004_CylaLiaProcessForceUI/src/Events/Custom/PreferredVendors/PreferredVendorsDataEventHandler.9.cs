/*
 * Handles the saving, deleting and loading of the preferred-vendors form, with a document object
 * from UdoFactoryClass doing the validation and form filling. Before an update it checks that the
 * parent form recorded on this form is still open, loads the form into a new document kept in
 * tempUdo, and cancels the save if the document rejects it. After a successful update that same
 * tempUdo writes back to the form, so the after-update handler depends on the before-update
 * handler having run first. A second document is then told the result, and the parent form is
 * briefly activated. Every handler freezes the form while it works and releases COM wrappers in
 * finally blocks.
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
    /// The attribute ties the handler to this form type, and HandleEvent checks the same form type
    /// string again.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        /// <summary>
        /// Calling SetBubbleEvent(false) here cancels the save. The tempUdo assigned here is read
        /// later by OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ipPreferredVendors) as IPreferredVendors;
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // The parent form's unique ID is read from the "ParentForm" user data source. An
                // empty value means no parent was recorded, so the update is refused.
                var s = GetParentFormId(form);
                if (string.IsNullOrEmpty(s))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                try
                {
                    // Forms.Item throws when no open form has this ID, so this lookup only serves
                    // as a check that the parent is still open. The returned wrapper is released
                    // at once.
                    Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(s));
                }
                catch
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                // The early returns above also pass through the finally block, which unfreezes and
                // releases the form.
                form.Freeze(true);

                ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                // The document is first filled from the form, passing true as the flag. If
                // LoadToFormBeforeUpdate returns false, the save is cancelled with the document's
                // ErrorDescription.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, ((IUDOBean)tempUdo).ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception also cancels the save and is logged and shown.
                SetBubbleEvent(false, ex.Message);
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                try
                {
                    form.Freeze(true);

                    // This part runs only if the save succeeded. It reuses tempUdo from
                    // OnFormDataUpdateBefore instead of building a new document.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((UIUDOBean)tempUdo).LoadToForm(form);
                        try
                        {
                            var dataSource = form.DataSources;
                            var userDataSources = dataSource.UserDataSources;
                            var userDataSource = userDataSources.Item("Load");
                            try
                            {
                                // Writes the fixed value 5 to the "Load" user data source. The
                                // empty catch below means a failure here still lets the mode
                                // change run.
                                userDataSource.ValueEx = ((int)5).ToString();
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSource);
                                Memory.ReleaseComObject(userDataSources);
                                Memory.ReleaseComObject(dataSource);
                            }
                        }
                        catch
                        // ReSharper disable once EmptyGeneralCatchClause
                        {
                        }

                        // Sets the form back to OK mode after the save.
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
                    // A new document is loaded from the form's current contents without the true
                    // flag. This step runs whether or not the save succeeded, and it receives
                    // ActionSuccess through AfterUpdate.
                    var tempDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ipPreferredVendors) as IPreferredVendors;
                    ((UIUDOBean)tempDocument).LoadFromForm(form);

                    var s = GetParentFormId(form);

                    // Without a recorded parent ID, the method returns before AfterUpdate or the
                    // menu step.
                    if (string.IsNullOrEmpty(s))
                        return;
                    Form parentForm = null;

                    try
                    {
                        parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(s);
                    }
                    catch
                    {
                        // ignored
                    }
                    // A parent form that has since closed also ends the method here, because Item
                    // threw and the exception was swallowed.
                    if (parentForm == null)
                        return;

                    ((UIUDOBean)tempDocument).AfterUpdate(businessObjectInfo.ActionSuccess);

                    // The parent is selected first so that menu "1304" is activated while the
                    // parent is the active form. Focus then returns to this form.
                    parentForm.Select();
                    Memory.ReleaseComObject(parentForm);
                    ConnectionHolder.Application.Menus.Item("1304").Activate();

                    form.Select();
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                // The outer finally releases the form on every path, including the early returns.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// A document is built from the form. When CanDelete is false, the delete is cancelled with
        /// its ErrorDescription. An exception also cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ipPreferredVendors) as IPreferredVendors;
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                ((UIUDOBean)tempUdo).LoadFromForm(form);

                if (!((IUDOBean)tempUdo).CanDelete())
                    SetBubbleEvent(false, ((IUDOBean)tempUdo).ErrorDescription);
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
        /// After a load, a new document reads the form with the true flag and then fills the form
        /// back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ipPreferredVendors) as IPreferredVendors;
                ((UIUDOBean)doc).LoadFromForm(form, true);
                ((UIUDOBean)doc).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Filling fields after the load can switch the form to update mode, so the form is
                // put back in OK mode.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only business-object events from the "PreferredVendorsForm" form type are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Returns the "ParentForm" user data source value, or an empty string. The string is read
        /// before the finally block releases the three COM wrappers.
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
    }
}
