using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static class UdoTools
    {
        /// <summary>Whether the item revisions table (DORBEFEN_IDT1) is registered as a UDO of its own.</summary>
        public static bool ItemRevisionsObjectExists()
        {
            return !string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OUDO", "Code", "TableName", "DORBEFEN_IDT1"));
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
