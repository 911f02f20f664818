/*
 * Opens related records from a property grid and filters a lookup list, both in response to item
 * events on the form. When a link in the grid's U_WordCode column is pressed, the grid row is
 * mapped to its OBPprpDT data table row and the stored word code is looked up through GetCodeFor.
 * The matching master data form is then opened, and the default event is stopped. Before the
 * word-code choose-from-list opens, the word codes allowed for that row's property are queried and
 * applied as list conditions.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.UI;
using System.Collections.Generic;




namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            global::SAPbouiCOM.Form SBOForm;
            try
            {
                SBOForm = itemEvent.CurrentForm;

                var specObj = SBOForm.Items.Item(itemEvent.ItemUID);
                if (itemEvent.ItemUID == "OBPprpGrp")
                {
                    switch (itemEvent.ColUID)
                    {
                        case "U_WordCode":
                            {
                                var grid = SBOForm.Items.Item("OBPprpGrp").Specific as SAPbouiCOM.Grid;
                                // The event's row is a grid view position, which need not equal
                                // the data table index, so it is converted before reading the
                                // cell.
                                var dtIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                                // GetCodeFor returns an empty string when no record matches, and
                                // that empty code is still passed to the form opener.
                                string WordCode = this.GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", dtIndex));
                                FormOpener.OpenMasterDataForm("DORBEFEN_34", WordCode);
                                // Cancelling the bubble stops the default link handling, so only
                                // the form opened here appears.
                                this.SetBubbleEvent(false);
                            }
                            break;
                    }


                }

            }
            catch (Exception)
            {
                throw;
            }


        }

        /// <summary>
        /// Queries tableName for the Code of records whose Field equals Value, and returns the
        /// first record's Code, or an empty string when there are none.
        /// </summary>
        private string GetCodeFor(string tableName, string Field, string Value)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields(Field);
            using (var recordSet = qm.ExecuteSimpleParameters("", Value))
            {
                if (recordSet.RecordCount == 0)
                    return "";
                return recordSet.Fields.Item("Code").Value;
            }

        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                ChooseFromListEvent oCFLE = itemEvent.CFL_Event;
                if (oCFLE.ChooseFromListUID == "MOR_OPR_BND_PRP_WRD_CODE_CFL") //Word Code for Property 
                {
                    var dt = form.DataSources.DataTables.Item("OBPprpDT");
                    // The lookup's row number is a grid view position, so convert it to the
                    // OBPprpDT row index.
                    var prpGrid = form.Items.Item("OBPprpGrp").Specific as SAPbouiCOM.Grid;
                    string PrpCode = dt.GetValue("U_PrpCode", prpGrid.GetDataTableRowIndex(oCFLE.Row));
                    List<string> fields = new List<string>();
                    using (var rs = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetOperationIOPropertyWordsCodes("", PrpCode))
                    {

                        // Reads every returned record in order. MoveNext advances the cursor, and
                        // the recordset is disposed when the using block ends.
                        for (int i = 0; i < rs.RecordCount; i++)
                        {
                            fields.Add(rs.Fields.Item("U_WordCode").Value);
                            rs.MoveNext();
                        }
                    }
                    // With no allowed words, the list is stopped from opening, yet the conditions
                    // below are still set using an empty array.
                    if (fields.Count == 0) this.SetBubbleEvent(false);
                    // Each collected code becomes an equality condition on U_WordCode, and these
                    // conditions are joined with OR.
                    form.ChooseFromLists.Item(oCFLE.ChooseFromListUID).SetConditions(CylaLia.Core.UI.Tools.ChooseFromListConditionTools.AddConditions(fields.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                }

            }
            catch (Exception)
            {
                // A bare throw rethrows the exception and keeps its original stack trace.
                throw;
            }
        }
    }
}
