using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    [UDOObject(ObjectTypes.ItemDetails, ObjectTypes.PF_ITEMDETAILS_UDO_API, ObjectTypes.ITEM_DETAILS, ObjectTypes.em_ItemDetail, ObjectTypes.otItemDetails, ObjectTypes.ItemDetail, ObjectTypes.protoItemDetails, ObjectTypes.DocItemDetails, ObjectTypes.DefaultItemDetails, ObjectTypes.OItemDetails, ObjectTypes.DORBEFEN_ItemDetails, ObjectTypes.odtItemDetails, ObjectTypes.poItemDetails, ObjectTypes.ItemDetailsDocument, ObjectTypes.DORBEFEN_IDT, ObjectTypes.DORBEFEN_OITM, ObjectTypes.DORBEFEN_OPDT, ObjectTypes.ItemMasterData)]
    public partial class ItemDetails : UDOBean, IItemDetails
    {
        private readonly ItemDetailsRevisions revisions;

        public ItemDetails(string token) : base(token)
        {
            revisions = RegisterChild(new ItemDetailsRevisions(this));
            RegisterLines();
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ItemDetails"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIDT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        public IItemDetailsRevisions Revisions
        {
            get { return revisions; }
        }

        /// <summary>Reads the item's item details; false when it has none (ErrorDescription says why).</summary>
        public bool GetByItemCode(string itemCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@" + TableName;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            string code;
            using (CTRecordset rs = qm.ExecuteSimpleParameters(Token, itemCode))
            {
                if (rs.RecordCount == 0)
                {
                    ErrorDescription = string.Format("The item {0} has no item details.", itemCode);
                    return false;
                }
                code = System.Convert.ToString(rs.Fields.Item("Code").Value);
            }
            return GetByKey(code) == 0;
        }
    }

    public partial class ItemDetailsRevisions : ChildBeans<IItemDetailsRevisions>, IItemDetailsRevisions
    {
        public ItemDetailsRevisions(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT1"; }
        }

        /// <summary>A revision that is the parent of a bill of materials is not deleted.</summary>
        public override int DelRowAtPos(int position)
        {
            string itemCode = ((ItemDetails)MasterBean).U_ItemCode;
            string revision = ((IItemDetailsRevisions)Childs[position]).U_Code;
            if (!string.IsNullOrEmpty(revision) && Tools.ItemUtils.Technology.BillOfMaterialExists(MasterBean.Token, itemCode, revision))
            {
                throw new ItemDetailsUsedInBOMAsParentException(itemCode, revision);
            }
            return base.DelRowAtPos(position);
        }

        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentItemCode { get { return Get<string>(); } set { Set(value); } }
        public RevisionStatus U_Status { get { return Get<RevisionStatus>(); } set { Set(value); } }
        public YesNoType U_Default { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
