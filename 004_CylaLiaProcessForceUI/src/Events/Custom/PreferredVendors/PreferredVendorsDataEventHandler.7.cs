/*
 * Validates, rewrites, deletes and reloads the data of the PreferredVendorsForm through a UDO bean
 * that is read from the form and then written back to it. The update path is split over two calls:
 * OnFormDataUpdateBefore fills the shared tempUdo field, and OnFormDataUpdateAfter writes that
 * same object back to the form, so the before handler must run first. Each handler freezes the
 * form while it works and releases the COM objects it took in finally blocks. GetParentFormId
 * reads the ID of the form that opened this one, and both update handlers use it.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors.BusinessLogic;
using CylaLia.ProcessForce.UI.UDO;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [CylaLia.Core.UI.Attributes.EnableEvent("PreferredVendorsForm")]
    public partial class PreferredVendorsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the update with SetBubbleEvent(false) when the parent form ID is empty or that
        /// form can no longer be found, or when LoadToFormBeforeUpdate returns false. Otherwise it
        /// leaves the object loaded from the form in tempUdo for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                tempUdo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFMultiLevelBOM) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors);

                form = businessObjectInfo.CurrentForm;

                try
                {
                    // An early return inside this try still runs the finally below, so the form is
                    // unfrozen and released on every path.
                    string docEntry = GetParentFormId(form);

                    if (string.IsNullOrEmpty(docEntry))
                    {
                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }
                    try
                    {
                        // The form is looked up only to prove it still exists and is released at
                        // once; any failure of Item is treated as the parent having been closed.
                        var checkForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(docEntry);
                        Memory.ReleaseComObject(checkForm);
                    }
                    catch
                    {
                        Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    form.Freeze(true);

                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    // A false result cancels the save and passes the bean's ErrorDescription as
                    // the message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                        this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the update, so a failed check never lets the data
                    // be saved.
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Runs once the save has finished. On success it writes tempUdo back to the form. It then
        /// builds a new bean from the form, runs AfterUpdate on it and moves focus to the parent
        /// form and back. Its errors are logged and shown rather than thrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    try
                    {
                        form.Freeze(true);
                        // When the save failed, the form keeps what the user entered and its mode
                        // is left unchanged.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as UIUDOBean).LoadToForm(form);
                            // Load defaultButton
                            try
                            {
                                var dataSources = form.DataSources;
                                var userDataSources = dataSources.UserDataSources;
                                // The empty catch below means a form without a "Load" user data
                                // source is still switched to OK mode.
                                UserDataSource loadButton = userDataSources.Item("Load");
                                try
                                {
                                    loadButton.ValueEx = "5";
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(loadButton);
                                    Memory.ReleaseComObject(userDataSources);
                                    Memory.ReleaseComObject(dataSources);
                                }
                            }
                            catch
                            {
                            }
                            // Switched to OK mode so the data just written back does not show as
                            // unsaved changes.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                    try
                    {
                        // A fresh bean is read from the form after the write-back, so AfterUpdate
                        // works on the saved values and not on tempUdo.
                        API.Documents.ItemDetails.PreferredVendors.IPreferredVendors udo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFMultiLevelBOM) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors);

                        (udo as UIUDOBean).LoadFromForm(form);

                        string parentForm = GetParentFormId(form);
                        // With no parent ID, or no parent form found, the method returns before
                        // AfterUpdate is called; the outer finally still releases the form.
                        if (string.IsNullOrEmpty(parentForm))
                            return;

                        SAPbouiCOM.Form parentFormObject = null;
                        try
                        {
                            parentFormObject = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentForm);
                        }
                        catch
                        {
                        }

                        // Stays null when the lookup above threw, because that catch swallows the
                        // error.
                        if (parentFormObject == null)
                            return;
                        try
                        {
                            (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                            // Menu "1304" is activated while the parent form is the selected one;
                            // this form is then selected again.
                            parentFormObject.Select();
                            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Activate();
                            form.Select();
                            SetBubbleEvent(false);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(parentFormObject);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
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
        /// Loads the form into tempUdo and cancels the delete when CanDelete returns false, using
        /// the bean's ErrorDescription. An exception also cancels the delete and is reported.
        /// Unlike the update path, no parent form is checked.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                tempUdo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFMultiLevelBOM) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors);

                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    if (!((API.Core.IUDOBean)tempUdo).CanDelete())
                        this.SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Reads the loaded record into a new bean and writes it back with LoadToFormAfterLoad.
        /// Errors are logged and shown, and the form is always unfrozen and released.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form systemForm = businessObjectInfo.CurrentForm;

            try
            {
                try
                {
                    systemForm.Freeze(true);
                    API.Documents.ItemDetails.PreferredVendors.IPreferredVendors udo = (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PFMultiLevelBOM) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors);
                    (udo as UIUDOBean).LoadFromForm(systemForm, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(systemForm);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Writing values back can leave the form in update mode; resetting it to OK
                    // here marks the freshly loaded record as unchanged. This is done before
                    // unfreezing.
                    if (systemForm.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        systemForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                    systemForm.Freeze(false);
                    Memory.ReleaseComObject(systemForm);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Only events whose FormTypeEx matches "PreferredVendorsForm" exactly, case included, are
        /// handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }

        /// <summary>
        /// Returns the value of the form's "ParentForm" user data source, which the update handlers
        /// pass to Forms.Item as a form ID. The return value is read before the finally releases
        /// the COM objects.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            UserDataSource parentFormUDS = userDataSources.Item("ParentForm");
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
    }
}
