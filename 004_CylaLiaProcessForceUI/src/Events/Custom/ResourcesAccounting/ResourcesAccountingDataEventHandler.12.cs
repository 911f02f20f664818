/*
 * Handles SAP Business One form data events for the resource accounting form, using the
 * PostSharp-free event base ApplicationDataEvent and the ProcessForce document factory. Before
 * add, update and delete, it builds a resource accounting transaction object from the form,
 * validates it, and cancels the event with SetBubbleEvent(false) and a status bar message when
 * validation fails or throws. After an add it writes titles into the "rscAcct" grid, and after a
 * load it copies the header into a fresh object and back onto the form. The shared tempUdo member
 * written in OnFormDataUpdateBefore is what OnFormDataUpdateAfter pushes back to the form, so the
 * update-after step depends on the update-before step having run first.
 */
using System;
using System.Reflection;

using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Models.Resources;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Utils;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI;
using SAPbobsCOM;
using CylaLia.Core.UI.Models;
using CylaLia.Core.SAPQueryManager;
using CylaLia.Core.Xml;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Data;
using CylaLia.Core.Common;
using CylaLia.Core.MemoryDataView;
using CylaLia.Core.UI.Events.RightClickMenuHandler;
using CylaLia.Core.Misc;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Messaging;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    partial class ResourcesAccountingDataEventHandler : ApplicationDataEvent
    {
        public ResourcesAccountingDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a new transaction object from the form, then lets LoadToFormBeforeAdd validate it;
        /// a false result shows its ErrorDescription and cancels the add. The var declaration here
        /// makes tempUdo a local, so nothing from this method reaches OnFormDataUpdateAfter. The
        /// finally block releases the freeze set at the start of the try.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccountingTransaction) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException cancels the add silently, with no status bar
                // message and no error registration, unlike the general catch below.
                SetBubbleEvent(false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Runs only when the add succeeded, and writes a title into the "title" column of each
        /// grid row that stands for one account property. There is no catch, so an exception
        /// propagates to the caller once the finally block has unfrozen the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                var titler = new ResourceAccountingTitles();
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                form.Freeze(true);
                try
                {
                    Grid grid = form.Items.Item("rscAcct").Specific as Grid;
                    // The new transaction object is created only so that reflection can read the
                    // property list of its Accounts type; its data is never used.
                    PropertyInfo[] accountsProps = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccountingTransaction) as IResourcesAccounting).Accounts.GetType().GetProperties();

                    int accountsNumber = GetAccountsCount(accountsProps);
                    DataTable dt = grid.DataTable;
                    // Adds grid rows up to one per account column. The loop below fills rows 0 to
                    // accountsNumber-1, whether or not the table already held rows.
                    if (dt.Rows.Count < accountsNumber)
                    {
                        dt.Rows.Add(accountsNumber - dt.Rows.Count);
                    }

                    for(int i = 0;i< accountsNumber; i++)
                    {
                        // Row i takes the title for index i. For example, with three counted
                        // account properties, rows 0, 1 and 2 receive GetTitle(0), GetTitle(1) and
                        // GetTitle(2).
                        dt.SetValue("title", i, titler.GetTitle(i));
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
        /// For example, the names U_Title, U_LineNum, U_A, U_B and Code give 2. When nothing
        /// matches, the result is 0 and the grid is left unchanged.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int num = 0;
            foreach (PropertyInfo p in accountsProps)
            {
                if (p.Name.StartsWith("U_")){
                    if (!p.Name.Equals("U_Title") && !p.Name.Equals("U_LineNum"))
                    {
                        num++;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Validates the form through LoadToFormBeforeUpdate and, unlike the add and delete
        /// handlers, keeps the object in the shared tempUdo member so that OnFormDataUpdateAfter
        /// can reuse it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is looked up again by FormUID on the application; if that lookup
                // throws, the finally block still works on CurrentForm.
                form = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccountingTransaction) as IResourcesAccounting;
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
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back onto the form. Errors are shown
        /// and registered, but the event is not cancelled.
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
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The delete is cancelled, with the object's ErrorDescription shown, whenever CanDelete on
        /// the object loaded from the form returns false.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccountingTransaction) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the "Load" user data source to "0" before each load. Any exception from Item,
        /// such as the source not existing yet, makes the catch add it as a short number of size 5
        /// and then set it.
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
        /// Loads only the "header" part of the form into a new object and writes it back onto the
        /// form. The form is then put into OK mode unless it is in view mode, which is left as it
        /// is. Errors are shown and registered without cancelling the event.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceAccountingTransaction) as IResourcesAccounting;
                (tempUdo as UIUDOBean).LoadFromForm(form,"header");
                (tempUdo as UIUDOBean).LoadToForm(form);
                if(form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_ORAC reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ORAC";
        }

    }
}
