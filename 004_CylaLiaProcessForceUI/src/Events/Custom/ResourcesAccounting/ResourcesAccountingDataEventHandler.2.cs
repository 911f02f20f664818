/*
 * Checks and syncs resource-accounting documents (object type ORAC) as form data is added,
 * updated, deleted or loaded. Each before-handler builds a fresh document through the factory,
 * copies the form's values into it and asks it to check itself. A failed check or an exception
 * shows a status-bar error and calls SetBubbleEvent(false), which cancels the operation. The
 * update pair shares state: OnFormDataUpdateBefore keeps its document in tempUdo, and
 * OnFormDataUpdateAfter writes that same object back to the form. After an add, the accounts grid
 * gets one titled row per account field.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {      
        public ResourcesAccountingDataEventHandler():base()
        {
        }

        /// <summary>
        /// Runs before a new document is saved. The form is frozen while the document is read from
        /// it and checked by LoadToFormBeforeAdd. The add goes ahead only if that returns true and
        /// nothing throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ORAC) as IResourcesAccounting;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);

                // When the check fails, the document's own ErrorDescription is shown and the
                // bubble is suppressed, which cancels the add.
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add silently. Unlike the general catch
                // below, it shows no message and registers no error.
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                // Any other exception is shown to the user, registered with the exception handler,
                // and cancels the add.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally runs on every path, whether the check passed, failed or
                // threw.
                currentForm.Freeze(false);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only a successful add fills the grid; a failed add leaves it unchanged.
            if (businessObjectInfo.ActionSuccess)
            {
                ResourceAccountingTitles rsAccTitles = new ResourceAccountingTitles();
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    SAPbouiCOM.Grid rscGrid = form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;
                    // A new empty document is created only so its Accounts object can be inspected
                    // by reflection. The properties of its runtime type decide how many grid rows
                    // are needed.
                    var properties = ((CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ORAC) as IResourcesAccounting)
                                          .Accounts).GetType().GetProperties();
                    int accountCount = GetAccountsCount(properties);
                    DataTable rscDataTable = rscGrid.DataTable;
                    // Rows.Add(count) appends that many rows in one call. The loop then writes
                    // titles to rows 0 through count-1; for example, three account fields give
                    // rows 0, 1 and 2 titled GetTitle(0), GetTitle(1) and GetTitle(2).
                    rscDataTable.Rows.Add(accountCount);
                    for (int i = 0; i < accountCount; i++)
                    {
                        rscDataTable.SetValue("title", i, rsAccTitles.GetTitle(i));
                    }
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Counts account fields by name. Every property whose name starts with "U_" counts, except
        /// U_Title and U_LineNum. For example, properties U_Title, U_LineNum, U_Labor, U_Machine
        /// and Code give 2.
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

        /// <summary>
        /// Mirrors the add check but uses LoadToFormBeforeUpdate. The document is stored in tempUdo
        /// so that OnFormDataUpdateAfter can write it back to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID among the application's open forms,
                // replacing the reference taken from the event info.
                currentForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ORAC) as IResourcesAccounting;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);

                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(currentForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the document held in tempUdo back to the form; tempUdo was set by the
        /// update-before handler. Errors here are shown and registered, but they do not cancel the
        /// update, which has already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            currentForm.Freeze(true);
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                currentForm.Freeze(false);
            }
            catch (Exception ex)
            {
                currentForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Deletion goes ahead only when the document read from the form returns true from
        /// CanDelete. Otherwise its ErrorDescription is shown and the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ORAC) as IResourcesAccounting;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);

                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the "Load" user data source to "0" before each load. If looking it up with Item
        /// throws, the source is treated as absent: it is created as a short number of length 5 and
        /// then set.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            UserDataSource userDataSource;
            try
            {
                userDataSource = currentForm.DataSources.UserDataSources.Item("Load");
                userDataSource.Value = "0";
            }
            catch
            {
                currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                userDataSource = currentForm.DataSources.UserDataSources.Item("Load");
                userDataSource.Value = "0";
            }
        }

        /// <summary>
        /// After loading, a document is read from the form's header only and then written back to
        /// the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form currentForm = businessObjectInfo.CurrentForm;
            
            try
            {
                currentForm.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ORAC) as IResourcesAccounting;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm,"header");
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                // Any form not in view mode is set to OK mode once the data is loaded; view mode
                // is left unchanged.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                
            }
            catch (Exception ex)
            {
                // Load errors are reported and registered but cancel nothing, because this handler
                // runs after the load.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
           
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            
                // The handler is used only for forms of type DORBEFEN_ORAC, matching the EnableEvent
                // attribute on the class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
