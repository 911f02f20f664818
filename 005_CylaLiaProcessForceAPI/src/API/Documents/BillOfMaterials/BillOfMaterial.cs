using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    [UDOObject(ObjectTypes.BoM, ObjectTypes.BillOfMaterials, ObjectTypes.BillOfMaterial, ObjectTypes.otBillOfMaterials, ObjectTypes.otBillOfMaterial, ObjectTypes.CT_OBOM, ObjectTypes.ptBillOfMaterials, ObjectTypes.DorbeFenBom, ObjectTypes.PF_OBOM, ObjectTypes.BillOfMaterials_ObjectType, ObjectTypes.protoBillOfMaterial, ObjectTypes.btBillOfMaterials, ObjectTypes.OBillOfMaterials)]
    public class BillOfMaterial : UDOBean, IBillOfMaterial
    {
        private readonly BillOfMaterialItems items;
        private readonly BillOfMaterialCoProducts coProducts;
        private readonly BillOfMaterialScraps scraps;

        public BillOfMaterial(string token) : base(token)
        {
            items = RegisterChild(new BillOfMaterialItems(this));
            coProducts = RegisterChild(new BillOfMaterialCoProducts(this));
            scraps = RegisterChild(new BillOfMaterialScraps(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OBOMCode"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OBOM"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }

        public IBillOfMaterialItems Items
        {
            get { return items; }
        }

        public IBillOfMaterialCoProducts CoProducts
        {
            get { return coProducts; }
        }

        public IBillOfMaterialScraps Scraps
        {
            get { return scraps; }
        }

        public int GetByItemCodeAndRevision(string itemCode, string revision)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@" + TableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_ItemCode", "U_Revision" });
            string code;
            using (CTRecordset rs = qm.ExecuteSimpleParameters(Token, itemCode, revision))
            {
                if (rs.RecordCount == 0)
                {
                    ErrorDescription = string.Format("The item {0} has no bill of materials for revision {1}.", itemCode, revision);
                    return -1;
                }
                code = System.Convert.ToString(rs.Fields.Item("Code").Value);
            }
            return GetByKey(code);
        }
    }

    public class BillOfMaterialItems : ChildBeans<IBillOfMaterialItems>, IBillOfMaterialItems
    {
        public BillOfMaterialItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
    }

    public class BillOfMaterialCoProducts : ChildBeans<IBillOfMaterialCoProducts>, IBillOfMaterialCoProducts
    {
        public BillOfMaterialCoProducts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM3"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
    }

    public class BillOfMaterialScraps : ChildBeans<IBillOfMaterialScraps>, IBillOfMaterialScraps
    {
        public BillOfMaterialScraps(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM4"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
    }
}
