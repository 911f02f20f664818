/*
 * Handles the add, update, delete and load data events of the DORBEFEN_ORAC form, working through
 * a Resources Accounting document made by UdoFactoryClass. Each before-event loads a new document
 * from the form and checks it. If the check fails or throws, it shows a status bar message and
 * calls SetBubbleEvent(false) to stop the action. Update is split across two calls that share the
 * tempUdo field: OnFormDataUpdateBefore fills it and OnFormDataUpdateAfter writes it back to the
 * form. Most handlers freeze the form while they work and unfreeze it in a finally block, so it is
 * released even on error.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    internal class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Holds the document from the most recent OnFormDataUpdateBefore call, and
        /// OnFormDataUpdateAfter reads it. If an update-after event arrives while it is still null,
        /// LoadToForm throws, and that handler's catch shows the error.
        /// </summary>
        private IResourcesAccounting tempUdo;

        public ResourcesAccountingDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, showing the document's
        /// ErrorDescription. An InvalidOperationException also cancels the add, but shows no
        /// message and registers no error. Any other exception is both shown and registered before
        /// cancelling.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is made on each call, so no state carries over between add
                // attempts.
                IResourcesAccounting resAcc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                resAcc.LoadFromForm(form);
                if (!resAcc.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resAcc.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException)
            {
                SetBubbleEvent(false);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs only after a successful add and rebuilds the rscAcct grid's title column. The form
        /// is frozen before the try, so the finally block always unfreezes it.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }

            ResourceAccountingTitles resAccTitlesModel = new ResourceAccountingTitles();
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                Grid resAcctGrid = form.Items.Item("rscAcct").Specific as Grid;
                // The row count comes from reflection on the Accounts property type of a new,
                // empty document, not from the data just added. It therefore depends only on how
                // that type is declared.
                var props = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                int accountsCount = GetAccountsCount(props);
                DataTable userDataSource = resAcctGrid.DataTable;
                // One grid row is added per counted account property, and row i then gets the
                // title for index i. For example, five counted properties give rows 0 to 4 with
                // titles 0 to 4. The rows are cleared first, so the grid keeps one row per title.
                userDataSource.Rows.Clear();
                userDataSource.Rows.Add(accountsCount);
                for (int i = 0; i < accountsCount; i++)
                {
                    userDataSource.SetValue("title", i, resAccTitlesModel.GetTitle(i));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Counts the property names that start with "U_", leaving out U_Title and U_LineNum. For
        /// example, the names U_Title, U_LineNum, U_A, U_B and Code give 2, because only U_A and
        /// U_B pass the test. An empty array gives 0.
        /// </summary>
        private int GetAccountsCount(System.Reflection.PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (var item in accountsProps)
            {
                if (item.Name.StartsWith("U_") && !item.Name.Equals("U_Title") && !item.Name.Equals("U_LineNum"))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Validates an update with LoadToFormBeforeUpdate and keeps the loaded document in tempUdo
        /// so the matching update-after handler can reuse it. A failed check or an exception
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID through the application connection. If
                // that lookup throws, the finally block still unfreezes the form taken from
                // businessObjectInfo.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                tempUdo.LoadFromForm(form);
                if (!tempUdo.LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the document kept by the update-before handler back onto the form. Errors here
        /// are shown and registered, but the event is not cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                tempUdo.LoadToForm(form);
                form.Freeze(false);
            }
            catch (Exception exc)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Loads the document from the form and asks CanDelete. A false result or an exception
        /// shows the delete error and cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourcesAccounting resAcc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                resAcc.LoadFromForm(form);
                if (!resAcc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", resAcc.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the "Load" user data source to "0" before a record loads. If reading it throws,
        /// which is the case when the source does not exist yet, the source is created as a short
        /// number of size 5 and then set. Any other exception in the try also takes this path.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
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
        /// Loads only the "header" part from the form, then writes the whole document back with
        /// LoadToForm. Errors are shown and registered without cancelling the load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourcesAccounting resAcc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                resAcc.LoadFromForm(form, "header");
                resAcc.LoadToForm(form);
                // After LoadToForm writes its values, the form is set to OK mode. A form that is
                // already in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ORAC are handled, matching the EnableEvent attribute on the
            // class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
