/*
 * Handles the SAP Business One add, update, delete and load data events for the DORBEFEN_ORAC
 * form. Each before-event creates a ResourcesAccounting document from the UDO factory, fills it
 * from the form and validates it. On failure it shows a status-bar message and cancels the event
 * with SetBubbleEvent(false). The update pair shares the class's tempUdo member: the before step
 * fills it, and the after step writes it back to the form, so the after step depends on the before
 * step having run. A successful add seeds the accounts grid with one titled row per account field.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
    using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;
    using System.Reflection;

    [EnableEvent("DORBEFEN_ORAC")]
    [Log]
    internal partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new record before it is saved; returning after SetBubbleEvent(false) stops
        /// the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form on every path, including the early returns
                // and both catch branches.
                oForm.Freeze(true);
                IResourcesAccounting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;

                (tempUdo as UIUDOBean).LoadFromForm(oForm);
                // LoadToFormBeforeAdd is the check itself; when it fails, the document's
                // ErrorDescription explains why.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add silently, with no status message
                // and no error registration.
                SetBubbleEvent(false);
                return;
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Runs only when the add succeeded. It fills the "rscAcct" grid with one row per account
        /// field, each labelled by ResourceAccountingTitles.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResourceAccountingTitles titlesWorker = new ResourceAccountingTitles();
                Form oForm = businessObjectInfo.CurrentForm;
                oForm.Freeze(true);
                try
                {
                    Grid accountsGrid = oForm.Items.Item("rscAcct").Specific as Grid;
                    // An empty document is created only so its Accounts type can be inspected by
                    // reflection to count the account fields.
                    IResourcesAccounting emptyUdoRscAcct = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                    var accountsProps = emptyUdoRscAcct.Accounts.GetType().GetProperties();
                    int accsCount = this.GetAccountsCount(accountsProps);
                    DataTable dTable = accountsGrid.DataTable;
                    // Adds accsCount rows in one call; the loop below then sets the "title" column
                    // for rows 0 to accsCount - 1.
                    dTable.Rows.Add(accsCount);
                    for (int i = 0; i < accsCount; i++)
                    {
                        dTable.SetValue("title", i, titlesWorker.GetTitle(i));
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Counts the public properties that start with "U_" but are not U_Title or U_LineNum. For
        /// example, properties U_Title, U_LineNum, U_A, U_B and Code give 2. An empty array gives
        /// 0.
        /// </summary>
        private int GetAccountsCount (PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (var accProp in accountsProps)
            {
                if (accProp.Name.StartsWith("U_") && !accProp.Name.Equals("U_Title") && !accProp.Name.Equals("U_LineNum"))
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Stores the filled document in the shared tempUdo member, so OnFormDataUpdateAfter can
        /// write the same instance back to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Looks the form up again by its FormUID through the application's Forms
                // collection, replacing the CurrentForm reference taken above.
                oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(oForm);
                // A failed LoadToFormBeforeUpdate cancels the update and reports the document's
                // ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes tempUdo, which the preceding before-update step prepared, back to the form after
        /// the update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            oForm.Freeze(true);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(oForm);
                oForm.Freeze(false);
            }
            catch (Exception exc)
            {
                oForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Allows the delete only when the document built from the form reports CanDelete().
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IResourcesAccounting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;

                (tempUdo as UIUDOBean).LoadFromForm(oForm);
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }

            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the form's "Load" user data source to "0" before each load.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                // Reading the "Load" source throws when it does not exist yet, so the first load
                // creates it as a short number of size 5 and then sets it.
                oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                oForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Rebuilds the document from the form's "header" data and pushes it back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IResourcesAccounting tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(oForm, "header");
                (tempUdo as UIUDOBean).LoadToForm(oForm);
                // After the form values are rewritten, the mode is set to OK unless the form is in
                // view mode, which stays unchanged.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                return;
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts this handler to the DORBEFEN_ORAC form type and ignores data events from every
        /// other form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }        
    }
}
