/*
 * Maps one manufacturing relation record onto the base UDO bean. The UDO code and the table name
 * are both DORBEFEN_OMAR, and each field is a typed property read and written through the bean's
 * Get and Set.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingRelations
{
    /// <summary>
    /// The attribute lists two object types, a main one and a mirror one, for this one class.
    /// </summary>
    [UDOObject(ObjectTypes.ManufacturingRelations, ObjectTypes.MirrorManufacturingRelations)]
    public class ManufacturingRelations : UDOBean, IManufacturingRelations
    {
        public ManufacturingRelations(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OMAR"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMAR"; }
        }

        /// <summary>
        /// The parent and child DocEntries, each with its own line number, pin the link to one line
        /// of each order.
        /// </summary>
        public int U_ParentDocEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_ChildDocEntry { get { return Get<int>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public int U_ParentLineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_ChildLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_ChildType { get { return Get<string>(); } set { Set(value); } }
    }
}
