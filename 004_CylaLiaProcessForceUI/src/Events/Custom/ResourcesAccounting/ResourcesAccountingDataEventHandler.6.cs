/*
 * Handles the add, update, delete and load data events of the resources accounting form. Each
 * handler builds a fresh resources accounting document through the factory and fills it from the
 * form, then lets the document validate the data or write values back. The before-handlers cancel
 * the action with SetBubbleEvent(false) when validation fails or an exception is raised, and show
 * an error on the status bar. Updates share the tempUdo field: OnFormDataUpdateBefore fills it and
 * OnFormDataUpdateAfter writes it back to the form, so the after handler depends on the before
 * handler having run first. After a successful add, one titled grid row is added per account
 * property.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using System.Reflection;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    internal partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a new document from the form and asks LoadToFormBeforeAdd to check it. A false
        /// result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items. The finally block unfreezes it on every path.
                form.Freeze(true);
                IResourcesAccounting udo = UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.RsAcct) as IResourcesAccounting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.InvalidOperationException)
            {
                // An InvalidOperationException cancels the add without a status message or error
                // registration, unlike the general catch below.
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Runs only after a successful add. It appends rows to the "rscAcct" grid's data table,
        /// one per account property, and fills each row's "title" column from
        /// ResourceAccountingTitles.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResourceAccountingTitles titlesProvider = new ResourceAccountingTitles();
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    Grid accountsGrid = form.Items.Item("rscAcct").Specific as Grid;
                    IResourcesAccounting udo = UdoFactoryClass
                        .CreateDocument(string.Empty, API.Core.ObjectTypes.RsAcct) as IResourcesAccounting;
                    // The account count comes from reflection over the Accounts object's type, so
                    // adding or removing a U_ property on that type changes how many rows are
                    // added.
                    PropertyInfo[] props = udo.Accounts.GetType().GetProperties();
                    int accountsCount = GetAccountsCount(props);
                    DataTable dataTable = accountsGrid.DataTable;
                    // Rows.Add(n) appends n rows. Titles are then written at row indexes 0 to n-1.
                    dataTable.Rows.Add(accountsCount);
                    for (int i = 0; i < accountsCount; i++)
                    {
                        dataTable.SetValue("title", i,
                            titlesProvider.GetTitle(i));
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
        /// For example, properties Code, U_Title, U_LineNum, U_Stock and U_Wip give 2.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach (PropertyInfo prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    count += 1;
                }
            }

            return count;
        }

        /// <summary>
        /// Checks the form's data before an update. The document is kept in tempUdo rather than a
        /// local so that OnFormDataUpdateAfter can load it back into the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Replaces CurrentForm with the form looked up by FormUID in the application's
                // Forms collection.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.RsAcct) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
        /// Writes tempUdo, filled during OnFormDataUpdateBefore, back to the form. Exceptions here
        /// are shown and registered, but SetBubbleEvent is not called.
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
            catch (Exception ex)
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

        /// <summary>
        /// Cancels the delete when the document built from the form reports CanDelete as false, and
        /// shows its ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourcesAccounting udo = UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.RsAcct) as IResourcesAccounting;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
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
        /// Resets the "Load" user data source to "0" before each load. If setting it throws, for
        /// example because the source does not exist yet, the source is added as a short number of
        /// size 5 and then set.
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
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// After a load, fills a document from the form's "header" part only, then loads the whole
        /// document back into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourcesAccounting udo = UdoFactoryClass
                    .CreateDocument(string.Empty, API.Core.ObjectTypes.RsAcct) as IResourcesAccounting;
                (udo as UIUDOBean).LoadFromForm(form, "header");
                (udo as UIUDOBean).LoadToForm(form);
                // View mode is left unchanged. Every other mode ends in OK mode once the form has
                // been refilled.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown and registered, with no SetBubbleEvent call.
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
            // Only forms of type DORBEFEN_ORAC are routed to these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
