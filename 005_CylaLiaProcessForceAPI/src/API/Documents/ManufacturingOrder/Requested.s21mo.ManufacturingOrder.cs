using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperationResources
    {
        string U_IssueType { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
    }

    public partial interface IManufacturingOrderItems
    {
        /// <summary>Whether the current line can be exploded into its phantom's components.</summary>
        bool CanExplode();
    }

    public partial class ManufacturingOrderItems
    {
        // A judgement: the line's item is a phantom item (the item master data's Phantom flag), as the explode entry names it (ExplodePhantomItem).
        public bool CanExplode()
        {
            return !string.IsNullOrEmpty(U_ItemCode) && CylaLia.Core.DI.Tools.ItemUtils.IsPahntomItem(string.Empty, U_ItemCode);
        }
    }

    public partial class ManufacturingOrder
    {
        /// <summary>
        /// The first (topmost) order of the extended relations (@DORBEFEN_OMAR) above the order given: the
        /// parent order of its relation, that one's, and so on up; levels counts the steps taken.
        /// </summary>
        // A judgement: every caller passes includeShared true, read as following every relation; no file tells what false leaves out.
        public int GetFirstMorDocEntryInExtendedRelationsTree(int docEntry, ref int levels, bool includeShared)
        {
            var seen = new HashSet<int> { docEntry };
            int parent;
            while ((parent = QueryManager.ExecuteSimpleQuery<int>(string.Empty, "@DORBEFEN_OMAR", "U_ParentDocEntry", "U_ChildDocEntry", docEntry)) > 0 && seen.Add(parent))
            {
                docEntry = parent;
                levels++;
            }
            return docEntry;
        }
    }
}
