/*
 * Handles item events for forms of type "DORBEFEN_ORAC", whose "rscAcct" grid holds one row per
 * resource account. In add mode with an empty "racCodBox", an item press refills that grid with
 * titled rows, one per account field found by reflection on a new document's Accounts object.
 * Choosing an account from a choose-from-list writes its code, name and format code into the
 * current row. It then passes the form through a document and back. A "Load" user data source
 * serves as a countdown that cancels matrix load events while it is positive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.ProcessForce.UI.Forms.Custom.ResourcesAccounting;
using CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing;
using ResourcesAccountingDocument = CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting.ResourcesAccounting;
namespace CylaLia.ProcessForce.UI.Events.Custom.ResourcesAccounting
{
    [EnableEvent("DORBEFEN_ORAC")]
    class ResourcesAccountingEventHandler : ApplicationItemEvent
    {
        public ResourcesAccountingEventHandler()
        {
            isInitResizing = true;
            validatingControls = new List<string>();
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            if (form.Mode == BoFormMode.fm_ADD_MODE)
            {
                var codeText = (form.Items.Item("racCodBox").Specific as EditText).Value;
                if (string.IsNullOrEmpty(codeText))
                {
                    try
                    {
                        var titles = new ResourceAccountingTitles();
                        form.Freeze(true);
                        // A fresh document is created only so that its Accounts type can be
                        // inspected; none of its values are read.
                        var accounts = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting) as IResourcesAccounting).Accounts;
                        var accProps = accounts.GetType().GetProperties();
                        var accountCount = GetAccountsCount(accProps);
                        var datatable = (form.Items.Item("rscAcct").Specific as Grid).DataTable;
                        // Clearing before adding leaves exactly accountCount rows, even if an
                        // earlier press had already filled the grid.
                        datatable.Rows.Clear();
                        datatable.Rows.Add(accountCount);
                        for (var i = 0; i < accountCount; i++)
                        {
                            // Row i takes title number i, so row order follows the title index
                            // rather than the order of the reflected properties.
                            datatable.SetValue("title", i, titles.GetTitle(i));
                        }
                    }
                    finally
                    {
                        // Unfreezing and showing the form run here so the form is not left frozen
                        // or hidden if any step above throws.
                        form.Freeze(false);
                        form.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Counts properties whose names start with "U_", leaving out U_Title and U_LineNum. For
        /// example, Code, U_Title, U_LineNum, U_A and U_B give 2.
        /// </summary>
        private int GetAccountsCount(PropertyInfo[] accountsProps)
        {
            var count = 0;
            foreach (var prop in accountsProps)
            {
                if (prop.Name.StartsWith("U_") && !prop.Name.Equals("U_Title") && !prop.Name.Equals("U_LineNum"))
                {
                    count++;
                }
            }
            return count;
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Reads the "acctCode" column of the grid row that raised the event and returns it as
        /// text.
        /// </summary>
        private string GetAccountCode(ref PItemEvent itemEvent)
        {
            var dt = (itemEvent.CurrentForm.Items.Item("rscAcct").Specific as Grid).DataTable;
            var subId = dt.GetValue("acctCode", itemEvent.Row);
            return subId.ToString();
        }        

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // If "Load" does not parse as an integer, Convert throws, the empty catch swallows
                // it, and the load proceeds as normal.
                var num = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if(num > 0)
                {
                    // Each cancelled load lowers the counter by one. With "Load" at 2, the next
                    // two loads are cancelled, and the third proceeds at 0.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
                }
            }
            catch (Exception e)
            {
                
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            form.Freeze(true);

            try
            {
                var dt = itemEvent.CFL_Event.SelectedObjects;
                var dt2 = (form.Items.Item("rscAcct").Specific as Grid).DataTable;
                // Only the first selected object, row 0, is used, even when several are selected.
                var accCode = (string)dt.GetValue("AcctCode", 0);
                var accName = (string)dt.GetValue("AcctName", 0);
                var accCode2 = (string)dt.GetValue("FormatCode", 0);
                dt2.SetValue("acctCode", itemEvent.Row, accCode);
                dt2.SetValue("acctName", itemEvent.Row, accName);
                dt2.SetValue("acctCode2", itemEvent.Row, accCode2);
                form.Freeze(false);
                // The form's current values, including the new account, are read into a document
                // and then written back to the form from it.
                ResourcesAccountingDocument document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourcesAccounting);
                document.LoadFromForm(form);
                document.LoadToForm(form);
                // Moving from OK to update mode marks the form as changed after this edit; add
                // mode is left as it is.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for forms of type "DORBEFEN_ORAC".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ORAC";
        }
    }
}
