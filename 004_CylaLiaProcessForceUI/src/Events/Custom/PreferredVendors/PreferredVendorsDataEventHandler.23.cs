/*
 * Validates and synchronises the preferred-vendors form, with the form type
 * "PreferredVendorsForm", around its data events in the SAP Business One UI API. Before an update
 * or delete, a preferred-vendors document is built from the form through the factory and checked.
 * A failed check cancels the event through SetBubbleEvent(false). After an update, the document is
 * written back to the form, the form returns to OK mode, and the default vendor code is copied
 * into the parent form named in the "ParentForm" user data source. The tempUdo field carries the
 * document from the before-update handler to the after-update handler, so those two must run in
 * that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    /// <summary>
    /// The attribute and HandleEvent both match on the same form type string, so the two must be
    /// kept in step.
    /// </summary>
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Replaced in the before-update, before-delete and after-load handlers;
        /// OnFormDataUpdateAfter reads the instance left by the preceding before-update, including
        /// whatever LoadToFormBeforeUpdate put into it.
        /// </summary>
        private IPreferredVendors tempUdo;

        public PreferredVendorsDataEventHandler()
        { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A new document per event, so no state from an earlier event is reused.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;

                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    string parentId = GetParentFormId(form);
                    // An empty parent id cancels the update before the form is frozen or read,
                    // with the same message as a closed parent.
                    if (string.IsNullOrEmpty(parentId))
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    try
                    {
                        // Forms.Item throws when no open form has that id, and the catch turns
                        // that into the closed-parent message; the handle is only a probe and is
                        // released at once.
                        Form parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentId);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                    }
                    catch
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The finally below always unfreezes, including after an exception or an early
                    // return.
                    form.Freeze(true);

                    tempUdo.LoadFromForm(form);
                    // A false result cancels the update and shows the document's ErrorDescription,
                    // so the data never reaches the database.
                    if (!tempUdo.LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
                catch (Exception e)
                {
                    // Any exception here, including a failure reading "ParentForm", cancels the
                    // update as well as being logged and displayed.
                    SetBubbleEvent(false, e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // The form reference taken from businessObjectInfo is released on every path,
                    // early returns included.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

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

                        // On a failed update the form is left unchanged and keeps its current
                        // mode.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            // Relies on tempUdo having been set by OnFormDataUpdateBefore for this
                            // same update.
                            tempUdo.LoadToForm(form);

                            try
                            {
                                DataSource dataSource = form.DataSources;
                                UserDataSources dataSources = dataSource.UserDataSources;
                                UserDataSource userDataSource = dataSources.Item("Load");
                                try
                                {
                                    // An empty catch surrounds this block, so a form without a
                                    // "Load" user data source still reaches the mode change below.
                                    // The inner finally releases the three COM wrappers in reverse
                                    // order of acquisition.
                                    userDataSource.ValueEx = 5.ToString();
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                                }
                            }
                            catch { }

                            // OK mode marks the record as saved, so the form no longer treats it
                            // as having pending changes.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    // Runs whether or not ActionSuccess is true, and after the form has been
                    // unfrozen.
                    try
                    {
                        // A fresh document read from the form's current values, separate from
                        // tempUdo.
                        CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors.IPreferredVendors preferredVendors = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;
                        preferredVendors.LoadFromForm(form);
                        String parentId = this.GetParentFormId(form);
                        if (!string.IsNullOrEmpty(parentId))
                        {
                            Form parentForm = null;
                            try
                            {
                                // A parent closed since the update began makes Item throw; the
                                // empty catch leaves parentForm null, so the parent is simply
                                // skipped.
                                parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentId);
                            }
                            catch { }
                            if (parentForm != null)
                            {
                                try
                                {
                                    // The finally releases the parent handle even if writing the
                                    // vendor code fails.
                                    this.SetDefaultVendor(parentForm, preferredVendors.GetDefaultVendorCode());
                                }
                                finally
                                {
                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                }
                finally
                {
                    // Releases the form only after both the reload block and the parent block have
                    // finished.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors;

                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    tempUdo.LoadFromForm(form);
                    // If the document refuses deletion, the event is cancelled with the document's
                    // own error text.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, tempUdo.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// No work after a delete; the empty try with rethrow keeps the same shape as the other
        /// handlers.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try { }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets "Load" to "0" before the record loads. Every failure is swallowed, so this handler
        /// never cancels a load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    Form currentForm = businessObjectInfo.CurrentForm;
                    DataSource dataSource = currentForm.DataSources;
                    UserDataSources dataSources = dataSource.UserDataSources;
                    UserDataSource userDataSource = dataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = 0.ToString();
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        // Unlike the other handlers, this one also releases the form reference
                        // itself in the same finally.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                    }
                }
                catch { }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { 
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PreferredVendors) as IPreferredVendors; 

                Form form = businessObjectInfo.CurrentForm;

                try
                { 
                    form.Freeze(true);

                    // The document is filled from the freshly loaded form data and then pushed
                    // back, so the form shows what the document derives from that data.
                    tempUdo.LoadFromForm(form);
                    tempUdo.LoadToForm(form);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Writing values through LoadToForm can leave the form in update mode; only
                    // that mode is reset to OK, so add or find modes stay as they are.
                    if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // An ordinal, case-sensitive comparison: any other form type makes this handler
                // ignore the event.
                return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Reads the parent form's unique id from the "ParentForm" user data source. The value is
        /// captured before the finally releases the wrappers, and any failure goes to the caller.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            DataSource datasource = form.DataSources;
            UserDataSources datasources = datasource.UserDataSources;
            UserDataSource userDataSource = datasources.Item("ParentForm");
            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
            }
        }

        /// <summary>
        /// The caller owns the form passed in and releases it. Only the item wrappers fetched here
        /// are released.
        /// </summary>
        private void SetDefaultVendor(Form form, string vendorCode)
        {
            Items items = form.Items;
            Item item = items.Item("16");
            EditText editText = item.Specific as EditText;
            try
            {
                // Assigning Value puts the code straight into item "16" of the parent form.
                editText.Value = vendorCode;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
