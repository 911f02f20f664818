/*
 * Handles the data events of forms of type DORBEFEN_ORAC, checking resources accounting documents
 * and moving them between the form and a document object built by UdoFactoryClass. Each
 * before-handler loads a fresh document from the form and runs a check (add, update or delete). On
 * failure it shows a status-bar error and calls SetBubbleEvent(false). The update handlers share
 * tempUdo: OnFormDataUpdateBefore fills it, and OnFormDataUpdateAfter writes it back to the form,
 * so that pair must run in that order. After a load, the document is read from the form's header,
 * written back to the form, and the form mode is set.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using SAPbouiCOM;
using System;
using System.Reflection;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Builds a new resources accounting document, fills it from the form, and lets
        /// LoadToFormBeforeAdd decide whether the add may go on. A false result shows the
        /// document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm.Freeze(true);
                // A fresh document is created on every event, so nothing from an earlier add
                // carries over.
                IResourcesAccounting resourcesAccounting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enum_ResourcesAccounting) as IResourcesAccounting;
                (resourcesAccounting as UIUDOBean).LoadFromForm(businessForm);
                if (!(resourcesAccounting as UIUDOBean).LoadToFormBeforeAdd(businessForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resourcesAccounting.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException still vetoes the add, but unlike other exceptions
                // it shows no message and is not registered.
                SetBubbleEvent(false);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally runs on every path, so a failed check or exception never
                // leaves the form frozen.
                businessForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The grid is rebuilt only when the add succeeded; a failed add leaves it as it was.
            if (businessObjectInfo.ActionSuccess)
            {
                ResourceAccountingTitles resourceAccountingTitles = new ResourceAccountingTitles();
                Form businessForm = businessObjectInfo.CurrentForm;
                businessForm.Freeze(true);
                try
                {
                    var grid = businessForm.Items.Item("rscAcct").Specific as Grid;
                    // The account count comes from the properties of the Accounts object's runtime
                    // type, read by reflection. It is not taken from any data on the form.
                    PropertyInfo[] accountsProps = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enum_ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                    int accountsCount = GetAccountsCount(accountsProps);
                    DataTable dataTable = grid.DataTable;
                    // Rows.Add(n) appends n rows, so the rows are cleared first and the titles land at
                    // indexes 0 to accountsCount - 1.
                    dataTable.Rows.Clear();
                    dataTable.Rows.Add(accountsCount);
                    for (int i = 0; i < accountsCount; i++)
                    {
                        // Row i gets GetTitle(i) in its "title" column, so titles follow the order
                        // of their indexes.
                        dataTable.SetValue("title", i, resourceAccountingTitles.GetTitle(i));
                    }
                }
                finally
                {
                    businessForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Counts accounts based on properties
        /// </summary>
        /// <param name="accountsProps">Accounts properties of IResourcesAccounting</param>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            // Counts the properties whose names start with "U_", leaving out U_Title and
            // U_LineNum. For example, the names Code, U_LineNum, U_Title, U_Acct1 and U_Acct2 give
            // 2. An empty array gives 0.
            int count = 0;
            foreach (PropertyInfo property in accountsProps)
            {
               if(property.Name.StartsWith("U_") && !property.Name.Equals("U_Title") && !property.Name.Equals("U_LineNum"))
                {
                    count++;
                }
            }
            return count;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form from businessObjectInfo is replaced with the one looked up by FormUID
            // before any work starts. If that lookup throws, the finally block still unfreezes the
            // original form.
            Form businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // The checked document is kept in tempUdo rather than a local, because
                // OnFormDataUpdateAfter writes this same object back to the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enum_ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(businessForm);
                // LoadToFormBeforeUpdate decides whether the update may go on. A false result
                // shows tempUdo's ErrorDescription and vetoes the update.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(businessForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                businessForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the document that OnFormDataUpdateBefore kept back onto the form after the
        /// update. Errors are shown and registered, but there is no veto at this point.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form businessForm = businessObjectInfo.CurrentForm;
            businessForm.Freeze(true);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(businessForm);
                // Freeze(false) is called here, in the catch and in finally, so the form is
                // unfrozen at least once on every path.
                businessForm.Freeze(false);
            }
            catch (Exception e)
            {
                businessForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                businessForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm.Freeze(true);
                IResourcesAccounting resourcesAccounting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enum_ResourcesAccounting) as IResourcesAccounting;
                (resourcesAccounting as UIUDOBean).LoadFromForm(businessForm);
                // Deletion is vetoed when CanDelete returns false, and the document's
                // ErrorDescription is shown.
                if (!resourcesAccounting.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", resourcesAccounting.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                businessForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the form's "Load" user data source to "0" before each load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form businessForm = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" does not exist yet; the catch then creates it as a short
                // number of length 5 and sets it to "0".
                businessForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form businessForm = businessObjectInfo.CurrentForm;
            try
            {
                businessForm.Freeze(true);
                // Only the "header" part of the form is loaded into the new document, and the
                // whole document is then written back to the form.
                IResourcesAccounting resourcesAccounting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.enum_ResourcesAccounting) as IResourcesAccounting;
                (resourcesAccounting as UIUDOBean).LoadFromForm(businessForm, "header");
                (resourcesAccounting as UIUDOBean).LoadToForm(businessForm);
                // A form in view mode keeps that mode; any other mode becomes OK mode once the
                // data has loaded. Load errors are shown and registered, but nothing is vetoed.
                if(businessForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    businessForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                businessForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_ORAC form type are handled, the same type named in
            // EnableEvent.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
