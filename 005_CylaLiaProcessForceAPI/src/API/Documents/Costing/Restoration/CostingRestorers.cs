// The item and resource costing rebuilding of the global menu handler (menus DORBEFEN_RestITC and DORBEFEN_RestRCT
// while the new costing is off). No file says what rebuilding the item or resource costing writes (which
// categories, revisions and costs, from where): they refuse, and the handler reports the failure with the reason.
using System;

namespace CylaLia.ProcessForce.API.Documents.Costing.Restoration
{
    public class ItemCostingRestorer
    {
        public ItemCostingRestorer(string token)
        {
        }

        public bool Restore()
        {
            throw new NotSupportedException("What rebuilding the item costing writes is described in no file of the repository.");
        }
    }

    public class ResourceCostingRestorer
    {
        public ResourceCostingRestorer(string token)
        {
        }

        public bool Restore()
        {
            throw new NotSupportedException("What rebuilding the resource costing writes is described in no file of the repository.");
        }
    }
}
