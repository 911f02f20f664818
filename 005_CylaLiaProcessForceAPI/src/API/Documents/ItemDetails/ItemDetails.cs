using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;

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

        /// <summary>A revision is saved under its item (U_ParentItemCode), by which documents look it up; one ticked as a
        /// default (or costing or MRP default) that was not saved as one takes that flag from the item's other revisions.</summary>
        protected internal override void NumberLines()
        {
            base.NumberLines();
            foreach (IItemDetailsRevisions revision in Childs.Where(p => p.IsRowFilled()))
            {
                revision.U_ParentItemCode = ((ItemDetails)MasterBean).U_ItemCode;
            }
            foreach (string flag in new[] { "U_Default", "U_IsCostingDefault", "U_IsMrpDefault" })
            {
                foreach (ItemDetailsRevisions revision in Childs.Where(p => p.IsRowFilled() && Equals((object)p.FieldDictionary[flag].Value, YesNoType.Yes)))
                {
                    if (QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@" + TableName, flag, new[] { "Code", "U_Code" }, ((ItemDetails)MasterBean).Code, revision.U_Code) != "Y")
                    {
                        revision.SetDefault(YesNoType.Yes, flag);
                    }
                }
            }
        }

        public string U_Code { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_ParentItemCode { get { return Get<string>(); } set { Set(value); } }
        public RevisionStatus U_Status { get { return Get<RevisionStatus>(); } set { Set(value); } }
        public YesNoType U_Default { get { return Get<YesNoType>(); } set { SetDefault(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }

        /// <summary>A revision that becomes the item's default (or costing or MRP default) takes that flag from the item's other revisions.</summary>
        private void SetDefault(YesNoType value, [System.Runtime.CompilerServices.CallerMemberName] string field = null)
        {
            Set(value, field);
            foreach (ChildBeans other in Childs.Where(p => value == YesNoType.Yes && p.FieldDictionary != FieldDictionary && Equals((object)p.FieldDictionary[field].Value, YesNoType.Yes)))
            {
                other.FieldDictionary[field].Value = YesNoType.No;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    public partial interface IItemDetails : IDisposable
    {
        /// <summary>The item's attachments (table DORBEFEN_IDT2).</summary>
        IItemDetailsAttachments Attachments { get; }

        /// <summary>The item's properties (table DORBEFEN_IDT4).</summary>
        IItemDetailsProperties Properties { get; }

        /// <summary>The item's countries of origin (table DORBEFEN_IDT12).</summary>
        IItemDetailsOrigins Origins { get; }

        /// <summary>Business partners related to the item's properties (table DORBEFEN_IDT11).</summary>
        BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel BusinessPartnerRelations { get; }
    }

    /// <summary>An attachment of the item; as a collection, the current line.</summary>
    public interface IItemDetailsAttachments : IUDOChildBean, IEnumerable<IItemDetailsAttachments>
    {
        string U_FullPath { get; set; }
        string U_AttPath { get; set; }
    }

    /// <summary>A property of the item; as a collection, the current line.</summary>
    public partial interface IItemDetailsProperties : IUDOChildBean, IEnumerable<IItemDetailsProperties>
    {
        string U_PrpCode { get; set; }
        string U_WordCode { get; set; }
        /// <summary>The line's number, which its partner relations (DORBEFEN_IDT11) take as base line.</summary>
        new int U_LineNum { get; set; }
    }

    /// <summary>A country of origin of the item; as a collection, the current line.</summary>
    public interface IItemDetailsOrigins : IUDOChildBean, IEnumerable<IItemDetailsOrigins>
    {
        string U_CountryCode { get; set; }
    }

    public partial class ItemDetails
    {
        private ItemDetailsAttachments attachments;
        private ItemDetailsProperties properties;
        private ItemDetailsOrigins origins;
        private ItemDetailsBusinessPartnerRelations businessPartnerRelations;

        public BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel BusinessPartnerRelations
        {
            get { return businessPartnerRelations; }
        }

        public IItemDetailsAttachments Attachments
        {
            get { return attachments; }
        }

        public IItemDetailsProperties Properties
        {
            get { return properties; }
        }

        public IItemDetailsOrigins Origins
        {
            get { return origins; }
        }

        private void RegisterLines()
        {
            attachments = RegisterChild(new ItemDetailsAttachments(this));
            properties = RegisterChild(new ItemDetailsProperties(this));
            origins = RegisterChild(new ItemDetailsOrigins(this));
            businessPartnerRelations = RegisterChild(new ItemDetailsBusinessPartnerRelations(this));
            inventoryLines = RegisterChild(new ItemDetailsInventoryLines(this), "invWhsMtx");
            RegisterCodeLines();
        }

        /// <summary>The object holds no resources of its own: the rows live in the general service's data.</summary>
        public void Dispose()
        {
        }
    }

    public class ItemDetailsAttachments : ChildBeans<IItemDetailsAttachments>, IItemDetailsAttachments
    {
        public ItemDetailsAttachments(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT2"; }
        }

        public string U_FullPath { get { return Get<string>(); } set { Set(value); } }
        public string U_AttPath { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class ItemDetailsProperties : ChildBeans<IItemDetailsProperties>, IItemDetailsProperties
    {
        public ItemDetailsProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT4"; }
        }

        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
    }

    public partial class ItemDetailsOrigins : ChildBeans<IItemDetailsOrigins>, IItemDetailsOrigins
    {
        public ItemDetailsOrigins(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT12"; }
        }

        public string U_CountryCode { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// Adds to the item details on the form the countries of origin of the item whose code the
        /// form's copy-from field (user data source CpyFDs) holds, each country once.
        /// </summary>
        public static void CopyFrom(Form form, string token)
        {
            string sourceItemCode = form.DataSources.UserDataSources.Item("CpyFDs").ValueEx.Trim();
            if (string.IsNullOrEmpty(sourceItemCode))
            {
                return;
            }
            var source = new ItemDetails(token);
            if (!source.GetByItemCode(sourceItemCode))
            {
                return;
            }
            var target = new ItemDetails(token);
            target.LoadFromForm(form);
            var present = new HashSet<string>(target.Origins.Where(p => ((ChildBeans)p).IsRowFilled()).Select(p => p.U_CountryCode));
            foreach (var origin in source.Origins.Where(p => ((ChildBeans)p).IsRowFilled()))
            {
                if (present.Add(origin.U_CountryCode))
                {
                    target.Origins.Add();
                    target.Origins.U_CountryCode = origin.U_CountryCode;
                }
            }
            target.LoadToForm(form);
            MarkChanged(form);
        }

        /// <summary>Removes every country of origin from the item details on the form.</summary>
        public static void ClearOrigins(Form form)
        {
            var target = new ItemDetails(string.Empty);
            target.LoadFromForm(form);
            while (target.Origins.Count > 0)
            {
                target.Origins.DelRowAtPos(0);
            }
            target.LoadToForm(form);
            MarkChanged(form);
        }

        private static void MarkChanged(Form form)
        {
            if (form.Mode == BoFormMode.fm_OK_MODE)
            {
                form.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
    }

    /// <summary>Business partners related to the item's property lines (table DORBEFEN_IDT11, by the
    /// property line's U_LineNum).</summary>
    public class ItemDetailsBusinessPartnerRelations : BusinessPartnerRelations.BusinessPartnerRelationsLines, BusinessPartnerRelations.IBusinessPartnerRelationsThridLevel
    {
        public ItemDetailsBusinessPartnerRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT11"; }
        }

        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    // The members the item details screen's data handler reads: the batch traceability, batch
    // creation and costing inheritance flags of the header (table DORBEFEN_OIDT), the planning and
    // inventory data of a revision (DORBEFEN_IDT1), the inventory lines per warehouse
    // (DORBEFEN_IDT13) and the check of the countries of origin.
    public partial interface IItemDetails
    {
        YesNoType U_Inherit { get; set; }
        YesNoType U_InheritSerial { get; set; }
        YesNoType U_InheritBatch { get; set; }
        YesNoType U_InheritQueue { get; set; }
        YesNoType U_InheritStatus { get; set; }
        YesNoType U_InheritFromItmGrp { get; set; }
        YesNoType U_BatchCreate { get; set; }
        YesNoType U_InhCstTpFromItmGrp { get; set; }
        IItemDetailsInventoryLines InventoryLines { get; }
    }

    public partial interface IItemDetailsRevisions
    {
        YesNoType U_ForcePrimaryDemand { get; set; }
        YesNoType U_UseItmPerPurchUnit { get; set; }
        string U_PlanningMethod { get; set; }
        string U_ProcurementMethod { get; set; }
        int U_OrderInterval { get; set; }
        double U_OrderMultiple { get; set; }
        int U_LeadTime { get; set; }
        int U_ToleranceDays { get; set; }
        string U_ILeadTime { get; set; }
        double U_MinOrderQty { get; set; }
        double U_MaxOrderQty { get; set; }
        int U_InternalLeadTimeTransfer { get; set; }
        int U_PlanerI { get; set; }
        int U_PlanerII { get; set; }
        YesNoType U_ManagInvByWhs { get; set; }
        double U_MinStock { get; set; }
        double U_MaxStock { get; set; }
        double U_ReqStock { get; set; }
    }

    /// <summary>The item's stock limits per revision and warehouse; as a collection, the current line.</summary>
    public interface IItemDetailsInventoryLines : IUDOChildBean, IEnumerable<IItemDetailsInventoryLines>
    {
        string U_WhsCode { get; set; }
        double U_MinStock { get; set; }
        double U_MaxStock { get; set; }
        double U_ReqStock { get; set; }
        /// <summary>The warehouse's name (OWHS).</summary>
        string DS_WhsName { get; }
    }

    public partial class ItemDetails
    {
        private ItemDetailsInventoryLines inventoryLines;

        public YesNoType U_Inherit { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritSerial { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritBatch { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritQueue { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritStatus { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InheritFromItmGrp { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_BatchCreate { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_InhCstTpFromItmGrp { get { return Get<YesNoType>(); } set { Set(value); } }

        public IItemDetailsInventoryLines InventoryLines
        {
            get { return inventoryLines; }
        }
    }

    public partial class ItemDetailsRevisions
    {
        public YesNoType U_ForcePrimaryDemand { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_UseItmPerPurchUnit { get { return Get<YesNoType>(); } set { Set(value); } }
        public string U_PlanningMethod { get { return Get<string>(); } set { Set(value); } }
        public string U_ProcurementMethod { get { return Get<string>(); } set { Set(value); } }
        public int U_OrderInterval { get { return Get<int>(); } set { Set(value); } }
        public double U_OrderMultiple { get { return Get<double>(); } set { Set(value); } }
        public int U_LeadTime { get { return Get<int>(); } set { Set(value); } }
        public int U_ToleranceDays { get { return Get<int>(); } set { Set(value); } }
        public string U_ILeadTime { get { return Get<string>(); } set { Set(value); } }
        public double U_MinOrderQty { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxOrderQty { get { return Get<double>(); } set { Set(value); } }
        public int U_InternalLeadTimeTransfer { get { return Get<int>(); } set { Set(value); } }
        public int U_PlanerI { get { return Get<int>(); } set { Set(value); } }
        public int U_PlanerII { get { return Get<int>(); } set { Set(value); } }
        public YesNoType U_ManagInvByWhs { get { return Get<YesNoType>(); } set { Set(value); } }
        public double U_MinStock { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxStock { get { return Get<double>(); } set { Set(value); } }
        public double U_ReqStock { get { return Get<double>(); } set { Set(value); } }
    }

    public class ItemDetailsInventoryLines : ChildBeans<IItemDetailsInventoryLines>, IItemDetailsInventoryLines
    {
        public ItemDetailsInventoryLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT13"; }
        }

        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_MinStock { get { return Get<double>(); } set { Set(value); } }
        public double U_MaxStock { get { return Get<double>(); } set { Set(value); } }
        public double U_ReqStock { get { return Get<double>(); } set { Set(value); } }

        public string DS_WhsName
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "OWHS", "WhsName", "WhsCode", U_WhsCode); }
        }
    }

    public partial class ItemDetailsOrigins
    {
        /// <summary>Throws when a country of origin is given more than once.</summary>
        public void Validate()
        {
            var seen = new HashSet<string>();
            foreach (var origin in this.Where(p => ((ChildBeans)p).IsRowFilled()))
            {
                if (!seen.Add(origin.U_CountryCode))
                {
                    throw new System.Exception(string.Format("The country of origin {0} is given more than once.", origin.U_CountryCode));
                }
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    // The lines the item details screen's choose-from-list picks fill (ItemDetailsEventHandler.OnChooseFromListAfter):
    // classifications (DORBEFEN_IDT3), groups (IDT5), phrases (IDT6) and texts (IDT7), each by its
    // code field as 001's tables name it, and the remarks of a property line (IDT4), which a picked
    // property's description fills.
    public partial interface IItemDetails
    {
        IItemDetailsClassifications Classifications { get; }
        IItemDetailsGroups Groups { get; }
        IItemDetailsPhrases Phrases { get; }
        IItemDetailsTexts Texts { get; }
    }

    public partial interface IItemDetailsProperties
    {
        string U_Remarks { get; set; }
    }

    public interface IItemDetailsClassifications : IUDOChildBean, IEnumerable<IItemDetailsClassifications>
    {
        string U_ClsCode { get; set; }
    }

    public interface IItemDetailsGroups : IUDOChildBean, IEnumerable<IItemDetailsGroups>
    {
        string U_GrpCode { get; set; }
    }

    public interface IItemDetailsPhrases : IUDOChildBean, IEnumerable<IItemDetailsPhrases>
    {
        string U_PhCode { get; set; }
    }

    public interface IItemDetailsTexts : IUDOChildBean, IEnumerable<IItemDetailsTexts>
    {
        string U_TxtCode { get; set; }
    }

    public partial class ItemDetails
    {
        private ItemDetailsClassifications classifications;
        private ItemDetailsGroups groups;
        private ItemDetailsPhrases phrases;
        private ItemDetailsTexts texts;

        public IItemDetailsClassifications Classifications { get { return classifications; } }
        public IItemDetailsGroups Groups { get { return groups; } }
        public IItemDetailsPhrases Phrases { get { return phrases; } }
        public IItemDetailsTexts Texts { get { return texts; } }

        private void RegisterCodeLines()
        {
            classifications = RegisterChild(new ItemDetailsClassifications(this));
            groups = RegisterChild(new ItemDetailsGroups(this));
            phrases = RegisterChild(new ItemDetailsPhrases(this));
            texts = RegisterChild(new ItemDetailsTexts(this));
        }
    }

    public partial class ItemDetailsProperties
    {
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsClassifications : ChildBeans<IItemDetailsClassifications>, IItemDetailsClassifications
    {
        public ItemDetailsClassifications(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT3"; }
        }

        public string U_ClsCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsGroups : ChildBeans<IItemDetailsGroups>, IItemDetailsGroups
    {
        public ItemDetailsGroups(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT5"; }
        }

        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsPhrases : ChildBeans<IItemDetailsPhrases>, IItemDetailsPhrases
    {
        public ItemDetailsPhrases(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT6"; }
        }

        public string U_PhCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class ItemDetailsTexts : ChildBeans<IItemDetailsTexts>, IItemDetailsTexts
    {
        public ItemDetailsTexts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_IDT7"; }
        }

        public string U_TxtCode { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    // The members the item master data screen's data handler uses: a revision's default flags and
    // planning fields (DORBEFEN_IDT1, as 001 names them), the mark that lets a save give the item
    // details another item code (a renamed item), and the save that only brings the inventory lines
    // in step with the item's warehouses.
    public partial interface IItemDetails
    {
        /// <summary>Lets the next Update save a changed U_ItemCode (the item was renamed).</summary>
        void MarkIntentionalItemCodeChange();
    }

    public partial interface IItemDetailsRevisions
    {
        YesNoType U_IsMrpDefault { get; set; }
        YesNoType U_IsCostingDefault { get; set; }
        string U_ComponentWH { get; set; }
        string U_ILeadTimeScope { get; set; }
    }

    public partial class ItemDetails
    {
        private bool itemCodeChangeIntended;

        /// <summary>
        /// When set, Update refreshes the item's inventory lines (one per revision and warehouse of the
        /// item, ItemDetailsQueries.UpdateInventoryLines) instead of saving the object.
        /// </summary>
        public bool IsUpdateBySQLProcedure { get; set; }

        public void MarkIntentionalItemCodeChange()
        {
            itemCodeChangeIntended = true;
        }

        /// <summary>
        /// An item details record belongs to its item: a save that changes U_ItemCode is refused
        /// unless the change was marked as intended (MarkIntentionalItemCodeChange, for one save).
        /// </summary>
        public override int Update()
        {
            if (IsUpdateBySQLProcedure)
            {
                Queries.Query.ItemDetailsQueries.UpdateInventoryLines(Token, U_ItemCode);
                return 0;
            }
            string savedItemCode = QueryManager.ExecuteSimpleQuery<string>(Token, "@" + TableName, "U_ItemCode", "Code", Code);
            if (!itemCodeChangeIntended && !string.IsNullOrEmpty(savedItemCode) && savedItemCode != U_ItemCode)
            {
                ErrorDescription = string.Format("The item details of the item {0} cannot take the item code {1}.", savedItemCode, U_ItemCode);
                return -1;
            }
            itemCodeChangeIntended = false;
            return base.Update();
        }
    }

    public partial class ItemDetailsRevisions
    {
        public YesNoType U_IsMrpDefault { get { return Get<YesNoType>(); } set { SetDefault(value); } }
        public YesNoType U_IsCostingDefault { get { return Get<YesNoType>(); } set { SetDefault(value); } }
        public string U_ComponentWH { get { return Get<string>(); } set { Set(value); } }
        public string U_ILeadTimeScope { get { return Get<string>(); } set { Set(value); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    public partial interface IItemDetails
    {
        /// <summary>Whether adding the item details restores their item costing ("N": not; the item details
        /// restoration sets it). Not a field of the object; the add makes no item costing here.</summary>
        string CFG_RestoreItemCosting { get; set; }
    }

    public partial class ItemDetails
    {
        public string CFG_RestoreItemCosting { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Documents.ItemDetails
{
    public partial interface IItemDetails
    {
        /// <summary>The item's default costing type (PL and PN price the item from a price list).</summary>
        string U_DfltCostType { get; set; }
    }

    public partial class ItemDetails
    {
        public string U_DfltCostType { get { return Get<string>(); } set { Set(value); } }
    }
}
