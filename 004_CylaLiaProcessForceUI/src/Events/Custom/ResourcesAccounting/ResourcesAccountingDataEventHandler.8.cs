/*
 * Handles SAP Business One data events (add, update, delete and load) for forms of type
 * DORBEFEN_ORAC that hold resources-accounting documents. Each before-event builds a fresh
 * resources-accounting document from the factory, fills it from the form and asks it to check the
 * change. A false result or an exception shows a status-bar message and cancels the event through
 * SetBubbleEvent(false). The update pair shares state: OnFormDataUpdateBefore stores its document
 * in tempUdo and OnFormDataUpdateAfter writes that same object back to the form, so the before
 * handler must run first. Form drawing is frozen while work is done and unfrozen in finally
 * blocks.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using System.Reflection;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Documents.Tools;
using CylaLia.Core.UI.Events.Menu;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Checks a new record before it is saved. The document is read from the form, and
        /// LoadToFormBeforeAdd must return true or the add is cancelled with the document's own
        /// ErrorDescription as the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourcesAccounting) as IResourcesAccounting);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add with no status-bar message and no
                // error registration. Any other exception is shown, registered and also cancels.
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }


        /// <summary>
        /// Runs only when the add succeeded. It fills the "rscAcct" grid with one titled row per
        /// account field, so the form shows the account lines for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                ResourceAccountingTitles rscAccountTitles = new ResourceAccountingTitles();
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    var grid = form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;
                    // The account fields are found by reflection on the runtime type of the
                    // document's Accounts object, not from the form.
                    PropertyInfo[] props = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                    int numberOfAccounts = GetAccountsCount(props);
                    var dt = grid.DataTable;
                    // Rows.Add(n) adds n rows at once, and titles are then written to rows 0 to
                    // n-1 from ResourceAccountingTitles. For example, with the fields U_Title,
                    // U_LineNum, U_Wip and U_Var, the count is 2, so two rows get GetTitle(0) and
                    // GetTitle(1).
                    dt.Rows.Add(numberOfAccounts);
                    for (int i = 0; i < numberOfAccounts; ++i)
                        dt.SetValue("title", i, rscAccountTitles.GetTitle(i));
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Counts the properties whose names start with "U_", leaving out U_Title and U_LineNum. An
        /// empty array gives 0, and then no grid rows are added.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int count = 0;
            foreach(PropertyInfo p in accountsProps)
            {
                if (p.Name.StartsWith("U_") && !(p.Name.Equals("U_Title") || p.Name.Equals("U_LineNum")))
                    ++count;
            }
            return count;
        }


        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID through the application's Forms
                // collection, and that form is the one read from.
                form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID) as SAPbouiCOM.Form;
                // The document is kept in tempUdo rather than a local, because
                // OnFormDataUpdateAfter writes this same object back to the form once the update
                // is done.
                tempUdo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourcesAccounting) as IResourcesAccounting);
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(form))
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
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Writes the document saved by OnFormDataUpdateBefore back to the form. Errors are shown
        /// and registered but do not cancel anything, because the update has already happened.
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
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourcesAccounting) as IResourcesAccounting);
                (udo as UIUDOBean).LoadFromForm(form);
                // Deletion is allowed only if the document, loaded from the form, reports
                // CanDelete as true. Otherwise its ErrorDescription is shown and the delete is
                // cancelled.
                if (!(udo.CanDelete()))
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
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Sets the form's "Load" user data source to "0" before a record is loaded.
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
                // Reaching this catch means reading "Load" threw, treated as the source not
                // existing yet. It is then created as a short number of size 5 and set to "0", so
                // later loads take the try path.
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is filled from the form with the "header" argument and then written
                // back in full with LoadToForm.
                var udo = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otResourcesAccounting) as IResourcesAccounting);
                (udo as UIUDOBean).LoadFromForm(form,"header");
                (udo as UIUDOBean).LoadToForm(form);
                // Writing to the form can switch it to update mode. Setting OK mode marks the
                // freshly loaded record as unchanged, but view mode is left alone so a read-only
                // form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ORAC are handled; every other form's data events are passed
            // over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
