using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PickOrder;

namespace CylaLia.ProcessForce.API.Actions.CreatePickOrderForProductionIssue
{
    /// <summary>What the action fills.</summary>
    public enum OutputType
    {
        PickOrder
    }

    /// <summary>Copies manufacturing orders' components into a pick order (the pick order screen's Copy From).</summary>
    public interface ICreatePickOrderForProductionIssueInternal
    {
        OutputType Return_type { get; set; }
        /// <summary>The components are for rework: their whole planned quantity, whatever was issued already.</summary>
        bool Rework { get; set; }
        void AddMORDocEntry(int docEntry);
        void DoAction(ref IPickOrder pickOrder);
        /// <summary>Only the item lines (U_LineNum) given per order.</summary>
        void DoAction(ref IPickOrder pickOrder, Dictionary<int, List<int>> itemLines);
        /// <summary>Makes the pick order of the item lines of each order (the manufacturing order screen's); gives its DocEntry.</summary>
        object DoAction(Dictionary<int, List<int>> UDOlines);
    }

    /// <summary>
    /// Each manually issued item line (table DORBEFEN_MOR3, issue type M) of the orders added becomes a
    /// goods issue line (document type 60) of the pick order based on the order's line (base type
    /// 999000001, reference IT): its item, revision, warehouse as the source, distribution rules and
    /// project, and its open quantity (planned less actual; with Rework the planned quantity) as the
    /// planned quantity. Lines with nothing open are passed over; the pick order's lines are kept and
    /// its trailing empty line is filled first.
    /// </summary>
    [UDOAction(ActionType.CreateFromMOR, ActionType.CreatePickOrderForProductionIssue, ActionType.CreatePickOrder)]
    public partial class CreatePickOrderForProductionIssue : ICreatePickOrderForProductionIssueInternal, ICreatePickOrderForProductionIssue
    {
        private readonly string token;
        private readonly List<int> orders = new List<int>();

        public CreatePickOrderForProductionIssue(string token)
        {
            this.token = token ?? string.Empty;
        }

        public OutputType Return_type { get; set; }

        public bool Rework { get; set; }

        public void AddMORDocEntry(int docEntry)
        {
            if (!orders.Contains(docEntry))
                orders.Add(docEntry);
        }

        public void DoAction(ref IPickOrder pickOrder)
        {
            DoAction(ref pickOrder, null);
        }

        public void DoAction(ref IPickOrder pickOrder, Dictionary<int, List<int>> itemLines)
        {
            foreach (int docEntry in orders)
            {
                List<int> lines = null;
                if (itemLines != null && !itemLines.TryGetValue(docEntry, out lines))
                    continue;
                var query = new QueryManager
                {
                    CommandText = "SELECT T0.\"U_LineNum\", T0.\"U_ItemCode\", T0.\"U_Revision\", T0.\"U_WhsCode\", T0.\"U_PlannedQty\", T0.\"U_ActualQty\", " +
                                  "T0.\"U_OcrCode\", T0.\"U_OcrCode2\", T0.\"U_OcrCode3\", T0.\"U_OcrCode4\", T0.\"U_OcrCode5\", T0.\"U_Project\" " +
                                  "FROM \"@DORBEFEN_MOR3\" T0 WHERE T0.\"DocEntry\" = @DocEntry AND T0.\"U_IssueType\" = 'M' ORDER BY T0.\"U_LineNum\""
                };
                query.AddParameter("DocEntry", docEntry);
                using (CTRecordset rs = query.Execute(token))
                {
                    for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                    {
                        int lineNum = System.Convert.ToInt32(rs.Fields.Item("U_LineNum").Value);
                        if (lines != null && !lines.Contains(lineNum))
                            continue;
                        double planned = System.Convert.ToDouble(rs.Fields.Item("U_PlannedQty").Value);
                        double quantity = Rework ? planned : planned - System.Convert.ToDouble(rs.Fields.Item("U_ActualQty").Value);
                        if (quantity <= 0)
                            continue;
                        AddLine(pickOrder, docEntry, lineNum, rs, quantity);
                    }
                }
            }
        }

        public object DoAction(Dictionary<int, List<int>> UDOlines)
        {
            IPickOrder pickOrder = new PickOrder(token);
            DoAction(ref pickOrder, UDOlines);
            if (pickOrder.Add() != 0)
                throw new System.InvalidOperationException(pickOrder.ErrorDescription);
            return pickOrder.DocEntry;
        }

        private static void AddLine(IPickOrder pickOrder, int docEntry, int lineNum, CTRecordset rs, double quantity)
        {
            IPickOrderRequiredItems line = pickOrder.RequiredItems;
            if (line.Count > 0)
            {
                line.SetCurrentLine(line.Count - 1);
                if (((PickOrderRequiredItems)line).IsRowFilled())
                    line.Add();
            }
            else
            {
                line.Add();
            }
            line.U_DocType = "60";
            line.U_BaseType = "999000001";
            line.U_BaseRef = "IT";
            line.U_BaseEntry = docEntry;
            line.U_BaseLineNo = lineNum;
            line.U_ItemCode = System.Convert.ToString(rs.Fields.Item("U_ItemCode").Value);
            line.U_Revision = System.Convert.ToString(rs.Fields.Item("U_Revision").Value);
            line.U_SrcWhsCode = System.Convert.ToString(rs.Fields.Item("U_WhsCode").Value);
            line.U_PlannedQty = quantity;
            line.U_OcrCode = System.Convert.ToString(rs.Fields.Item("U_OcrCode").Value);
            line.U_OcrCode2 = System.Convert.ToString(rs.Fields.Item("U_OcrCode2").Value);
            line.U_OcrCode3 = System.Convert.ToString(rs.Fields.Item("U_OcrCode3").Value);
            line.U_OcrCode4 = System.Convert.ToString(rs.Fields.Item("U_OcrCode4").Value);
            line.U_OcrCode5 = System.Convert.ToString(rs.Fields.Item("U_OcrCode5").Value);
            line.U_Project = System.Convert.ToString(rs.Fields.Item("U_Project").Value);
        }
    }
}
