/*
 * Handles SAP Business One data events for forms of type DORBEFEN_ORAC. For add, update and
 * delete, the Before handlers create a new resources accounting document from the factory and fill
 * it from the form. If the document's check fails or an exception is thrown, they show a status
 * bar message and cancel the operation. The update handlers share tempUdo: update-before stores
 * the document and update-after writes it back, so update-after depends on update-before having
 * run first. After a successful add, the rscAcct grid gets one titled row per account field, found
 * by reflection.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    [TraceAspect]
    class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads it; the finally
                // block always unfreezes it, even after a cancel or an exception.
                form.Freeze(true);

                var objectToProcess = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (objectToProcess as UIUDOBean).LoadFromForm(form);
                // A false result blocks the add, and the document's own ErrorDescription is shown
                // as the reason.
                if (!(objectToProcess as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", objectToProcess.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add without a status bar message or an
                // error log entry, unlike the general catch below.
                SetBubbleEvent(false);
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // If the add failed, the grid is left as it is.
            if (!businessObjectInfo.ActionSuccess) return;
            var resourceTitles = new ResourceAccountingTitles();
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                var resourceAccountsGrid = form.Items.Item("rscAcct").Specific as Grid;

                // A throwaway document is created only so that reflection can read the properties
                // of its Accounts object's type; its data is never used.
                var accountsProps = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                var accountsCount = GetAccountsCount(accountsProps);
                var dataTable = resourceAccountsGrid.DataTable;
                // Adds accountsCount rows at once, so row indexes 0 to accountsCount-1 exist for
                // the title loop below.
                dataTable.Rows.Add(accountsCount);
                for (int i = 0; i < accountsCount; i++)
                {
                    // Each row's title comes from ResourceAccountingTitles by its row index.
                    dataTable.SetValue("title", i, resourceTitles.GetTitle(i));
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Counts the properties whose names start with "U_", except U_Title and U_LineNum. For
        /// example, the properties Code, U_Title, U_LineNum, U_Wip and U_Var give 2. If no property
        /// matches, the result is 0 and no rows are added.
        /// </summary>
        private int GetAccountsCount(System.Reflection.PropertyInfo[] accountsProps)
        {
            int result = 0;
            foreach (var prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    result++;
                }
            }
            return result;
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is fetched again through the application's Forms collection by FormUID,
                // and this form replaces the one taken from the event object.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // Kept in the shared tempUdo field so OnFormDataUpdateAfter can write this same
                // document back to the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                // A false result blocks the update, and the document's ErrorDescription is shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(form);
                form.Freeze(false);
            }
            catch (Exception exception)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IResourcesAccounting objectToProcess = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (objectToProcess as UIUDOBean).LoadFromForm(form);

                // Deletion is cancelled when the document's CanDelete check fails.
                if (!objectToProcess.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", objectToProcess.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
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
                // Resets the "Load" user data source to "0" before the record loads.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                // If the data source does not exist yet, the attempt above throws. It is then
                // created as a short number of size 5 and set to "0".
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
                // Only the header part of the form is read into the document, and the document
                // then fills the form again.
                IResourcesAccounting objectToProcess = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourcesAccounting) as IResourcesAccounting;
                (objectToProcess as UIUDOBean).LoadFromForm(form, "header");
                (objectToProcess as UIUDOBean).LoadToForm(form);

                // After a load, the form is put in OK mode, which shows no unsaved changes. A form
                // in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_ORAC are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
