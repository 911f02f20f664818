/*
 * Handles data events of forms of type "PreferredVendorsForm", using a preferred-vendor UDO object
 * to check and refresh the form data. Before an update or delete, the form is loaded into a fresh
 * object that can cancel the action. After an update or load, object state is written back to the
 * form. OnFormDataUpdateBefore stores its object in tempUdo and OnFormDataUpdateAfter reuses it,
 * so the two handlers must run as a pair for the same update. The "ParentForm" user data source
 * names a parent form: updates are refused when it is not open, and after an update that parent
 * gets AfterUpdate processing and menu "1304".
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PreferredVendors
{
    [EnableEvent("PreferredVendorsForm")]
    public class PreferredVendorsDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public PreferredVendorsDataEventHandler() : base()
        {

        }

        /// <summary>
        /// A new object goes into tempUdo before any check, so a later OnFormDataUpdateAfter reads
        /// this instance even when the checks below cancel the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BOProcessForcePreferedVendor) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

            var form = businessObjectInfo.CurrentForm;

            try
            {
                // An empty ParentForm value cancels the update with a status message.
                var parent = GetParentFormId(form);
                if (string.IsNullOrEmpty(parent))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                    base.SetBubbleEvent(false);
                    return;
                }
                else
                {
                    try
                    {
                        // The parent form is fetched only to test that it is still open and is
                        // released at once. If the lookup throws, the update is cancelled with the
                        // same message as for an empty value.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parent));
                    }
                    catch
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_PreferredVendors_Form_CannotUpdateDataItemMasterDataFormClosedError");
                        base.SetBubbleEvent(false);
                        return;
                    }
                }

                // The form is read with LoadFromForm(form, true). If LoadToFormBeforeUpdate
                // returns false, the update is cancelled with the object's ErrorDescription. The
                // finally block unfreezes and releases the form on every path.
                form.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false, (tempUdo as API.Core.IUDOBean).ErrorDescription);
            }
            catch (Exception ex)
            {
                // Any exception cancels the update as well as being logged and shown.
                base.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    form.Freeze(true);
                    // Only a successful update writes tempUdo back to the form. It then stores the
                    // integer value of LoadTypes.ByForm in the "Load" user data source and sets OK
                    // mode. A failure on "Load" is swallowed so that the mode change still
                    // happens.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as API.Core.UIUDOBean).LoadToForm(form);
                        try
                        {
                            var ds = form.DataSources;
                            var uds = ds.UserDataSources;
                            var userdataSource = uds.Item("Load");
                            try { userdataSource.ValueEx = ((int)API.Core.LoadTypes.ByForm).ToString(); }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdataSource);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                            }
                        }
                        catch { }
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
                // This block runs whether or not the update succeeded, and AfterUpdate receives
                // that success flag. A new object is read from the form here, not tempUdo. If the
                // parent form is missing or cannot be fetched, the method returns without calling
                // AfterUpdate, and the outer finally still releases the form.
                try
                {

                    var udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BOProcessForcePreferedVendor) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    var parent = GetParentFormId(form);
                    if (string.IsNullOrEmpty(parent))
                        return;
                    SAPbouiCOM.Form mainForm = null;
                    try
                    {
                        mainForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parent);
                    }
                    catch
                    {
                    }
                    if (mainForm == null)
                        return;
                    (udo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    // The parent form is selected before menu "1304" is activated, so the menu
                    // acts on it. Focus then returns to this form, and the bubble event is set to
                    // false.
                    mainForm.Select();
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(mainForm);
                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Activate();
                    form.Select();

                    base.SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// A new object in tempUdo is filled from the form. If CanDelete returns false, the delete
        /// is cancelled with its ErrorDescription. Exceptions also cancel the delete and are
        /// reported.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.BOProcessForcePreferedVendor) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;

            var formLine = businessObjectInfo.CurrentForm;

            try
            {
                formLine.Freeze(true);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(formLine);
                if (!(tempUdo as API.Core.IUDOBean).CanDelete())
                {
                    base.SetBubbleEvent(false, (tempUdo as API.Core.IUDOBean).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                formLine.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formLine);
            }
        }

        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a load, a new object is read from the form and LoadToFormAfterLoad writes its
        /// results back while the form is frozen.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.BOProcessForcePreferedVendor) as API.Documents.ItemDetails.PreferredVendors.IPreferredVendors;
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // A failed load-time refresh is reported. The finally block still fixes the mode
                // and unfreezes the form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Whether or not the refresh threw, a form left in update mode is put back into OK
                // mode.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the "ParentForm" user data source. The value is taken before the finally block
        /// releases the data source objects, so callers get a plain string.
        /// </summary>
        private string GetParentFormId(SAPbouiCOM.Form form)
        {
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var userdataSource = uds.Item("ParentForm");
            try { return userdataSource.ValueEx; }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Restricts this handler to forms whose FormTypeEx is exactly "PreferredVendorsForm", the
        /// same name given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "PreferredVendorsForm";
        }
    }
}
