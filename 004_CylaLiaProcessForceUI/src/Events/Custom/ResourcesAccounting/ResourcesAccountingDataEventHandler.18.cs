/*
 * Runs the add, update, delete and load data events of forms whose FormTypeEx is "DORBEFEN_ORAC".
 * For each event it builds an IResourcesAccounting document through UdoFactoryClass and fills it
 * from the form. The before handlers let the document validate and call SetBubbleEvent(false)
 * after showing a status bar error. The after handlers write the document back into the form. An
 * update needs both calls in order: OnFormDataUpdateBefore keeps its document in the tempUdo field
 * and OnFormDataUpdateAfter writes that same instance back.
 */
using System;
using System.Reflection;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;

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
        /// Reads the form into a fresh document and lets LoadToFormBeforeAdd decide whether the add
        /// goes on; on false the document's ErrorDescription is shown and bubbling is stopped.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IResourcesAccounting udoDoc;
            try
            {
                form.Freeze(true);
                // The "as" cast gives null for any other returned type, and the UIUDOBean call
                // below then throws into the general catch.
                udoDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccount) as IResourcesAccounting;
                ((UIUDOBean)udoDoc).LoadFromForm(form);

                if (!((UIUDOBean)udoDoc).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ((IUDOBean)udoDoc).ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (InvalidOperationException ex)
            { this.SetBubbleEvent(false); }
            catch (Exception ex)
            {
                // Reports the message on the status bar and also logs it through ExceptionHandler
                // before stopping the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Does nothing after a failed add, so the grid is left as it was.
            if (!businessObjectInfo.ActionSuccess)
                return;
            ResourceAccountingTitles titles = new ResourceAccountingTitles();
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try{
                // Fills the "title" column of the "rscAcct" grid with one row per counted account
                // property, titled by ResourceAccountingTitles in index order.
                SAPbouiCOM.Grid grdRscAct = form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid;
                var udo= UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccount) as IResourcesAccounting;
                // Reflection on the Accounts object's runtime type makes the row count follow its
                // properties rather than a fixed number.
                PropertyInfo[] accProps =udo.Accounts.GetType().GetProperties();
                int accountsCnt =GetAccountsCount(accProps);
                SAPbouiCOM.DataTable dtAccTitles = grdRscAct.DataTable;
                dtAccTitles.Rows.Add(accountsCnt);
                // With three counted properties, rows 0, 1 and 2 receive GetTitle(0), GetTitle(1)
                // and GetTitle(2).
                for (int i = 0; i < accountsCnt; i++)
                {
                    dtAccTitles.SetValue("title", i, titles.GetTitle(i));
                }
            }finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Counts properties whose names start with "U_", leaving out "U_Title" and "U_LineNum";
        /// for U_Title, U_LineNum, U_A, U_B and Code the result is 2, and an empty array gives 0.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int cnt = 0;
            foreach(PropertyInfo prop in accountsProps)
            {
                if(prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    cnt++;
                }
            }
            return cnt;
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Looks the form up again by FormUID in the application's form collection,
                // replacing the CurrentForm reference.
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                // Kept in a field rather than a local because OnFormDataUpdateAfter writes this
                // same document back once the update is done.
                tempUdo =UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccount) as IResourcesAccounting;
                ((UIUDOBean)tempUdo).LoadFromForm(form);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ((IUDOBean)tempUdo).ErrorDescription });
                    this.SetBubbleEvent(false);

                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
            
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document left in tempUdo by OnFormDataUpdateBefore into the form;
            // failures are shown and logged, but this handler does not change bubbling.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            form.Freeze(true);
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(form);
                form.Freeze(false);
            }
            catch (Exception ex)
            {
                form.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IResourcesAccounting udoDoc;
            try
            {
                form.Freeze(true);
                udoDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccount) as IResourcesAccounting;
                ((UIUDOBean)udoDoc).LoadFromForm(form);
                // CanDelete decides whether the record may go; on false its ErrorDescription is
                // shown and the delete stops bubbling.
                if (!((IUDOBean)udoDoc).CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ((IUDOBean)udoDoc).ErrorDescription });
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Resets the "Load" user data source to "0"; if that fails, the catch adds it as a
                // short number of size 5 and then sets it.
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IResourcesAccounting udoDoc;
            try
            {
                form.Freeze(true);
                // Only the "header" part is read from the form before the whole document is
                // written back.
                udoDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccount) as IResourcesAccounting;
                ((UIUDOBean)udoDoc).LoadFromForm(form, new string[] { "header" });
                ((UIUDOBean)udoDoc).LoadToForm(form);
                // A form in view mode keeps that mode, and any other mode becomes OK mode, so the
                // freshly loaded record is not shown as having unsaved changes.
                if(form.Mode!= SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are shown and logged only; unlike the before handlers, nothing stops
                // bubbling here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx equals "DORBEFEN_ORAC", the same value
            // given in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
