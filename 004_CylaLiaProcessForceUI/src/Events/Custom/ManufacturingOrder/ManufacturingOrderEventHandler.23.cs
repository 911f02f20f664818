/*
 * Helpers for the manufacturing order event handler. The static issue method runs a custom action
 * that builds a pick order for production issue from chosen order lines, then opens the resulting
 * pick order and the manufacturing order form. The other methods look up a Code by a field value,
 * build a warehouse filter for bin location lists, and fill word names into a data table.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        internal static void CreateOperationsIssue(int MorEntry, IEnumerable<int> U_LineNums, IManufacturingOrder udo, Form frm)
        {
            dynamic actionManager = API.Core.Factory.UdoFactoryClass.CreateAction(string.Empty, API.Core.ActionType.Custom);

            try
            {
                // The action takes a map from order entry to line numbers; a null line list still
                // adds the entry, with an empty list.
                var chosen = new Dictionary<int, List<int>>();
                var lines = new List<int>();
                if (U_LineNums != null)
                    lines.AddRange(U_LineNums);
                chosen.Add(MorEntry, lines);
                actionManager.AddMORDocEntry(MorEntry);
                actionManager.IssueType = API.Actions.CreatePickOrderForProductionIssue.IssueBy.SelectedManufacturingOrderLines;
                var data = actionManager.DoAction(chosen);

                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ManufacturingOrder_Creating_Items_Issue"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);

                // A non-null result is used as the pick order key to open its form; the
                // manufacturing order form is then opened through frm for udo's DocEntry.
                if (data != null)
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_24", data.ToString(), API.Core.ObjectTypes.PickOrder);
                    FormOpener.OpenDocumentForm(frm, udo.DocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                }
            }
            catch
            {
                throw;
            }
        }

        private string GetCodeFor(string tableName, string Field, string Value)
        {
            var qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = tableName;
            qm.SetSimpleResultFields(new[] { "Code" });
            qm.SetSimpleWhereFields(new[] { Field });
            using (var rs = qm.ExecuteSimpleParameters("", new object[] { Value }))
            {
                // No match returns an empty string rather than null; otherwise only the current
                // record's Code is read.
                if (rs.RecordCount == 0)
                    return "";
                return rs.Fields.Item("Code").Value;
            }
        }

        private Conditions GetBinLocationChooseFromListConditions(string whsCode)
        {
            Conditions conditions = new Conditions();
            // One condition is always added; with an empty warehouse code it is left without
            // alias, operation or value.
            Condition condition = conditions.Add();
            if (!string.IsNullOrEmpty(whsCode))
            {
                condition.Alias = "WhsCode";
                condition.Operation = BoConditionOperation.co_EQUAL;
                condition.CondVal = whsCode;
            }
            return conditions;
        }

        [CylaLia.Core.UI.Attributes.Log(CylaLia.Core.LogLevel.Trace)]
        public static void FillWordCodesNamesOperation(DataTable DT)
        {
            for (int i = 0; i < DT.Rows.Count; i++)
            {
                string technology = DT.GetValue("U_WordCode", i);
                // Rows with an empty word code keep their WordName unchanged.
                if (!string.IsNullOrEmpty(technology))
                {
                    var technologyName = ItemUtils.Technology.GetWordName("", technology);
                    DT.SetValue("WordName", i, technologyName);
                }
            }
        }
    }
}
