using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Queries;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial class ManufacturingOrder
    {
        /// <summary>
        /// This order and every order linked to it in the relations (DORBEFEN_OMAR), directly or
        /// through other orders, as parent or child.
        /// </summary>
        public List<int> GetListOfMorsWithAllRelationsToCurrentMor()
        {
            var mors = new List<int>();
            GetListOfMorsWithAllRelationsToCurrentMor(DocEntry, ref mors);
            mors.Add(DocEntry);
            return mors;
        }

        /// <summary>
        /// Adds to mors every order linked to the order docEntry in the relations (DORBEFEN_OMAR),
        /// directly or through other orders, as parent or child: each once, not docEntry itself
        /// (the callers add it) nor those mors holds already.
        /// </summary>
        public void GetListOfMorsWithAllRelationsToCurrentMor(int docEntry, ref List<int> mors)
        {
            var seen = new HashSet<int>(mors) { docEntry };
            var next = new Queue<int>();
            next.Enqueue(docEntry);
            while (next.Count > 0)
            {
                using (var rs = Query.SchedulingQueries.GetAllRelations(Token, next.Dequeue()))
                {
                    while (!rs.EoF)
                    {
                        foreach (var field in new[] { "U_ParentDocEntry", "U_ChildDocEntry" })
                        {
                            int linked = Convert.ToInt32(rs.Fields.Item(field).Value);
                            if (linked > 0 && seen.Add(linked))
                            {
                                mors.Add(linked);
                                next.Enqueue(linked);
                            }
                        }
                        rs.MoveNext();
                    }
                }
            }
        }
    }
}
