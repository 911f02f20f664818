/*
 * Handles the add, update, delete and load data events of forms whose type is DORBEFEN_ORAC. Each
 * handler builds a resources accounting document through UdoFactoryClass, fills it from the form,
 * and either validates it or writes it back to the form. A before-event whose check fails or
 * throws shows a status bar message and cancels the action with SetBubbleEvent(false). Update is
 * split across two calls: the before-handler stores its document in the shared tempUdo, and the
 * after-handler reloads the form from that same object. Handlers that freeze the form unfreeze it
 * in a finally block.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Addons.Management;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Reflection;
using UDO = CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEventAttribute("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
        {

        }

        #region events

        /// <summary>
        /// Validates a new record before it is saved: the form's values go into a fresh document,
        /// and LoadToFormBeforeAdd decides whether the add may continue. A false result cancels the
        /// add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                UDO.IResourcesAccounting tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBJ_ResourcesAccounting) as UDO.IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (System.InvalidOperationException)
            {
                // An InvalidOperationException cancels the add silently, with no status bar
                // message and no error registration, unlike the general catch below.
                SetBubbleEvent(false);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs only when the add succeeded. It fills the rscAcct grid with one titled row per
        /// account field of the document.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                var resourceAccountingTitles = new ResourceAccountingTitles();

                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    var grid = (SAPbouiCOM.Grid)form.Items.Item("rscAcct").Specific;
                    var tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBJ_ResourcesAccounting) as UDO.IResourcesAccounting);
                    // The account count comes from reflection over the runtime type of Accounts,
                    // so adding or removing a U_ property there changes the number of grid rows.
                    var accountsProps = tempUdo.Accounts.GetType().GetProperties();
                    var accountsCount = GetAccountsCount(accountsProps);

                    var dataTable = grid.DataTable;

                    // Rows.Add with a count appends that many rows in one call. The loop below
                    // then sets the title of rows 0 to accountsCount - 1 using
                    // ResourceAccountingTitles.
                    dataTable.Rows.Add(accountsCount);
                    for (int i = 0; i < accountsCount; i++)
                    {
                        dataTable.SetValue("title", i, resourceAccountingTitles.GetTitle(i));
                    }
                }

                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Counts the properties whose names start with "U_", leaving out U_Title and U_LineNum.
        /// For example, U_Title, U_LineNum, U_Acct1, U_Acct2 and Code give a count of 2. An empty
        /// array gives 0, and then no rows are added.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            var accountsCount = 0;

            foreach (var prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    accountsCount++;
                }
            }
            return accountsCount;
        }

        /// <summary>
        /// Validates an update before it is saved. The document goes into the shared tempUdo so
        /// that OnFormDataUpdateAfter can reuse it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID from the application's open forms,
                // replacing the instance taken from businessObjectInfo.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBJ_ResourcesAccounting) as UDO.IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }

            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Pushes the document kept by OnFormDataUpdateBefore back into the form after the update.
        /// If tempUdo was not set by that handler, the cast and call throw, and the catch reports
        /// the failure as an update error.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(form);
                form.Freeze(false);
                return;
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);

                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loads the record shown on the form into a document and lets CanDelete decide. A false
        /// result cancels the delete and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                UDO.IResourcesAccounting tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBJ_ResourcesAccounting) as UDO.IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Sets the "Load" user data source to "0" before a record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                // Item throws when the data source does not exist, so the catch creates it as a
                // short number of size 5 and then sets it.
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";

            }
        }

        /// <summary>
        /// After a record loads, the header data is read from the form and written back through
        /// LoadToForm. Load failures are reported but cannot cancel anything, because the load has
        /// already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OBJ_ResourcesAccounting) as UDO.IResourcesAccounting);
                (tempUdo as UIUDOBean).LoadFromForm(form, "header");
                (tempUdo as UIUDOBean).LoadToForm(form);

                // View mode is kept as it is, and any other mode is set to OK mode after the
                // values are written back.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        #endregion


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These handlers only act on forms of type DORBEFEN_ORAC.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }

    }
}
