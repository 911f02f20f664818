using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.CostedBillOfMaterials
{
    [UDOObject(ObjectTypes.CostedBillOfMaterials, ObjectTypes.CostedBillOfMaterial)]
    public class CostedBillOfMaterials : UDOBean, ICostedBillOfMaterials
    {
        private readonly CostedBillOfMaterialsLines lines;

        public CostedBillOfMaterials(string token) : base(token)
        {
            lines = RegisterChild(new CostedBillOfMaterialsLines(this), "Lines");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OCBM"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCBM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }

        public ICostedBillOfMaterialsLines Lines
        {
            get { return lines; }
        }
    }

    public class CostedBillOfMaterialsLines : ChildBeans<ICostedBillOfMaterialsLines>, ICostedBillOfMaterialsLines
    {
        public CostedBillOfMaterialsLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_CBM1"; }
        }
    }
}
