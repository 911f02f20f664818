/*
 * Handles SAP Business One data events (add, update, delete, load) for the DORBEFEN_ORAC form.
 * Each handler builds a resources accounting document through UdoFactoryClass, fills it from the
 * form, and then lets it validate the form or write values back to it. The before-events cancel
 * the SAP action with SetBubbleEvent(false) when validation fails or an exception is thrown. The
 * update pair shares the tempUdo field: OnFormDataUpdateAfter reuses the document stored by
 * OnFormDataUpdateBefore, so it relies on that method having run first. Forms are frozen while
 * they are being changed and unfrozen in finally blocks.
 */
using System;

using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    using System.Reflection;

    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;

    [EnableEvent("DORBEFEN_ORAC")]
    internal partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
        { }

        /// <summary>
        /// The form is copied into a new document, and LoadToFormBeforeAdd decides whether the add
        /// may go on. When it returns false, the document's ErrorDescription is shown on the status
        /// bar and the add is cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var tempLocal =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.entOrderExpence) as IResourcesAccounting;
                (tempLocal as UIUDOBean).LoadFromForm(form);

                if (!(tempLocal as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempLocal.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add without any status bar message or
                // error registration, unlike the general handler below.
                this.SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Failed adds return at once, before the form is frozen. After a successful add, the
        /// "rscAcct" grid is rebuilt with one titled row per account property.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }

            var accountTitles = new ResourceAccountingTitles();

            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);

            try
            {
                var grd = form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;
                var tempLocal =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.entOrderExpence) as IResourcesAccounting;
                // The row count comes from reflection over the runtime type of Accounts, so adding
                // another qualifying U_ property to that type adds another grid row.
                var props = tempLocal.Accounts.GetType().GetProperties();
                int pCount = GetAccountsCount(props);

                var dtSource = grd.DataTable;

                // Existing rows are cleared first, so the DataTable holds exactly pCount rows.
                dtSource.Rows.Clear();
                dtSource.Rows.Add(pCount);
                for (int i = 0; i < pCount; i++)
                {
                    // Rows are numbered from 0 to pCount-1, and each index is passed to
                    // ResourceAccountingTitles.GetTitle to get that row's label.
                    dtSource.SetValue("title", i, accountTitles.GetTitle(i));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Counts the property names that start with "U_", leaving out U_Title and U_LineNum. For
        /// example, the names Code, U_Title, U_LineNum, U_Acct1 and U_Acct2 give 2. An empty array
        /// gives 0.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            var accounts = 0;

            foreach (var p in accountsProps)
            {
                if (p.Name.StartsWith("U_") && !p.Name.Equals("U_Title") && !p.Name.Equals("U_LineNum"))
                {
                    accounts++;
                }
            }

            return accounts;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID in the application's form collection, and
                // that result replaces the CurrentForm value. This method never calls
                // Freeze(true), but the finally block still calls Freeze(false).
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                // The document is kept in tempUdo so that OnFormDataUpdateAfter can write it back
                // to the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.entOrderExpence) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs without checking ActionSuccess and writes the stored tempUdo back into the form.
        /// Exceptions are shown and registered but are not rethrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(form);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempLocal =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.entOrderExpence) as IResourcesAccounting;
                (tempLocal as UIUDOBean).LoadFromForm(form);

                // CanDelete on the document filled from the form decides whether the delete may go
                // on. When it returns false, ErrorDescription supplies the message.
                if (!tempLocal.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempLocal.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Resets the "Load" user data source to "0". If it doesn't exist yet, Item throws
                // and the catch block creates it as a short number of size 5 before setting it.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var tempLocal =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.entOrderExpence) as IResourcesAccounting;
                (tempLocal as UIUDOBean).LoadFromForm(form, "header");

                (tempLocal as UIUDOBean).LoadToForm(form);

                // A form in any mode except view mode is set to OK mode after the reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only the DORBEFEN_ORAC form type is handled here; data events from other forms are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
