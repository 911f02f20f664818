using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.LicencePlate
{
    [UDOObject(ObjectTypes.LicencePlate, ObjectTypes.otLicencePlate, ObjectTypes.ptLiecencePlate)]
    public partial class LicencePlate : UDOBean, ILicencePlate
    {
        private readonly LicencePlateItems items;
        private readonly LicencePlateBatchNumbers batchNumbers;
        private readonly LicencePlateSerialNumbers serialNumbers;

        public LicencePlate(string token) : base(token)
        {
            items = RegisterChild(new LicencePlateItems(this), "Items");
            batchNumbers = RegisterChild(new LicencePlateBatchNumbers(this), "BatchNumbers");
            serialNumbers = RegisterChild(new LicencePlateSerialNumbers(this), "SerialNumbers");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_LicPlate"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OLPL"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public ILicencePlateItems Items
        {
            get { return items; }
        }

        public ILicencePlateBatchNumbers BatchNumbers
        {
            get { return batchNumbers; }
        }

        public ILicencePlateSerialNumbers SerialNumbers
        {
            get { return serialNumbers; }
        }
    }

    public class LicencePlateItems : ChildBeans<ILicencePlateItems>, ILicencePlateItems
    {
        public LicencePlateItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_LPL1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LplItmsCode { get { return Get<int>(); } set { Set(value); } }
        public string U_MngType { get { return Get<string>(); } set { Set(value); } }
        public double U_QtySel { get { return Get<double>(); } set { Set(value); } }
        public double U_QtyLeft { get { return Get<double>(); } set { Set(value); } }
    }

    public class LicencePlateBatchNumbers : ChildBeans<ILicencePlateBatchNumbers>, ILicencePlateBatchNumbers
    {
        public LicencePlateBatchNumbers(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_LPL2"; }
        }

        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LplItmsCode { get { return Get<int>(); } set { Set(value); } }
        public int U_LplBatchNumCode { get { return Get<int>(); } set { Set(value); } }
        public string U_BnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
    }

    public class LicencePlateSerialNumbers : ChildBeans<ILicencePlateSerialNumbers>, ILicencePlateSerialNumbers
    {
        public LicencePlateSerialNumbers(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_LPL3"; }
        }

        public string U_LplCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LplItmsCode { get { return Get<int>(); } set { Set(value); } }
        public int U_LplSerialNumCode { get { return Get<int>(); } set { Set(value); } }
        public int U_SnSysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_SnDistNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_SnLotNumber { get { return Get<string>(); } set { Set(value); } }
    }
}
