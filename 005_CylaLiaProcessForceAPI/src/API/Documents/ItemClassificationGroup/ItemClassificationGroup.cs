/*
 * Declares the item classification group record and its wrapper. The wrapper maps Code, Name and
 * three group fields onto DORBEFEN_OICG through the base bean's Get and Set.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemClassificationGroup
{
    /// <summary>Item classification group (UDO DORBEFEN_ItemClasGrp, header DORBEFEN_OICG; fields as the database part declares them).</summary>
    public interface IItemClassificationGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_GrpName { get; set; }
        string U_GrpDescription { get; set; }
    }

    /// <summary>
    /// Unlike the other classes in this document, this UDOObject attribute lists a single object
    /// type.
    /// </summary>
    [UDOObject(ObjectTypes.ItemClassificationGroup)]
    public class ItemClassificationGroup : UDOBean, IItemClassificationGroup
    {
        public ItemClassificationGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItemClasGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OICG"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_GrpCode and U_GrpName are fields of their own, separate from Code and Name, so setting
        /// one pair leaves the other unchanged.
        /// </summary>
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpName { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpDescription { get { return Get<string>(); } set { Set(value); } }
    }
}
