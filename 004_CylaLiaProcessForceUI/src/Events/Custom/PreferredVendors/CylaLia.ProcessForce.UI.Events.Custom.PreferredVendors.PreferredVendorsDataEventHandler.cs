/*
 * Handles data events of the form with type id "PreferredVendorsForm". Before an update or delete,
 * it builds a preferred-vendors UDO from the form and validates it, and vetoes the event through
 * SetBubbleEvent(false) when validation fails. After an update or a load, it writes UDO data back
 * into the form. The before-update and before-delete handlers store their UDO in tempUdo, and
 * OnFormDataUpdateAfter reuses that instance, so it relies on the before-update handler having run
 * first. The parent form's id comes from the "ParentForm" user data source, and each handler
 * releases its COM form object in finally.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new UDO is created on every before-update call and kept in tempUdo so that the
            // after-update handler can call LoadToForm on the same instance.
            tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

            Form form = businessObjectInfo.CurrentForm;

            try
            {
                string parentFormId = GetParentFormId(form);

                // An empty parent id vetoes the update and shows a status-bar message.
                if (string.IsNullOrEmpty(parentFormId))
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                try
                {
                    // Forms.Item serves only as a check that the parent form is still open. When
                    // it throws, the catch vetoes the update with the same message, and when it
                    // succeeds the returned object is released at once.
                    Core.DI.Tools.Memory.ReleaseComObject(ConnectionHolder.Application.Forms.Item(parentFormId));
                }
                catch (Exception)
                {
                    StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }

                // The form stays frozen while the UDO reads from it and writes to it, and finally
                // thaws it.
                form.Freeze(true);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(form, true);
                // When LoadToFormBeforeUpdate returns false, the update is vetoed and the UDO's
                // ErrorDescription is passed as the message.
                if (!((API.Core.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, ((API.Core.IUDOBean)tempUdo).ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                // Any exception vetoes the update as well as being logged and shown.
                SetBubbleEvent(false, exc.Message);
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                try
                {
                    form.Freeze(true);
                    // Only a successful update writes tempUdo back and sets OK mode; after a
                    // failed update the form keeps its current contents.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((API.Core.UIUDOBean)tempUdo).LoadToForm(form);
                        try
                        {
                            var dataSource = form.DataSources;
                            var userDataSourceds = dataSource.UserDataSources;
                            var userDataSource = userDataSourceds.Item("Load");
                            try
                            {
                                // Writes "5" into the "Load" user data source. Any failure here,
                                // including the data source being absent, is swallowed by the
                                // empty catch, so OK mode is still set.
                                userDataSource.ValueEx = "5";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceds);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                            }
                        }
                        catch { }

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
                    // A fresh UDO is read from the saved form for AfterUpdate, separate from
                    // tempUdo.
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

                    ((API.Core.UIUDOBean)udo).LoadFromForm(form);
                    var parentFormId = this.GetParentFormId(form);
                    if (!string.IsNullOrEmpty(parentFormId))
                    {
                        SAPbouiCOM.Form parentForm = null;
                        try
                        {
                            // If the parent form can't be fetched, parentForm stays null and the
                            // parent step is skipped silently, whereas before-update vetoes in the
                            // same case.
                            parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
                        }
                        catch
                        {
                        }
                        if (parentForm != null)
                        {
                            try
                            {
                                ((API.Core.UIUDOBean)udo).AfterUpdate(businessObjectInfo.ActionSuccess);
                                // After AfterUpdate, the parent form is selected, menu "1304" is
                                // activated while the parent is selected, and focus then returns
                                // to this form.
                                parentForm.Select();
                                ConnectionHolder.Application.Menus.Item("1304").Activate();
                                form.Select();
                                SetBubbleEvent(false);
                            }
                            finally
                            {
                                Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                            }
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
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Before-delete also overwrites tempUdo with a new UDO loaded from the form.
            tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ((API.Core.UIUDOBean)tempUdo).LoadFromForm(form);
                // When CanDelete returns false, the deletion is vetoed with the UDO's
                // ErrorDescription; exceptions veto it as well.
                if (!((API.Core.IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, ((API.Core.IUDOBean)tempUdo).ErrorDescription);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, exc.Message);
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads ValueEx of the "ParentForm" user data source, which may be empty. The three COM
        /// wrappers are released in finally after the value has been read.
        /// </summary>
        private string GetParentFormId(Form form)
        {
            var dataSource = form.DataSources;
            var userDataSourceds = dataSource.UserDataSources;
            var userDataSource = userDataSourceds.Item("ParentForm");
            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourceds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Delete-after and load-before do nothing.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            return;
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                // On load, a fresh UDO reads the form with the true flag and then applies
                // LoadToFormAfterLoad.
                IPreferredVendors udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PreferredVendors) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                ((API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                ((API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // A form left in update mode is put back to OK mode, so the freshly loaded record
                // does not appear edited; this also runs when loading failed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx is "PreferredVendorsForm" are handled, the same id that
            // is given to EnableEvent.
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }
    }
}
