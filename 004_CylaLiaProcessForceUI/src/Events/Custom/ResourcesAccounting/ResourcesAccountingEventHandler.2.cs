/*
 * Handles item events for resource accounting forms of type DORBEFEN_ORAC. When any item is
 * pressed on a form in add mode whose code box is empty, the rscAcct grid gets one titled row for
 * each account field of a newly created ResourcesAccounting document. A choose-from-list selection
 * writes the chosen account into the event's grid row, passes the form through a document and
 * back, and moves a form in OK mode to update mode. A "Load" user data source acts as a counter
 * that cancels matrix-load events while it is above zero.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    internal class ResourcesAccountingEventHandler : ApplicationItemEvent
    {
        public ResourcesAccountingEventHandler() : base()
        {
            // Neither field is declared in this class, so both come from ApplicationItemEvent;
            // validatingControls starts as an empty list.
            this.isInitResizing = true;
            this.validatingControls = new List<string>();
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    // The press is not filtered by item, so any item pressed on a new, still
                    // uncoded record rebuilds the grid.
                    if (string.IsNullOrEmpty((form.Items.Item("racCodBox").Specific as SAPbouiCOM.EditText).Value))
                    {
                        try
                        {
                            ResourceAccountingTitles titles = new ResourceAccountingTitles();
                            form.Freeze(true);
                            // The number of account rows is not fixed here but read by reflection
                            // from the Accounts object of a throwaway document.
                            PropertyInfo[] properties = (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts.GetType().GetProperties();
                            int accountsCount = GetAccountsCount(properties);
                            SAPbouiCOM.DataTable matrixDataTable = (form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid).DataTable;
                            matrixDataTable.Rows.Clear();
                            // Clearing first means the grid ends up with exactly accountsCount
                            // rows, whose indexes match the titles below.
                            matrixDataTable.Rows.Add(accountsCount);
                            for (int rowIndex = 0; rowIndex < accountsCount; rowIndex++)
                            {
                                matrixDataTable.SetValue("title", rowIndex, titles.GetTitle(rowIndex));
                            }
                        }
                        finally
                        {
                            // The form is made visible and unfrozen even if building the rows
                            // throws, so it cannot stay hidden or frozen.
                            form.Freeze(false);
                            form.Visible = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Counts the properties that begin with "U_", leaving out U_Title and U_LineNum; for
        /// example, U_Title, U_LineNum, U_Wip, U_Var and Code give 2.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            int accountsCount = 0;
            foreach (PropertyInfo accountProperty in accountsProps)
            {
                if (accountProperty.Name.StartsWith("U_") && !accountProperty.Name.Equals("U_Title") && !accountProperty.Name.Equals("U_LineNum"))
                {
                    accountsCount++;
                }
            }
            return accountsCount;
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns the acctCode cell of the grid row named by the event as text.
        /// </summary>
        private string GetAccountCode(ref PItemEvent itemEvent)
        {
            SAPbouiCOM.DataTable dataTable = (itemEvent.CurrentForm.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid).DataTable;
            string code;
            var dataCell = dataTable.GetValue("acctCode", itemEvent.Row);
            return code = dataCell.ToString();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // While the counter is positive, each matrix load is cancelled and the counter
                    // goes down by one; a value of "2" cancels the next two loads.
                    int loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadValue > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (--loadValue).ToString();
                    }
                }
                catch (Exception)
                { }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                form.Freeze(true);
                try
                {
                    var data = itemEvent.CFL_Event.SelectedObjects;
                    // With no selection the method returns at once; the finally block still
                    // unfreezes the form.
                    if (data == null)
                    {
                        return;
                    }
                    SAPbouiCOM.DataTable rscAcc = (form.Items.Item("rscAcct").Specific as SAPbouiCOM.Grid).DataTable;
                    // Only the first selected row is used, even if several were chosen.
                    string acctCode = (string)data.GetValue("AcctCode", 0);
                    string acctName = (string)data.GetValue("AcctName", 0);
                    string formatCode = (string)data.GetValue("FormatCode", 0);
                    rscAcc.SetValue("acctCode", itemEvent.Row, acctCode);
                    rscAcc.SetValue("acctName", itemEvent.Row, acctName);
                    // The account's FormatCode goes into the acctCode2 column.
                    rscAcc.SetValue("acctCode2", itemEvent.Row, formatCode);
                    form.Freeze(false);
                    // Loading the document from the form and then back onto it redraws the form
                    // from the document's state, which now includes the new account values.
                    CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting.ResourcesAccounting document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ResourcesAccounting);
                    (document as UIUDOBean).LoadFromForm(form);
                    (document as UIUDOBean).LoadToForm(form);
                    // Switching from OK to update mode marks the form as changed so the new
                    // account can be saved.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally{
                    // Unfreezes even when an error is thrown, so the form is never left frozen.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for forms of this type; for any other form type it returns
                // false.
                bool bubbleEvent = itemEvent.FormTypeEx == "DORBEFEN_ORAC";

                return bubbleEvent;
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
