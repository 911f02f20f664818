/*
 * Handles data events for forms of type "PreferredVendorsForm" and keeps them in step with a
 * parent form whose UID is held in the "ParentForm" user data source. Before an update it checks
 * that the parent form can still be found, then lets a preferred-vendors UDO object read the form
 * and decide whether the update may go on. After a successful update the same object, kept in the
 * tempUdo field, writes back to the form. A fresh object then reads the saved values and copies
 * its default vendor code into item "16" of the parent form. The handlers release the COM wrappers
 * they obtain in finally blocks.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [CylaLia.Core.UI.Attributes.EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler()
        {
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new object is created for every update and kept in the field, because
            // OnFormDataUpdateAfter calls LoadToForm on this same instance.
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // An empty UID means the form no longer knows its parent, so the update is
                // cancelled with a status-bar message.
                string parentFormUID = GetParentFormId(form);
                if (string.IsNullOrEmpty(parentFormUID))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }
                try
                {
                    // The lookup only checks that the parent form exists; its wrapper is released
                    // at once. If the lookup throws, the same message is shown and the update is
                    // cancelled.
                    var parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                }
                catch
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    SetBubbleEvent(false);
                    return;
                }
                // Freezing inside the try means the finally block always unfreezes, including
                // after the early returns above, which call Freeze(false) on a form that was never
                // frozen.
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form, input: true);
                
                // A false result cancels the update and passes the object's ErrorDescription as
                // the reason.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while preparing the update cancels it and is also registered and
                // displayed.
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is released only in the last finally block, so the parent-form step below
            // can still read from it after the first block unfreezes it.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // When the update fails, nothing is written back and the form mode is left
                // unchanged.
                if (businessObjectInfo.ActionSuccess)
                {
                    (tempUdo as UIUDOBean).LoadToForm(form);
                    // Errors while setting the "Load" user data source are caught and ignored, so
                    // the form still returns to OK mode.
                    try
                    {
                        SAPbouiCOM.DataSource datasource = form.DataSources;
                        SAPbouiCOM.UserDataSources userDataSources = datasource.UserDataSources;
                        SAPbouiCOM.UserDataSource loadValueDataSource = userDataSources.Item("Load");
                        try
                        {
                            loadValueDataSource.ValueEx = "5";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadValueDataSource);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
                        }
                    }
                    catch
                    {
                    }
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
            try
            {
                // This local object shadows the field and reads the values now on the form. Its
                // default vendor code therefore reflects what was just saved.
                IPreferredVendors tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;
                (tempUdo as UIUDOBean).LoadFromForm(form);

                var parentFormUID = GetParentFormId(form);
                // Without a parent UID the handler returns quietly: no default vendor is copied
                // and AfterUpdate is not called.
                if (string.IsNullOrEmpty(parentFormUID))
                    return;
                SAPbouiCOM.Form parentForm = null;
                try
                {
                    // A failed lookup leaves parentForm null, which the check below turns into a
                    // silent return.
                    parentForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID);
                }
                catch
                {

                }
                if (parentForm == null)
                    return;


                try
                {
                    SetDefaultVendor(parentForm, tempUdo.GetDefaultVendorCode());
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentForm);
                }
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                SetBubbleEvent(false);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // Deletion goes ahead only if the object, loaded from the form, reports that it
                // can be deleted. Otherwise it is cancelled with the object's error text.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, tempUdo.ErrorDescription);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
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
            // Each data load fills a fresh local object from the form and lets it adjust the form
            // after loading.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPreferredVendors tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PreferredVendors) as IPreferredVendors;
                (tempUdo as UIUDOBean).LoadFromForm(form, input: true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs in finally, so even after an exception a form left in update mode is put
                // back into OK mode before it is unfrozen.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The framework routes an event to this handler only when the form type matches
            // exactly.
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }
        /// <summary>
        /// Reads the parent form UID from the "ParentForm" user data source. The value is taken
        /// before the finally block releases the three wrappers, so the returned string stays
        /// valid.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataSource datasource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = datasource.UserDataSources;
            SAPbouiCOM.UserDataSource parentFormUIDUserDataSource = userDataSources.Item("ParentForm");
            try
            {
                return parentFormUIDUserDataSource.ValueEx;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parentFormUIDUserDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasource);
            }
        }
        /// <summary>
        /// Writes vendorCode into the edit text of item "16" on the given form. If that item is not
        /// an EditText, the cast yields null and the assignment throws, which the caller's catch
        /// reports.
        /// </summary>
        private void SetDefaultVendor(SAPbouiCOM.Form form, string vendorCode)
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
