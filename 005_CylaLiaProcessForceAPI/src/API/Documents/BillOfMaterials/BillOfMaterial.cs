using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    [UDOObject(ObjectTypes.BoM, ObjectTypes.BOM, ObjectTypes.dOBOM, ObjectTypes.BillOfMaterials, ObjectTypes.BillOfMaterial, ObjectTypes.Estimation, ObjectTypes.otBillOfMaterials, ObjectTypes.otBillOfMaterial, ObjectTypes.CT_OBOM, ObjectTypes.ptBillOfMaterials, ObjectTypes.DorbeFenBom, ObjectTypes.PF_OBOM, ObjectTypes.BillOfMaterials_ObjectType, ObjectTypes.protoBillOfMaterial, ObjectTypes.btBillOfMaterials, ObjectTypes.OBillOfMaterials, ObjectTypes.ObjectTypeBillOfMaterial, ObjectTypes.etBillOfMaterial, ObjectTypes.pfBillOfMaterial, ObjectTypes.DORBEFEN_OBOMCode, ObjectTypes.DORBEFEN_OBOM, ObjectTypes.WorkOrderBillOfMaterials)]
    public partial class BillOfMaterial : ExtendedUDO, IBillOfMaterial, IUIBillOfMaterial
    {
        private readonly BillOfMaterialItems items;
        private readonly BillOfMaterialCoProducts coProducts;
        private readonly BillOfMaterialScraps scraps;
        private readonly BillOfMaterialPhantoms phantoms;
        private readonly BillOfMaterialRoutings routings;
        private readonly BillOfMaterialRoutingOperations routingOperations;
        private readonly BillOfMaterialRoutingOperationProperties routingOperationProperties;
        private readonly BillOfMaterialRoutingOperationInputOutput routingsOperationInputOutput;
        private readonly BillOfMaterialRoutingOperationInputOutputProperties routingsOperationInputOutputProperties;
        private readonly BillOfMaterialRoutingOperationResources routingOperationResources;
        private readonly BillOfMaterialRoutingOperationResourceProperties routingsOperationResourceProperties;
        private readonly BillOfMaterialRoutingOperationRelations routingsOperationRelation;

        public BillOfMaterial(string token) : base(token)
        {
            items = RegisterChild(new BillOfMaterialItems(this), "Items");
            coProducts = RegisterChild(new BillOfMaterialCoProducts(this), "CoProducts");
            scraps = RegisterChild(new BillOfMaterialScraps(this), "Scraps");
            phantoms = RegisterChild(new BillOfMaterialPhantoms(this), "Phantoms");
            routings = RegisterChild(new BillOfMaterialRoutings(this));
            routingOperations = RegisterChild(new BillOfMaterialRoutingOperations(this));
            routingOperationProperties = RegisterChild(new BillOfMaterialRoutingOperationProperties(this));
            routingsOperationInputOutput = RegisterChild(new BillOfMaterialRoutingOperationInputOutput(this));
            routingsOperationInputOutputProperties = RegisterChild(new BillOfMaterialRoutingOperationInputOutputProperties(this));
            routingOperationResources = RegisterChild(new BillOfMaterialRoutingOperationResources(this));
            routingsOperationResourceProperties = RegisterChild(new BillOfMaterialRoutingOperationResourceProperties(this));
            routingsOperationRelation = RegisterChild(new BillOfMaterialRoutingOperationRelations(this));
            attachments = RegisterChild(new BillOfMaterialAttachments(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OBOMCode"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OBOM"; }
        }

        public void LoadToFormWithourRefreshingComboBoxes(SAPbouiCOM.Form form)
        {
            LoadToForm(form);
        }

        /// <summary>The bill is shown with its revision list refreshed (LoadToFormWithourRefreshingComboBoxes leaves it).</summary>
        void UIUDOBean.LoadToForm(SAPbouiCOM.Form form)
        {
            LoadToForm(form);
            RefreshRevisionComboBox(form);
        }

        public override void LoadToFormAfterLoad(SAPbouiCOM.Form form)
        {
            base.LoadToFormAfterLoad(form);
            RefreshRevisionComboBox(form);
        }

        /// <summary>
        /// The bill is read from its screen with its lines as the screen shows them: what the user typed into a line is in
        /// the matrix of the lines, not yet in its data source (a quantity typed was lost to the reload of the line's
        /// validation), so those matrices are written into their data sources first.
        /// </summary>
        void UIUDOBean.LoadFromForm(SAPbouiCOM.Form form)
        {
            FlushLineMatrices(form);
            LoadFromForm(form);
        }

        void UIUDOBean.LoadFromForm(SAPbouiCOM.Form form, params string[] itemsToLoad)
        {
            FlushLineMatrices(form);
            LoadFromForm(form, itemsToLoad);
        }

        private static void FlushLineMatrices(SAPbouiCOM.Form form)
        {
            for (int i = 0; i < form.Items.Count; i++)
            {
                SAPbouiCOM.Item item = form.Items.Item(i);
                if (item.Specific is SAPbouiCOM.Matrix matrix && System.Array.IndexOf(new[] { "Items", "CoProducts", "Scraps", "Phantoms" }, item.UniqueID) >= 0)
                {
                    matrix.FlushToDataSource();
                }
            }
        }

        /// <summary>On a form with the bill's revision combo box (13): its values are the revisions of the bill's item.</summary>
        private void RefreshRevisionComboBox(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.ComboBox comboBox = null;
            for (int i = 0; i < form.Items.Count; i++)
            {
                if (form.Items.Item(i).UniqueID == "13")
                {
                    comboBox = form.Items.Item(i).Specific as SAPbouiCOM.ComboBox;
                }
            }
            if (comboBox == null)
            {
                return;
            }
            while (comboBox.ValidValues.Count > 0)
            {
                comboBox.ValidValues.Remove(0, SAPbouiCOM.BoSearchKey.psk_Index);
            }
            foreach (var revision in Tools.ItemUtils.ItemDetails.GetListOfRevisonsForItem(Token, U_ItemCode ?? string.Empty))
            {
                comboBox.ValidValues.Add(revision.Key, revision.Value);
            }
        }

        public void LoadToFormWithoutUIOperations(SAPbouiCOM.Form form, params string[] parts)
        {
            LoadToForm(form, parts);
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); TakeItem(FieldDictionary, Token, old, value, false, false); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public double U_BatchSize { get { return Get<double>(); } set { Set(value); } }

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

        public IBillOfMaterialPhantoms Phantoms
        {
            get { return phantoms; }
        }

        public IBillOfMaterialRoutings Routings
        {
            get { return routings; }
        }

        public IBillOfMaterialRoutingOperations RoutingOperations
        {
            get { return routingOperations; }
        }

        public IBillOfMaterialRoutingOperationProperties RoutingOperationProperties
        {
            get { return routingOperationProperties; }
        }

        public IBillOfMaterialRoutingOperationInputOutput RoutingsOperationInputOutput
        {
            get { return routingsOperationInputOutput; }
        }

        public IBillOfMaterialRoutingOperationInputOutputProperties RoutingsOperationInputOutputProperties
        {
            get { return routingsOperationInputOutputProperties; }
        }

        public IBillOfMaterialRoutingOperationResources RoutingOperationResources
        {
            get { return routingOperationResources; }
        }

        public IBillOfMaterialRoutingOperationResourceProperties RoutingsOperationResourceProperties
        {
            get { return routingsOperationResourceProperties; }
        }

        public IBillOfMaterialRoutingOperationRelations RoutingsOperationRelation
        {
            get { return routingsOperationRelation; }
        }

        /// <summary>
        /// An item code set on the bill or on one of its lines in place of another (the screens clear the code before they
        /// set the one picked, so a pick is always a change): the bill or line takes the item's name as its description
        /// and, but for a phantom line, its inventory unit, as 001's UpdateDescriptionOnBOM fills them; a line the item's
        /// default revision, which the screens read right after the code; a component, co-product or scrap line the item's
        /// default warehouse and its issue method as issue type (B backflush, M manual), as the initial data creator
        /// fills them. What a screen keeps of a line's former values it sets again after the code.
        /// </summary>
        internal static void TakeItem(FieldDictionary fields, string token, string oldCode, string itemCode, bool line, bool stock)
        {
            if (string.IsNullOrEmpty(itemCode) || itemCode == oldCode)
            {
                return;
            }
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"ItemName\", \"InvntryUom\", \"DfltWH\", \"IssueMthd\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", itemCode);
                if (rs.RecordCount == 0)
                {
                    return;
                }
                fields["U_Description"].Value = rs.Fields.Item(0).Value;
                if (!line || stock)
                {
                    fields["U_InventoryUoM"].Value = rs.Fields.Item(1).Value;
                }
                if (stock)
                {
                    fields["U_WhsCode"].Value = rs.Fields.Item(2).Value;
                    fields["U_IssueType"].Value = rs.Fields.Item(3).Value;
                }
            }
            if (line)
            {
                fields["U_Revision"].Value = Tools.ItemUtils.ItemDetails.GetDefaultRevision(token, itemCode).Code;
            }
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

    public partial class BillOfMaterialItems : ChildBeans<IBillOfMaterialItems>, IBillOfMaterialItems
    {
        public BillOfMaterialItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM1"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialCoProducts : ChildBeans<IBillOfMaterialCoProducts>, IBillOfMaterialCoProducts
    {
        public BillOfMaterialCoProducts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM3"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialScraps : ChildBeans<IBillOfMaterialScraps>, IBillOfMaterialScraps
    {
        public BillOfMaterialScraps(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM4"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, true); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialPhantoms : ChildBeans<IBillOfMaterialPhantoms>, IBillOfMaterialPhantoms
    {
        public BillOfMaterialPhantoms(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM5"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_Sequence { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { string old = Get<string>(); Set(value); BillOfMaterial.TakeItem(FieldDictionary, MasterBean.Token, old, value, true, false); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
        public string U_Formula { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public double U_Result { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutings : ChildBeans<IBillOfMaterialRoutings>, IBillOfMaterialRoutings
    {
        public BillOfMaterialRoutings(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM11"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IsDefault { get { return Get<string>(); } set { Set(value); } }
        public string U_IsRollUpDefault { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperations : ChildBeans<IBillOfMaterialRoutingOperations>, IBillOfMaterialRoutingOperations
    {
        public BillOfMaterialRoutingOperations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM12"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_OprSequence { get { return Get<int>(); } set { Set(value); } }
        public string U_OprOverlayCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationProperties : ChildBeans<IBillOfMaterialRoutingOperationProperties>, IBillOfMaterialRoutingOperationProperties
    {
        public BillOfMaterialRoutingOperationProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM13"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutput : ChildBeans<IBillOfMaterialRoutingOperationInputOutput>, IBillOfMaterialRoutingOperationInputOutput
    {
        public BillOfMaterialRoutingOperationInputOutput(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM14"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_IOOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public ManufacturingComponentType U_ItemType { get { return Get<ManufacturingComponentType>(); } set { Set(value); } }
        public ItemDirection U_Direction { get { return Get<ItemDirection>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public double U_Ratio { get { return Get<double>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationInputOutputProperties : ChildBeans<IBillOfMaterialRoutingOperationInputOutputProperties>, IBillOfMaterialRoutingOperationInputOutputProperties
    {
        public BillOfMaterialRoutingOperationInputOutputProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM15"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_IOOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationResources : ChildBeans<IBillOfMaterialRoutingOperationResources>, IBillOfMaterialRoutingOperationResources
    {
        public BillOfMaterialRoutingOperationResources(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM16"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationResourceProperties : ChildBeans<IBillOfMaterialRoutingOperationResourceProperties>, IBillOfMaterialRoutingOperationResourceProperties
    {
        public BillOfMaterialRoutingOperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM17"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public int U_RtgOprRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class BillOfMaterialRoutingOperationRelations : ChildBeans<IBillOfMaterialRoutingOperationRelations>, IBillOfMaterialRoutingOperationRelations
    {
        public BillOfMaterialRoutingOperationRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_BOM20"; }
        }

        public int U_LineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_PhantomItemCode { get { return Get<string>(); } set { Set(value); } }
    }
}
