/*
 * Handles SAP Business One data events for the DORBEFEN_ORAC form. Each add, update, delete and
 * load is wrapped in a resources accounting document that UdoFactoryClass creates and UIUDOBean
 * links to the form. Before-events copy form values into the document and run its check. A failed
 * check shows a status bar error and calls SetBubbleEvent(false), which stops the action. After a
 * successful add, the accounts grid is refilled with one title row per account property. The
 * update pair shares tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler() { }

        /// <summary>
        /// Checks a new record before it is added. Form values are copied into a fresh document,
        /// and LoadToFormBeforeAdd decides whether the add goes ahead. The form is frozen during
        /// this work, and the finally block unfreezes it on every path, including early returns.
        /// </summary>
        [LogMethod(CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etResourcesAccounting) as IResourcesAccounting;
                var uiBean = obj as UIUDOBean;
                uiBean.LoadFromForm(form);
                if (!uiBean.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", obj.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add quietly, with no status message or
                // error log, unlike the general catch below.
                SetBubbleEvent(false);
                return;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, showErrorMessageBox: true, e: e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs only when the add succeeded. It rebuilds the rscAcct grid so that it holds one row
        /// per account, with that account's title in the title column.
        /// </summary>
        [LogMethod(CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (!businessObjectInfo.ActionSuccess)
                return;

            var accTitles = new ResourceAccountingTitles();
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                var grid = form.Items.Item("rscAcct").Specific as Grid;
                // A throwaway document is built only so that reflection can read the property list
                // of its Accounts object's runtime type.
                var accProps = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();

                var accountsCount = GetAccountsCount(accProps);

                var dataTable = grid.DataTable;
                // Rows.Add(n) appends n rows. The loop below writes titles from index 0, so any
                // existing rows are cleared first to keep the grid to one row per title.
                dataTable.Rows.Clear();
                dataTable.Rows.Add(accountsCount); //rows from 0
                for (int i = 0; i < accountsCount; i++)
                    dataTable.SetValue("title", i, accTitles.GetTitle(i));
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Counts account columns as the properties whose names start with U_, leaving out U_Title
        /// and U_LineNum. For example, properties U_Title, U_LineNum, U_A, U_B and Code give 2, so
        /// the grid gets rows 0 and 1.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (var prop in accountsProps)
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                    ++count;
            return count;
        }

        /// <summary>
        /// Checks an update before it is saved. The document is kept in tempUdo so that
        /// OnFormDataUpdateAfter can write that same document back to the form.
        /// </summary>
        [LogMethod(CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID in the application's forms collection,
                // replacing the CurrentForm value read above.
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etResourcesAccounting) as IResourcesAccounting;
                var uiBean = tempUdo as UIUDOBean;

                uiBean.LoadFromForm(form);
                if (!uiBean.LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, showErrorMessageBox: true, e: e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After an update, writes the document held in tempUdo back onto the form instead of
        /// building a new one, so it depends on OnFormDataUpdateBefore having set tempUdo during
        /// the same update. Errors are shown and logged but nothing is cancelled, since the save
        /// has already happened.
        /// </summary>
        [LogMethod(CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                var uiBean = tempUdo as UIUDOBean;
                uiBean.LoadToForm(form);
                form.Freeze(false);
            }
            catch (Exception e)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, showErrorMessageBox: true, e: e);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Before a delete, loads the form into a new document and asks CanDelete. A false answer
        /// shows the document's ErrorDescription and cancels the delete.
        /// </summary>
        [LogMethod(CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etResourcesAccounting) as IResourcesAccounting;
                var uiBean = obj as UIUDOBean;
                uiBean.LoadFromForm(form);
                if (!obj.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", obj.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, showErrorMessageBox: true, e: e);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the Load user data source to 0 before each load. Item throws when that source
        /// does not exist yet, so the catch creates it as a short number of size 5 and then sets
        /// the value.
        /// </summary>
        [LogMethod(CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a record loads, reads only the header section from the form into a new document,
        /// then writes the document back with LoadToForm.
        /// </summary>
        [LogMethod(CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.etResourcesAccounting) as IResourcesAccounting;
                var uiBean = obj as UIUDOBean;
                uiBean.LoadFromForm(form, new string[] { "header" });
                uiBean.LoadToForm(form);
                // Setting values on the form can move it into update mode. Forcing OK mode marks
                // the freshly loaded record as unchanged, while a form in view mode is left in
                // view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Failures are shown on the status bar and logged, but the load is not cancelled
                // because this is an after-event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, showErrorMessageBox: true, e: e);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        [LogMethod(LogLevel = LogLevel.Debug, CategoryName = LogCategory.ProcessForce.UI.Events)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_ORAC form type are handled by this class. This matches
            // the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
