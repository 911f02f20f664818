using System;

namespace CylaLia.ProcessForce.API.Queries.PickAndPack
{
    public partial class PickAndPackBaseQuerties
    {
        /// <summary>
        /// Restores the manufacturing orders' pick document references (menu DORBEFEN_RestPickRef, "MOR5 documents").
        /// 001's upgrade moved the order's documents table (@DORBEFEN_MOR5) into the document lines' base and related
        /// fields and dropped it; no file says what is rebuilt now, from what: it refuses.
        /// </summary>
        public void RestorePickDocumentReferences()
        {
            throw new NotSupportedException("What restoring the pick document references rebuilds is described in no file of the repository.");
        }
    }
}
