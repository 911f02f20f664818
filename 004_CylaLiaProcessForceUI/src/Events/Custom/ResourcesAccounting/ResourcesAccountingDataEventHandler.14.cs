/*
 * Handles data events of the DORBEFEN_ORAC form for resources accounting documents. Each add,
 * update, delete and load goes through a resources accounting document built by the UDO factory.
 * The before-handlers fill that document from the form and validate it. They cancel the event with
 * SetBubbleEvent(false) when validation fails or an exception is thrown, and show the error on the
 * status bar. Updates depend on call order: OnFormDataUpdateBefore stores its document in tempUdo,
 * and OnFormDataUpdateAfter writes that same object back to the form. After a successful add, the
 * accounts grid gets one titled row per counted account property.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using System;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
            :base()
        {
        }

        /// <summary>
        /// Builds a new document from the form's contents and lets LoadToFormBeforeAdd decide
        /// whether the add goes on. A false result cancels the add and shows the document's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops repainting while the form is read and written. The finally block
                // unfreezes it even when the add is cancelled or throws.
                form.Freeze(true);
                IResourcesAccounting docResAct = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_docResourcesAccounting) as IResourcesAccounting;
                (docResAct as UIUDOBean).LoadFromForm(form as Form);
                if (!(docResAct as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_AddError"), new object[1] { docResAct.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add without a status bar message or
                // error registration, unlike the general catch below.
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_AddError"), new object[1] { ex.Message });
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
            // A failed add leaves the grid untouched.
            if (!businessObjectInfo.ActionSuccess)
            {
                return;
            }

            ResourceAccountingTitles titles = new ResourceAccountingTitles();
            Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                var grid = (Grid)form.Items.Item("rscAcct").Specific;
                // A separate document is created only so the public properties of its Accounts
                // object can be read by reflection. The row count therefore follows that type's
                // shape, not data in the form.
                PropertyInfo[] accountsProps = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_docResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                int accountsCount = GetAccountsCount(accountsProps);
                DataTable dt = grid.DataTable;
                // Rows.Add(n) adds n rows in one call, and the loop writes titles by index from 0.
                // With five counted properties, rows 0 to 4 get GetTitle(0) through GetTitle(4).
                dt.Rows.Add(accountsCount);
                for (int ix = 0; ix < accountsCount; ix++)
                {
                    dt.SetValue("title", ix, titles.GetTitle(ix));
                }
            }
            finally
            {
                form.Freeze(false);
            }            
        }

        /// <summary>
        /// Counts properties whose names begin with U_, leaving out U_Title and U_LineNum. For
        /// properties U_Title, U_LineNum, U_Acct1, U_Acct2 and Code, the result is 2. An empty
        /// array gives 0, so no grid rows are added.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int propertiesCount = 0;
            foreach(var prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    propertiesCount++;
                }
            }
            return propertiesCount;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Looks the form up again by FormUID through the application connection, replacing
                // the CurrentForm reference read above.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // Kept in tempUdo rather than a local so OnFormDataUpdateAfter can write the same
                // document back to the form after the update.
                tempUdo = (IResourcesAccounting)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_docResourcesAccounting);
                (tempUdo as UIUDOBean).LoadFromForm(form as Form);
                
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
                {
                    StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_UpdateError"), new object[1] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_UpdateError"), new object[1] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            // Repopulates the form from tempUdo, the document prepared in OnFormDataUpdateBefore.
            // Errors here are shown and registered, but nothing is cancelled.
            form.Freeze(true);
            try
            {
                
                (tempUdo as UIUDOBean).LoadToForm(form);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_UpdateError"), new object[1] { ex.Message });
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
                IResourcesAccounting docResAct = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_docResourcesAccounting) as IResourcesAccounting;
                (docResAct as UIUDOBean).LoadFromForm(form as Form);
                // CanDelete decides whether the deletion goes on. A false result blocks it and
                // shows the document's ErrorDescription.
                if (!docResAct.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_DeleteError"), new object[1] { docResAct.ErrorDescription });
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_DeleteError"), new object[1] { ex.Message });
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
                
                // Resets the form's Load user data source to 0 before the record loads. Item
                // throws when the source does not exist yet, so the catch creates it as a short
                // number of size 5 and then sets it.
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is read with the "header" argument, and LoadToForm then writes the
                // document back to the form.
                IResourcesAccounting docResAct = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_docResourcesAccounting) as IResourcesAccounting;
                (docResAct as UIUDOBean).LoadFromForm(form, "header");
                ((UIUDOBean)(docResAct as UIUDOBean)).LoadToForm(form);
                // After loading, an editable form is put in OK mode so the loaded data is not
                // treated as a pending change. View mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown and registered but not cancelled, so the form keeps
                // whatever data the load produced.
                StatusBarTools.DisplayErrorMessage(Resources.Custom.ResourceManager.GetString("DORBEFEN_ProcessForceForm_LoadError"), new object[1] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events raised by the DORBEFEN_ORAC form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
