/*
 * Handles SAP Business One data events (add, update, delete, load) for forms whose type is
 * DORBEFEN_ORAC. Each handler gets a resources accounting document from UdoFactoryClass and moves
 * data between it and the form through its UIUDOBean methods. The before-add, before-update and
 * before-delete handlers validate that document and cancel the action with SetBubbleEvent(false)
 * when validation fails or throws. OnFormDataUpdateBefore stores its document in the tempUdo
 * field, and OnFormDataUpdateAfter writes that same document back to the form, so the two must run
 * in that order. After a successful add, the "rscAcct" grid gets one titled row per account
 * column.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    internal partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while its values are read and written; the
                // finally block unfreezes it on every path, including a cancelled add.
                form.Freeze(true);
                IResourcesAccounting tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idOM_ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returning false rejects the add: the document's
                // ErrorDescription is shown and the event is not passed on.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch(System.InvalidOperationException)
            {
                // An InvalidOperationException cancels the add with no status-bar message and no
                // error registration, unlike the general handler below.
                SetBubbleEvent(false);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Runs only when the add succeeded; a failed add leaves the grid unchanged.
            if(businessObjectInfo.ActionSuccess)
            {
                ResourceAccountingTitles titles = new ResourceAccountingTitles();
                var form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                
                try {
                    SAPbouiCOM.Grid grid = form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;
                    // Reflects over the runtime type of the Accounts object of a fresh document to
                    // find out how many account columns exist.
                    var accountsProps = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idOM_ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                    var accountsCount = GetAccountsCount(accountsProps);
                    var dt = grid.DataTable;
                    // Adds accountsCount rows in one call. For example, a count of 3 gives rows 0,
                    // 1 and 2, and each row's "title" column is then filled from
                    // ResourceAccountingTitles by index.
                    dt.Rows.Add(accountsCount);

                    for (int i = 0; i < accountsCount; i++)
                    {
                        dt.SetValue("title", i, titles.GetTitle(i));
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        int GetAccountsCount(System.Reflection.PropertyInfo[] accountsProps) {
            int count = 0;
            foreach (var prop in accountsProps)
            {
                // Counts only properties whose names start with "U_", leaving out U_Title and
                // U_LineNum. For properties U_Title, U_LineNum, U_Acct1 and U_Acct2 the result is
                // 2.
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                    count++;
            }
            return count;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Replaces the form from the event with the application form that has the event's
                // FormUID.
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // Assigns the tempUdo field rather than a local variable, so OnFormDataUpdateAfter
                // can write this validated document back to the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idOM_ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezes the form on every path, whether the update was cancelled or allowed.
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
            catch (Exception ex)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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

                IResourcesAccounting tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idOM_ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                // The document loaded from the form decides whether it may be deleted. When it may
                // not, the delete is cancelled and its ErrorDescription is shown.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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
                // Reading Item throws when the "Load" user data source doesn't exist yet. The
                // catch block then creates it as a short number of size 5 and sets it to "0".
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourcesAccounting tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idOM_ResourcesAccounting) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form, new[] { @"header" });
                (tempUdo as UIUDOBean).LoadToForm(form);
                // After loading, the form is set to OK mode unless it is in view mode, which is
                // kept as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms of type DORBEFEN_ORAC.
            return businessObjectInfo.FormTypeEx == @"DORBEFEN_ORAC";
        }
    }
}
