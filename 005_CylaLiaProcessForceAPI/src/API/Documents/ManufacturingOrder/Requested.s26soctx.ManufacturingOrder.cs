// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.2), which makes orders for the document's lines
// and gathers the orders made for them before.
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        string U_Project { get; set; }

        /// <summary>Set by a caller that has the order's times worked out anew when it is scheduled (nothing reads it yet).</summary>
        bool RecalculateManufacturingTimes { get; set; }

        void RecalcFormulas();
    }

    public partial class ManufacturingOrder
    {
        public string U_Project { get { return Get<string>(); } set { Set(value); } }

        public bool RecalculateManufacturingTimes { get; set; }

        /// <summary>
        /// Adds to the list each order tied to the one given by the extended relations (@DORBEFEN_OMAR), as parent
        /// or child, and so on through theirs; an order already listed is not added again.
        /// </summary>
        public void GetListOfMorsWithRelationsToCurrentMor(int docEntry, ref List<int> mors)
        {
            var next = new Queue<int>(new[] { docEntry });
            while (next.Count > 0)
            {
                using (var rs = new CTRecordset(Token))
                {
                    rs.DoQuery("SELECT \"U_ChildDocEntry\" FROM \"@DORBEFEN_OMAR\" WHERE \"U_ParentDocEntry\" = @p0 " +
                        "UNION SELECT \"U_ParentDocEntry\" FROM \"@DORBEFEN_OMAR\" WHERE \"U_ChildDocEntry\" = @p0", next.Dequeue());
                    for (int i = 0; i < rs.RecordCount; i++, rs.MoveNext())
                    {
                        int related = System.Convert.ToInt32(rs.Fields.Item(0).Value);
                        if (related > 0 && !mors.Contains(related))
                        {
                            mors.Add(related);
                            next.Enqueue(related);
                        }
                    }
                }
            }
        }
    }
}
