using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>
    /// The pending changes to one manufacturing order's relations (DORBEFEN_OMAR rows), kept by the
    /// screens under "MOR" plus the order's DocEntry until the order is saved.
    /// </summary>
    public class ManufacturingAdvancedRelationsModel
    {
        /// <summary>A relation not yet stored.</summary>
        public class RelationPackage
        {
            public IManufacturingRelations relation;
        }

        /// <summary>Codes of stored relations to delete.</summary>
        public List<string> relationsToBeDeleted = new List<string>();

        /// <summary>New assignment quantities of stored relations, by Code.</summary>
        public Dictionary<string, double> relationsToBeUpdated = new Dictionary<string, double>();

        public List<RelationPackage> relationsToBeCreated = new List<RelationPackage>();

        public bool IsSomethingToBeUpdated()
        {
            return relationsToBeDeleted.Count > 0 || relationsToBeUpdated.Count > 0 || relationsToBeCreated.Count > 0;
        }
    }
}
