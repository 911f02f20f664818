/*
 * Handles events for the form type named in the attribute, working on the properties grid
 * "OBPprpGrp". Pressing a link in its word code column opens the matching word master record.
 * Opening the word code choose-from-list limits it to the words allowed for the selected row's
 * property code. Both handlers map grid rows to data table rows first.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    [EnableEvent("DORBEFEN_MOROpBind")]
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            SAPbouiCOM.Item item = form.Items.Item(itemEvent.ItemUID);

            // Only the word code column of the properties grid is handled; other link presses keep
            // their default behaviour.
            if (itemEvent.ItemUID != "OBPprpGrp" || itemEvent.ColUID != "U_WordCode")
                return;

            SAPbouiCOM.Grid grid = form.Items.Item("OBPprpGrp").Specific as SAPbouiCOM.Grid;
            // Grid rows and data table rows can differ when the grid is sorted or grouped, so the
            // row is converted before reading.
            int row = grid.GetDataTableRowIndex(itemEvent.Row);
            // Translates the shown word code into the record's Code key, which the master data
            // form opens by.
            string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", row));
            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.otWordOfReference, false);
            // Cancels the default link action so only the manually opened form appears.
            base.SetBubbleEvent(false);
        }
        string GetCodeFor(string tableName, string Field, string Value)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { Field });
            using (var rs = qm.ExecuteSimpleParameters("", Value))
            {
                // No matching row yields an empty code rather than an error.
                if (rs.RecordCount == 0)
                    return "";
                return rs.Fields.Item("Code").Value;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent args = itemEvent.CFL_Event;

            string uid = args.ChooseFromListUID;

            if (uid == "MOR_OPR_BND_PRP_WRD_CODE_CFL")
            {
                DataTable dt = form.DataSources.DataTables.Item("OBPprpDT");
                SAPbouiCOM.Grid grid = form.Items.Item("OBPprpGrp").Specific as SAPbouiCOM.Grid;
                string prpCode = dt.GetValue("U_PrpCode", grid.GetDataTableRowIndex(args.Row));
                List<string> conditions = new List<string>();
                // Collects every word code allowed for this row's property.
                using (var rs = Query.TechnologyQueries.GetOperationIOPropertyWordsCodes("", prpCode))
                {
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        conditions.Add(rs.Fields.Item("U_WordCode").Value);
                        rs.MoveNext();
                    }
                }
                // Cancels opening the list when the property has no allowed words.
                if (conditions.Count == 0)
                {
                    SetBubbleEvent(false);
                }
                // Equality conditions are joined with OR, so codes A and B give U_WordCode = A OR
                // U_WordCode = B.
                form.ChooseFromLists.Item(args.ChooseFromListUID).SetConditions(
                    ChooseFromListConditionTools.AddConditions(conditions.ToArray(),
                        "U_WordCode",
                        BoConditionOperation.co_EQUAL,
                        BoConditionRelationship.cr_OR));
            }
        }

    }
}
