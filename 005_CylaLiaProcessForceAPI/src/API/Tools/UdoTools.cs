using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static class UdoTools
    {
        /// <summary>
        /// Whether the item revisions object is registered: DORBEFEN_ItemRevisions (001's ItemRevisionsTable),
        /// whose list the documents' revision columns open (the item details' revision lines, DORBEFEN_IDT1,
        /// are a child table, never an object of their own).
        /// </summary>
        public static bool ItemRevisionsObjectExists()
        {
            return !string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OUDO", "Code", "Code", "DORBEFEN_ItemRevisions"));
        }

        /// <summary>The API's object type of the UDO registered under the code (a change log's object).</summary>
        public static CylaLia.ProcessForce.API.Core.ObjectTypes GetObjectTypeByObjectCode(string objectCode)
        {
            var objectType = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.ObjectTypeOfUdo(objectCode);
            if (objectType == null)
            {
                throw new System.ArgumentException(string.Format("The API has no object for the UDO {0}.", objectCode), "objectCode");
            }
            return objectType.Value;
        }
    }
}
