/*
 * Maps the resource group object onto its header table, with the row key Code plus the group's own
 * code and name. Resource fills its group key and name from this table after a load, and its
 * CorrectResourceGroup looks a group up here by name.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ResourceGroup
{
    /// <summary>Resource group (UDO and header DORBEFEN_ORGR).</summary>
    public interface IResourceGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string U_RscGrpCode { get; set; }
        string U_RscGrpName { get; set; }
    }

    [UDOObject(ObjectTypes.ResourceGroup, ObjectTypes.btResourceGroup, ObjectTypes.udoResourceGroup, ObjectTypes.DORBEFEN_OROG)]
    public class ResourceGroup : UDOBean, IResourceGroup
    {
        public ResourceGroup(string token) : base(token)
        {
        }

        /// <summary>
        /// UDOCode and TableName carry the same name here, unlike Resource.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_ORGR"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORGR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string U_RscGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscGrpName { get { return Get<string>(); } set { Set(value); } }
    }
}
