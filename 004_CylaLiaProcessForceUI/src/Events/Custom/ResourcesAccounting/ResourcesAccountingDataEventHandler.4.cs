/*
 * Handles the data events of the resources-accounting form: add, update, delete and load. The add,
 * update and delete before-handlers each get a new document object from the factory, fill it from
 * the form and ask it to validate. If the document refuses or an exception is thrown, the handler
 * shows a status-bar message and cancels the event. The update pair shares the tempUdo field: the
 * before-handler stores the object read from the form, and the after-handler writes that object
 * back, so the before-handler must run first for the same update. After a successful add the grid
 * is rebuilt with one titled row per account field, and after a load the document is read again
 * and pushed back to the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using SAPbouiCOM;
using System;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form while the document is read from it and LoadToFormBeforeAdd runs. A
        /// false result shows the document's ErrorDescription and cancels the add. The finally
        /// block unfreezes the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var UDOBean = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourcesAccounting) as API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                ((UDOBean as API.Core.UIUDOBean)).LoadFromForm(oForm);
                if (!((UDOBean as API.Core.UIUDOBean)).LoadToFormBeforeAdd(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", UDOBean.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (System.InvalidOperationException)
            {
                // An InvalidOperationException cancels the add silently, with no message and no
                // error registration, unlike the general catch below.
                this.SetBubbleEvent(false);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The grid is rebuilt only after the add succeeded, so a failed add leaves the form as
            // the user left it.
            if (false == businessObjectInfo.ActionSuccess)
                return;
            var accountTitles = new ResourceAccountingTitles();
            var formToFill = businessObjectInfo.CurrentForm;
            formToFill.Freeze(true);
            try
             {
                var gridUI = formToFill.Items.Item("rscAcct").Specific as Grid;
                // The accounts come from a newly created document, not from the one just added.
                // Only the property layout of its Accounts object is used, to count the rows.
                var accounts = ((API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourcesAccounting) as API.Documents.Costing.ResourcesAccounting.IResourcesAccounting)).Accounts;
                var acctsObj = ((object)accounts);
                PropertyInfo[] accountsProps = acctsObj.GetType().GetProperties();
                var rowsCount = GetAccountsCount(accountsProps);
                var dataTable = gridUI.DataTable;
                // The data table is emptied first so that titles written to indices 0 to
                // rowsCount-1 match the added rows.
                dataTable.Rows.Clear();
                // Adds rowsCount rows in one call. With a count of 3, rows 0, 1 and 2 then get
                // titles 0, 1 and 2 from ResourceAccountingTitles.
                dataTable.Rows.Add(rowsCount);
                for (int i = 0; i < rowsCount; i++)
                {
                    dataTable.SetValue("title", i, accountTitles.GetTitle(i));
                }
             }
            finally
             {
                formToFill.Freeze(false);
             }
        }

        /// <summary>
        /// Counts the properties whose names start with "U_", except U_Title and U_LineNum, and
        /// treats each one as one account. For example, properties named U_A, U_B, U_Title,
        /// U_LineNum and Code give a count of 2. No matching properties give 0, which leaves the
        /// grid empty.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (var property in accountsProps)
            {
                if (property.Name.StartsWith("U_") 
                    && false == property.Name.Equals("U_Title")
                    && false == property.Name.Equals("U_LineNum"))
                    count++;
            }
            return count;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Looks the form up again by FormUID through the application connection, replacing
                // the CurrentForm reference. The object read from this form is kept in tempUdo for
                // OnFormDataUpdateAfter.
                oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourcesAccounting) as API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                ((tempUdo as API.Core.UIUDOBean)).LoadFromForm(oForm);
                if (!((tempUdo as API.Core.UIUDOBean)).LoadToFormBeforeUpdate(oForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes back to the form the tempUdo that OnFormDataUpdateBefore stored. Errors are shown
        /// and registered, but nothing is cancelled because the update has already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            oForm.Freeze(true);
 
            try
            {
                ((tempUdo as API.Core.UIUDOBean)).LoadToForm(oForm);
                oForm.Freeze(false);
            }
            catch (Exception ex)
            {
                oForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var UDOBean = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourcesAccounting) as API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                ((UDOBean as API.Core.UIUDOBean)).LoadFromForm(oForm);
                // The delete goes ahead only when CanDelete on the loaded document returns true.
                // Otherwise the document's ErrorDescription is shown and the delete is cancelled.
                if (!((API.Core.IUDOBean)UDOBean).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", UDOBean.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Resets the Load user data source to "0" before each load. If reading it fails,
                // for example because the source does not exist yet on this form, the catch adds
                // it as a short number of length 5 and then sets it.
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";

            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var UDOBean = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ResourcesAccounting) as API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                ((UDOBean as API.Core.UIUDOBean)).LoadFromForm(oForm, "header");
                ((UDOBean as API.Core.UIUDOBean)).LoadToForm(oForm);
                // Outside view mode the form is switched to OK mode, so the freshly loaded data
                // does not count as pending edits. View mode is left as it is.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                
                // Load errors are shown and registered only, because this runs after the load and
                // there is nothing left to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_ORAC are handled; events from any other form are ignored by
        /// this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC");
        }
    }
}
