/*
 * Handles data events of the resources accounting form. Before add, update and delete, it builds a
 * resources accounting document from the form and lets the document validate, and it cancels the
 * event with SetBubbleEvent(false) when validation fails. After add, it writes titles into the
 * rscAcct grid, and after load, it copies the document back into the form. The update handlers
 * share the tempUdo field, so the before handler must run for an update before its after handler.
 * Most handlers freeze the form while they work and unfreeze it in a finally block, so a failure
 * does not leave it frozen.
 */
using System;
using System.Reflection;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    /// <summary>
    /// ResourcesAccountingDataEventHandler
    /// </summary>
    [EnableEvent("DORBEFEN_ORAC")]
    class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ResourcesAccountingDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Fills a new document from the form and asks it to write back before the add. A false
        /// result shows the document's ErrorDescription and stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // The one object is used as IResourcesAccounting for ErrorDescription and as
                    // UIUDOBean for moving data between form and document.
                    var resourceAccounting = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceAccounting) as CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                    (resourceAccounting as UIUDOBean).LoadFromForm(form);

                    if (!(resourceAccounting as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resourceAccounting.ErrorDescription);
                        // A false bubble flag cancels the add, so the record is not saved.
                        SetBubbleEvent(false);
                    }

                }
                catch (System.InvalidOperationException)
                {
                    // An InvalidOperationException cancels the add without showing or registering
                    // an error, unlike the general catch below.
                    SetBubbleEvent(false);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Runs only when the add succeeded. It adds one grid row per account property and writes a
        /// title into each row.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (!businessObjectInfo.ActionSuccess)
                    return;

                var rscAccountTitles = new ResourceAccountingTitles();
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);

                try
                {
                    var grid = form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;
                    var rscAccount = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceAccounting) as CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                    // Reflection over the runtime type of Accounts lists its properties.
                    // GetAccountsCount keeps only those counted as accounts.
                    PropertyInfo[] props = rscAccount.Accounts.GetType().GetProperties();
                    int CountPropertyU = GetAccountsCount(props);
                    //fillding up titles for first column
                    SAPbouiCOM.DataTable gridDt = grid.DataTable;
                    // Adds CountPropertyU rows in one call. With 3 account properties, the loop
                    // writes titles for indexes 0, 1 and 2, so GetTitle is only asked for indexes
                    // below the count.
                    gridDt.Rows.Add(CountPropertyU);
                    for (int i = 0; i < CountPropertyU; i++)
                    {
                        gridDt.SetValue("title", i, rscAccountTitles.GetTitle(i));
                    }
                   
                }
                finally { form.Freeze(false);}
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Counts properties whose names start with U_, leaving out U_Title and U_LineNum. For
        /// example, U_Title, U_LineNum, U_A, U_B and Code give 2, and an empty array gives 0.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int cnt = 0;
            foreach (PropertyInfo prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                    cnt++;
            }
            return cnt;
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    //# Local variable 'form' is reused since in some cases, after form data add, we get different form instance
                    form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                    // Kept in the tempUdo field rather than a local, so OnFormDataUpdateAfter
                    // writes this same validated object back to the form.
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceAccounting) as CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                    (tempUdo as UIUDOBean).LoadFromForm(form);

                    // A false result shows the document's error and cancels the update.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or validating also cancels the update, after
                    // the error is shown and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Writes tempUdo, as left by OnFormDataUpdateBefore, back into the form. Errors are only
        /// shown and registered, and the bubble flag is not changed here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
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
                    form.Freeze(false);;
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Fills a new document from the form and asks CanDelete. A refusal shows ErrorDescription
        /// and cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var rscAccount = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceAccounting) as CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;
                    (rscAccount as UIUDOBean).LoadFromForm(form);

                    if (!rscAccount.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", rscAccount.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the form's Load user data source to 0 before a record loads.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    // Reached when setting the value fails, as for a form without a Load source.
                    // The source is created as a short number of size 5 and then set.
                    form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Fills a new document from the form's header part only, then writes the document back
        /// into the whole form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var account = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ResourceAccounting) as CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting.IResourcesAccounting;

                    (account as UIUDOBean).LoadFromForm(form, "header");
                    (account as UIUDOBean).LoadToForm(form);
                    // OK mode marks the freshly loaded record as unchanged. A form in view mode
                    // keeps that mode.
                    if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns true only for form type DORBEFEN_ORAC, the same type named in the class's
        /// EnableEvent attribute. The string comparison is exact and case sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ORAC reach the handlers above.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
