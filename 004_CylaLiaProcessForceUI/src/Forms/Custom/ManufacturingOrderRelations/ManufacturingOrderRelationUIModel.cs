/*
 * Carries one relation row between a child and a parent as public get/set properties, with no
 * logic or checks, so unset strings stay null and numbers stay zero.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations
{
    public class ManufacturingOrderRelationUIModel
    {
        public string TypeOfLine { get; set; }
        public int ChildEntry { get; set; }
        public int ChildNumber { get; set; }
        public string ChildItemCode { get; set; }
        public string ChildRevision { get; set; }
        public double ChildQuantity { get; set; }
        public string ItemCode { get; set; }
        public string Revision { get; set; }
        public double ChildCompQuantity { get; set; }
        public int ChildLineNum { get; set; }
        public string ChildType { get; set; }
        public double OnStock { get; set; }
        public double Commited { get; set; }
        public double Ordered { get; set; }
        public double AssignmentQuantity { get; set; }
        /// <summary>
        /// The parent fields mirror the child fields for entry, number, item code, revision,
        /// quantity, comp quantity and line number, but have no type field.
        /// </summary>
        public int ParentEntry { get; set; }
        public int ParentNumber { get; set; }
        public string ParentItemCode { get; set; }
        public string ParentRevision { get; set; }
        public double ParentQuantity { get; set; }
        public double ParentCompQuantity { get; set; }
        public int ParentLineNum { get; set; }
    }
}
