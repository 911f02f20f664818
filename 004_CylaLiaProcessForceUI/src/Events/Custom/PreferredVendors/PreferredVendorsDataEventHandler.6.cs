/*
 * Handles the SAP Business One data events of forms of type "PreferredVendorsForm". Before an
 * update or a delete, it loads a preferred vendors document from the form into the tempUdo field
 * and lets that document validate or cancel the action. After a successful update, the same
 * tempUdo is written back to the form, so that step depends on the before-update handler having
 * run first. A "ParentForm" user data source holds the id of the form that opened this one: an
 * update is cancelled when that parent is missing or closed, and after an update the parent is
 * selected and menu "1304" is activated. Each handler freezes the form while it works and releases
 * COM objects in finally blocks.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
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

    /// <summary>
    /// The attribute and HandleEvent both restrict this handler to the "PreferredVendorsForm" form
    /// type.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // tempUdo is replaced on every call, before any check, so even a cancelled update
            // leaves a new document in the field.
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;

            var form = businessObjectInfo.CurrentForm;

            try
            {
                // An empty value means no parent form id was stored on this form, and the update
                // is refused.
                var parentForm = GetParentFormId(form);

                if (string.IsNullOrEmpty(parentForm))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    this.SetBubbleEvent(false);
                    return;
                }

                try
                {
                    // Forms.Item throws when no open form has that id, so this call only tests
                    // that the parent is still open, and the returned form is released straight
                    // away.
                    Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentForm));
                }
                catch
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    this.SetBubbleEvent(false);
                    return;
                }

                form.Freeze(true);

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                // A false result cancels the update, and the document's ErrorDescription becomes
                // the message shown for the refusal.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    this.SetBubbleEvent(false, ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription);
            }
            catch (Exception exception)
            {
                // Any exception cancels the update as well as logging and displaying the error.
                this.SetBubbleEvent(false, exception.Message);
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // This also runs on the early returns above, so the form is unfrozen and released
                // on every path.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // The form is filled from the tempUdo built in OnFormDataUpdateBefore only when
                // the update succeeded.
                if (businessObjectInfo.ActionSuccess)
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    try
                    {
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        // A failure anywhere in this block is swallowed, so the mode change below
                        // still happens.
                        var userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = 5.ToString();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch
                    {
                    }
                    // Setting OK mode after the reload keeps the values just written into the form
                    // from leaving it in update mode.
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Only the freeze is undone here; the form is still used below and is released in
                // the final finally.
                form.Freeze(false);
            }

            try
            {
                // This block runs whether or not the update succeeded, and it passes ActionSuccess
                // on to AfterUpdate.
                IPreferredVendors document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                var parentForm = GetParentFormId(form);
                if (string.IsNullOrEmpty(parentForm))
                    return;

                // Unlike before the update, a missing or closed parent is tolerated here and just
                // ends the handler.
                SAPbouiCOM.Form parent = null;
                try
                {
                    parent = ConnectionHolder.Application.Forms.Item(parentForm);
                }
                catch
                {
                }

                if (parent == null)
                    return;

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                // Menu "1304" is activated while the parent is the selected form, and focus then
                // returns to this form.
                parent.Select();
                Memory.ReleaseComObject(parent);
                ConnectionHolder.Application.Menus.Item("1304").Activate();
                form.Select();

                // The event is marked as not bubbling only when this whole parent step has
                // finished.
                this.SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;

            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                // If CanDelete is false, the deletion is cancelled with the document's
                // ErrorDescription.
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).CanDelete())
                    this.SetBubbleEvent(false, ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription);
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false, exception.Message);
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // The document is created fresh from the loaded form data and then fills the form
                // through LoadToFormAfterLoad; tempUdo is left untouched.
                IPreferredVendors document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an exception, so any edits made while loading never leave the
                // form in update mode.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Returns the "ParentForm" user data source value, or an empty string when none is set.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var userDataSource = userDataSources.Item("ParentForm");

            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                // The value is read before the finally block runs, and the three COM objects are
                // then released in reverse order of acquisition.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }
    }
}
