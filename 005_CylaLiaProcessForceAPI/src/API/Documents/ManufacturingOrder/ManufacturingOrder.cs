using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    [UDOObject(ObjectTypes.ManufacturingOrder, ObjectTypes.pf_ManufacturingOrder, ObjectTypes.MO, ObjectTypes.MANUFACTURING_ORDER, ObjectTypes.MfgOrd, ObjectTypes.otMOR, ObjectTypes.ManufacturingOrders, ObjectTypes.pf_MO, ObjectTypes.otManufacturingOrder, ObjectTypes.manufacturingOrder, ObjectTypes.oManufacturingOrder, ObjectTypes.omt_ManufacturingOrder, ObjectTypes.ProcessForceManufacturingOrder, ObjectTypes.MOR)]
    public partial class ManufacturingOrder : UDOBean, IManufacturingOrder
    {
        private readonly ManufacturingOrderItems items;
        private readonly ManufacturingOrderCoproducts coproducts;
        private readonly ManufacturingOrderScraps scraps;

        public ManufacturingOrder(string token) : base(token)
        {
            items = RegisterChild(new ManufacturingOrderItems(this));
            coproducts = RegisterChild(new ManufacturingOrderCoproducts(this));
            scraps = RegisterChild(new ManufacturingOrderScraps(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ManufacOrd"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMOR"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }

        public IManufacturingOrderItems Items
        {
            get { return items; }
        }

        public IManufacturingOrderCoproducts Coproducts
        {
            get { return coproducts; }
        }

        public IManufacturingOrderScraps Scraps
        {
            get { return scraps; }
        }
    }

    public class ManufacturingOrderItems : ChildBeans<IManufacturingOrderItems>, IManufacturingOrderItems
    {
        public ManufacturingOrderItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
    }

    public class ManufacturingOrderCoproducts : ChildBeans<IManufacturingOrderCoproducts>, IManufacturingOrderCoproducts
    {
        public ManufacturingOrderCoproducts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR3"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
    }

    public class ManufacturingOrderScraps : ChildBeans<IManufacturingOrderScraps>, IManufacturingOrderScraps
    {
        public ManufacturingOrderScraps(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR4"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
    }
}
