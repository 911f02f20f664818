/*
 * Checks data and moves it between the Resources Accounting form and its document object around
 * add, update, delete and load. Each before-handler builds a blank document through
 * UdoFactoryClass, fills it from the form and runs one of the document's checks. When that check
 * fails or throws, the handler cancels the action with SetBubbleEvent(false) and shows a status
 * bar message. The update pair shares the tempUdo field: the object filled and checked before the
 * update is the one written back to the form after it, so the before handler must run first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting.Manager;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools.DataSelector;
using System.Reflection;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;


namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // LoadFromForm fills the new document from the form's fields. LoadToFormBeforeAdd
                // then returns false when the add must stop, and the document's ErrorDescription
                // becomes the message.
                IResourcesAccounting udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }

            catch (System.InvalidOperationException)
            {
                // An InvalidOperationException only cancels the add, with no message and no
                // registered error. Every other exception is shown, registered and also cancels.
                SetBubbleEvent(false);
            }

            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally block unfreezes the form on every path, including cancellation and
                // exceptions.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is rebuilt when the add failed, so a rejected add leaves the grid as it was.
            if (!businessObjectInfo.ActionSuccess) return;

            ResourceAccountingTitles resourceAccountingTitles = new ResourceAccountingTitles();

            SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
            frm.Freeze(true);
            try
            {
                SAPbouiCOM.Grid grid = frm.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;

                // After a successful add, the rscAcct grid is refilled with the same title rows
                // the context handler writes, one per account slot counted by GetAccountsCount.
                IResourcesAccounting resourcesAccounting = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;

                var props = resourcesAccounting.Accounts.GetType().GetProperties();
                var count = GetAccountsCount(props);

                SAPbouiCOM.DataTable dt = grid.DataTable;
                dt.Rows.Clear();
                dt.Rows.Add(count);
                for (int i = 0; i < count; i++)
                    dt.SetValue("title", i, resourceAccountingTitles.GetTitle(i));
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        /// <summary>
        /// Uses the same counting as the context handler: properties named U_ other than U_Title
        /// and U_LineNum. Five such names plus those two give 5.
        /// </summary>
        private int GetAccountsCount(System.Reflection.PropertyInfo[] accountsProps)
        {
            var count = 0;
            foreach (var prop in accountsProps)
            {
                var name = prop.Name;
                if (name.StartsWith("U_") && !name.Equals("U_Title") && !name.Equals("U_LineNum"))
                    count += 1;
            }

            return count;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID through the application, replacing the
                // one from the event object before the document reads from it.
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // This is stored in the tempUdo field rather than in a local, so
                // OnFormDataUpdateAfter can write this same checked object back to the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Writes tempUdo, as filled in OnFormDataUpdateBefore, back to the form. Errors are shown
        /// and registered, but this handler never calls SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(form);
                form.Freeze(false);
            }
            catch (System.Exception ex)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourcesAccounting udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may be deleted. A false result cancels the
                // delete and shows the document's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Resets the form's Load user data source to "0" before each load. If Item throws because
        /// the source is not there yet, the catch adds it as a short number of size 5 and then sets
        /// it.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only the header section is read from the form, and then the whole document is
                // written back to the form with LoadToForm.
                IResourcesAccounting udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (udo as UIUDOBean).LoadFromForm(form, new string[] { "header" });
                (udo as UIUDOBean).LoadToForm(form);
                // A form in view mode stays in view mode. Any other mode is set to OK mode, so the
                // record just loaded is not shown as changed.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
