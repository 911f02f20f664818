/*
 * Describes a master-data user-defined object for per-item details so that the UDOManager base can
 * install and update it: header fields, find columns, a unique key, authorization, a report layout
 * and the names of its child tables. CreateUDOTable builds this object from three private builders
 * that each return a fresh list. SetChildTables adds the child table names. When a table update
 * goes from 1.43 to exactly 1.44, AfterUpdateTable reads every Code from @DORBEFEN_OIDT. For each
 * code it loads the item details document, copies a revision description into its remarks, and
 * saves it.
 */
namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
  using CylaLia.Core.Connection;
  using CylaLia.Core.DI.Database;
  using CylaLia.Core.DI.Setup.Attributes;
  using CylaLia.Core.DI.Setup.UDO.Model;
  using CylaLia.ProcessForce.API.Core.Factory;
  using CylaLia.ProcessForce.API.Documents.ItemDetails;
  using SAPbobsCOM;
  using System;
  using System.Collections.Generic;

  [TableInstall]
  public partial class ItemDetailsTable : UDOManager
  {

    /// <summary>
    /// Passes the connection to UDOManager and does nothing else.
    /// </summary>
    public ItemDetailsTable(IUIDIConnection connection) : base(connection) { }

    /// <summary>
    /// Builds the object from fields, find columns and keys. RegisteredUDOName reuses
    /// HEADER_TABLE_NAME, so the registered object and its header table share one name. CanCancel
    /// is the only capability set to tNO, and archived rows go to DORBEFEN_AIDT.
    /// </summary>
    protected override IUDOTable CreateUDOTable()
    {
      // Holds a single authorization entry under HEADER_TABLE_NAME, restricted to OBJECT_CODE and
      // using bou_FullReadNone. It is grouped under the "CT_ProcessForce" parent authorization
      // given below.
      List<DocumentAuthorizationInfo> authorizations = new List<DocumentAuthorizationInfo>
      {
        new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Item Details", "DORBEFEN_STOCKM", BoUPTOptions.bou_FullReadNone, 3, new[]{OBJECT_CODE})
      };
      // Holds a single English report layout that points at a relative .rpt path. The
      // ReportTypeUDO below ties it to OBJECT_CODE.
      List<DocumentLayoutInfo> layouts = new List<DocumentLayoutInfo>
      {
        new DocumentLayoutInfo("Item Details.(ProcessForce)", "UI\\Reports\\OIDT.rpt", true, SAPbouiCOM.BoLanguages.ln_English)
      };

      var fields = CreateFieldsForHeaderTable();

      var findColumns = CreateFindColumnsList();

      IUDOTable result = new UDOTable(fields, findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION,
      BoUTBTableType.bott_MasterData, CreateKeys())
      {
        RegisteredUDOName = HEADER_TABLE_NAME,
        RegisteredUDOCode = OBJECT_CODE,
        ReportType = new ReportTypeUDO("ItemDetailsReportType","",OBJECT_CODE,layouts),
        CanArchive = BoYesNoEnum.tYES,
        CanCancel = BoYesNoEnum.tNO,
        CanClose = BoYesNoEnum.tYES,
        CanCreateDefaultForm = BoYesNoEnum.tYES,
        CanDelete = BoYesNoEnum.tYES,
        CanFind = BoYesNoEnum.tYES,
        CanLog = BoYesNoEnum.tYES,
        CanYearTransfer = BoYesNoEnum.tYES,
        ArchiveTableName = "DORBEFEN_AIDT",
        Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations),
      };

      return result;
    }

    /// <summary>
    /// Returns four find columns: the built-in Code column plus three user fields. Those fields are
    /// created in CreateFieldsForHeaderTable as BatchQueue, ItemCode and Remarks, and here carry
    /// the U_ prefix that SAP Business One adds to user-defined field names. Renaming one of those
    /// fields means changing its alias here as well.
    /// </summary>
    private List<IUDOFindColumn> CreateFindColumnsList()
    {
      List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();
      IUDOFindColumn code = new UDOFindColumn();
      code.SetColumnAlias("Code");
      code.SetColumnDescription("Code");
      findColumns.Add(code);

      IUDOFindColumn batchQueue = new UDOFindColumn();
      batchQueue.SetColumnAlias("U_BatchQueue");
      batchQueue.SetColumnDescription("Batch Queue Type");
      findColumns.Add(batchQueue);

      IUDOFindColumn itemCode = new UDOFindColumn();
      itemCode.SetColumnAlias("U_ItemCode");
      itemCode.SetColumnDescription("Item Code");
      findColumns.Add(itemCode);

      IUDOFindColumn remarks = new UDOFindColumn();
      remarks.SetColumnAlias("U_Remarks");
      remarks.SetColumnDescription("Remarks");
      findColumns.Add(remarks);

      return findColumns;
    }

    /// <summary>
    /// Declares one unique key named "Index" on ItemCode. A second record with the same item code
    /// therefore cannot be stored, so each item has at most one item details record.
    /// </summary>
    private List<IUDOTableKey> CreateKeys()
    {
      List<IUDOTableKey> result = new List<IUDOTableKey>();
      var index = new UDOTableKey("Index", HEADER_TABLE_NAME, new[] { "ItemCode" })
      {
        Unique = BoYesNoEnum.tYES
      };
      result.Add(index);

      return result;
    }

    /// <summary>
    /// Builds the header columns in the order they are added. Each column name is the string given
    /// to SetName, not the variable name; for example, ExpireEvaluation becomes ExpTyp.
    /// One-character alpha fields act as flags, and most of them get a default value such as "N" or
    /// "Y".
    /// </summary>
    private List<IUDOField> CreateFieldsForHeaderTable()
    {
      List<IUDOField> fields = new List<IUDOField>();

      // Is the unique key column, up to 50 characters.
      IUDOField ItemCode = new UDOTableField();
      ItemCode.SetName("ItemCode");
      ItemCode.SetDescription("Item Code");
      ItemCode.SetEditSize(50);
      ItemCode.SetType(BoFieldTypes.db_Alpha);
      fields.Add(ItemCode);

      // Is a memo field with no edit size. AfterUpdateTable fills it from the revision description
      // during the 1.43 to 1.44 update.
      IUDOField Remarks = new UDOTableField();
      Remarks.SetName("Remarks");
      Remarks.SetDescription("Remarks");
      Remarks.SetType(BoFieldTypes.db_Memo);
      fields.Add(Remarks);

      // Both template references are alpha fields of up to 30 characters.
      IUDOField BtchTmpl = new UDOTableField();
      BtchTmpl.SetName("BtchTmpl");
      BtchTmpl.SetDescription("Batch Template");
      BtchTmpl.SetType(BoFieldTypes.db_Alpha);
      BtchTmpl.SetEditSize(30);
      fields.Add(BtchTmpl);

      IUDOField SrlTmpl = new UDOTableField();
      SrlTmpl.SetName("SrlTmpl");
      SrlTmpl.SetDescription("Serial Template");
      SrlTmpl.SetType(BoFieldTypes.db_Alpha);
      SrlTmpl.SetEditSize(30);
      fields.Add(SrlTmpl);

      IUDOField AcptLowerQty = new UDOTableField();
      AcptLowerQty.SetName("AcptLowerQty");
      AcptLowerQty.SetDescription("Accept Lower Qty");
      AcptLowerQty.SetType(BoFieldTypes.db_Alpha);
      AcptLowerQty.SetEditSize(1);
      AcptLowerQty.DefaultValue = "N";
      fields.Add(AcptLowerQty);

      // These three day counts are numeric with an edit size of 8, and none of them has a default.
      IUDOField InspDays = new UDOTableField();
      InspDays.SetName("InspDays");
      InspDays.SetDescription("Days between Inspection");
      InspDays.SetType(BoFieldTypes.db_Numeric);
      InspDays.SetEditSize(8);
      fields.Add(InspDays);

      IUDOField ExpWarn = new UDOTableField();
      ExpWarn.SetName("ExpWarn");
      ExpWarn.SetDescription("Warning Prior Expiry Days");
      ExpWarn.SetType(BoFieldTypes.db_Numeric);
      ExpWarn.SetEditSize(8);
      fields.Add(ExpWarn);

      IUDOField ConsWarn = new UDOTableField();
      ConsWarn.SetName("ConsWarn");
      ConsWarn.SetDescription("Warning Prior Consume days");
      ConsWarn.SetType(BoFieldTypes.db_Numeric);
      ConsWarn.SetEditSize(8);
      fields.Add(ConsWarn);

      // Expiry and Consume are one-character flags that default to "N".
      IUDOField Expiry = new UDOTableField();
      Expiry.SetName("Expiry");
      Expiry.SetDescription("Expiry Date");
      Expiry.SetType(BoFieldTypes.db_Alpha);
      Expiry.SetEditSize(1);
      Expiry.DefaultValue = "N";
      fields.Add(Expiry);

      IUDOField Consume = new UDOTableField();
      Consume.SetName("Consume");
      Consume.SetDescription("Consume by Date");
      Consume.SetType(BoFieldTypes.db_Alpha);
      Consume.SetEditSize(1);
      Consume.DefaultValue = "N";
      fields.Add(Consume);

      // Shelf life is stored as text of up to 12 characters, not as a number, with the default
      // string "1d".
      IUDOField ShelfTime = new UDOTableField();
      ShelfTime.SetName("ShelfTime");
      ShelfTime.SetDescription("Shelf Life Time");
      ShelfTime.SetType(BoFieldTypes.db_Alpha);
      ShelfTime.DefaultValue = "1d";
      ShelfTime.SetEditSize(12);
      fields.Add(ShelfTime);

      // Inherit and InheritFromItmGrp carry the same description but are separate columns. Inherit
      // defaults to "Y"; InheritFromItmGrp has no default.
      IUDOField Inherit = new UDOTableField();
      Inherit.SetName("Inherit");
      Inherit.SetDescription("Inherit from Item Group");
      Inherit.SetType(BoFieldTypes.db_Alpha);
      Inherit.DefaultValue = "Y";
      Inherit.SetEditSize(1);
      fields.Add(Inherit);

      IUDOField InheritBatch = new UDOTableField();
      InheritBatch.SetName("InheritBatch");
      InheritBatch.SetDescription("Inherit Batch Template");
      InheritBatch.SetType(BoFieldTypes.db_Alpha);
      InheritBatch.DefaultValue = "Y";
      InheritBatch.SetEditSize(1);
      fields.Add(InheritBatch);

      IUDOField InheritSerial = new UDOTableField();
      InheritSerial.SetName("InheritSerial");
      InheritSerial.SetDescription("Inherit Serial Template");
      InheritSerial.SetType(BoFieldTypes.db_Alpha);
      InheritSerial.DefaultValue = "Y";
      InheritSerial.SetEditSize(1);
      fields.Add(InheritSerial);

      // Is a float with the quantity subtype and no explicit edit size.
      IUDOField BatchSize = new UDOTableField();
      BatchSize.SetName("BatchSize");
      BatchSize.SetDescription("Batch Size");
      BatchSize.SetType(BoFieldTypes.db_Float);
      BatchSize.SetSubType(BoFldSubTypes.st_Quantity);
      fields.Add(BatchSize);

      // BatchQueue is also exposed as the U_BatchQueue find column.
      IUDOField BatchQueue = new UDOTableField();
      BatchQueue.SetName("BatchQueue");
      BatchQueue.SetDescription("Batch Queue Type");
      BatchQueue.SetType(BoFieldTypes.db_Alpha);
      BatchQueue.SetEditSize(1);
      BatchQueue.DefaultValue = "F";
      fields.Add(BatchQueue);

      IUDOField InheritQueue = new UDOTableField();
      InheritQueue.SetName("InheritQueue");
      InheritQueue.SetDescription("Inherit Batch Queue");
      InheritQueue.SetType(BoFieldTypes.db_Alpha);
      InheritQueue.SetEditSize(1);
      InheritQueue.DefaultValue = "Y";
      fields.Add(InheritQueue);

      IUDOField InheritStatus = new UDOTableField();
      InheritStatus.SetName("InheritStatus");
      InheritStatus.SetDescription("Inherit Batch Status");
      InheritStatus.SetType(BoFieldTypes.db_Alpha);
      InheritStatus.SetEditSize(1);
      InheritStatus.DefaultValue = "Y";
      fields.Add(InheritStatus);

      // Two pairs of one-character status defaults follow, one pair for SAP documents and one for
      // PF documents. Each pair defaults its batch status to "R" and its QC status to "P".
      IUDOField SapDfBS = new UDOTableField();
      SapDfBS.SetName("SapDfBS");
      SapDfBS.SetDescription("Sap document Batch status");
      SapDfBS.SetType(BoFieldTypes.db_Alpha);
      SapDfBS.SetEditSize(1);
      SapDfBS.DefaultValue = "R";
      fields.Add(SapDfBS);

      IUDOField SapDfQCS = new UDOTableField();
      SapDfQCS.SetName("SapDfQCS");
      SapDfQCS.SetDescription("Sap document QC Status");
      SapDfQCS.SetType(BoFieldTypes.db_Alpha);
      SapDfQCS.SetEditSize(1);
      SapDfQCS.DefaultValue = "P";
      fields.Add(SapDfQCS);

      IUDOField PFDfBS = new UDOTableField();
      PFDfBS.SetName("PFDfBS");
      PFDfBS.SetDescription("PF Document Batch status");
      PFDfBS.SetType(BoFieldTypes.db_Alpha);
      PFDfBS.SetEditSize(1);
      PFDfBS.DefaultValue = "R";
      fields.Add(PFDfBS);

      IUDOField PFDfQCS = new UDOTableField();
      PFDfQCS.SetName("PFDfQCS");
      PFDfQCS.SetDescription("PF Document QC Status");
      PFDfQCS.SetType(BoFieldTypes.db_Alpha);
      PFDfQCS.SetEditSize(1);
      PFDfQCS.DefaultValue = "P";
      fields.Add(PFDfQCS);

      #region Expiry Date settings

      // Uses the concrete UDOTableField type, which is added to the same List<IUDOField> as the
      // earlier fields.
      UDOTableField ExpireEvaluation = new UDOTableField();
      ExpireEvaluation.SetName("ExpTyp");
      ExpireEvaluation.SetDescription("Expiry Date Evaluation");
      ExpireEvaluation.SetType(BoFieldTypes.db_Alpha);
      ExpireEvaluation.SetEditSize(1);
      ExpireEvaluation.DefaultValue = "N";
      fields.Add(ExpireEvaluation);

      UDOTableField ExpirationDateTemplate = new UDOTableField();
      ExpirationDateTemplate.SetName("ExpTmpl");
      ExpirationDateTemplate.SetDescription("Advanced Expiry Date Template");
      ExpirationDateTemplate.SetType(BoFieldTypes.db_Alpha);
      ExpirationDateTemplate.SetEditSize(30);
      fields.Add(ExpirationDateTemplate);

      #endregion Expiry Date settings

      #region FromPrvFields

      // Is a float with the percentage subtype and an edit size of 11.
      UDOTableField Yield = new UDOTableField();
      Yield.SetName("Yield");
      Yield.SetDescription("Yield Percentage");
      Yield.SetType(BoFieldTypes.db_Float);
      Yield.SetSubType(BoFldSubTypes.st_Percentage);
      Yield.SetEditSize(11);
      fields.Add(Yield);

      UDOTableField IgnoreYield = new UDOTableField();
      IgnoreYield.SetName("IgnoreYield");
      IgnoreYield.SetDescription("Ignore Yield");
      IgnoreYield.SetType(BoFieldTypes.db_Alpha);
      IgnoreYield.SetEditSize(1);
      IgnoreYield.DefaultValue = "N";
      fields.Add(IgnoreYield);

      UDOTableField dftOrigin = new UDOTableField();
      dftOrigin.SetName("DftOrigin");
      dftOrigin.SetDescription("Code of default origin");
      dftOrigin.SetType(BoFieldTypes.db_Alpha);
      dftOrigin.SetEditSize(3);
      fields.Add(dftOrigin);

      UDOTableField inheritFromItmGrp = new UDOTableField();
      inheritFromItmGrp.SetName("InheritFromItmGrp");
      inheritFromItmGrp.SetDescription("Inherit from Item Group");
      inheritFromItmGrp.SetType(BoFieldTypes.db_Alpha);
      inheritFromItmGrp.SetEditSize(1);
      fields.Add(inheritFromItmGrp);

      UDOTableField batchCreate = new UDOTableField();
      batchCreate.SetName("BatchCreate");
      batchCreate.SetDescription("Create Batch On MOR");
      batchCreate.SetType(BoFieldTypes.db_Alpha);
      batchCreate.SetEditSize(1);
      batchCreate.DefaultValue = "N";
      fields.Add(batchCreate);

      UDOTableField genBatchPoint = new UDOTableField();
      genBatchPoint.SetName("GenBatchPoint");
      genBatchPoint.SetDescription("Batch Generation Type");
      genBatchPoint.SetType(BoFieldTypes.db_Alpha);
      genBatchPoint.SetEditSize(1);
      genBatchPoint.DefaultValue = "C";
      fields.Add(genBatchPoint);
      #endregion FromPrvFields

      #region Default costing

      // The costing-type inheritance flag defaults to "Y". The default costing type and price list
      // below have no defaults, while the price list mode defaults to "GL".
      UDOTableField inheritCostingFromItmgrp = new UDOTableField();
      inheritCostingFromItmgrp.SetName("InhCstTpFromItmGrp");
      inheritCostingFromItmgrp.SetDescription("Inherit Costing Details Type");
      inheritCostingFromItmgrp.SetType(BoFieldTypes.db_Alpha);
      inheritCostingFromItmgrp.SetEditSize(1);
      inheritCostingFromItmgrp.DefaultValue = "Y";
      fields.Add(inheritCostingFromItmgrp);

      UDOTableField costingType = new UDOTableField();
      costingType.SetName("DfltCostType");
      costingType.SetDescription("Default Costing Details Type");
      costingType.SetType(BoFieldTypes.db_Alpha);
      costingType.SetEditSize(2);
      fields.Add(costingType);

      UDOTableField costingPriceList = new UDOTableField();
      costingPriceList.SetName("DfltCostPriceList");
      costingPriceList.SetDescription("Default Costing Details Price List");
      costingPriceList.SetType(BoFieldTypes.db_Alpha);
      costingPriceList.SetEditSize(3);
      fields.Add(costingPriceList);

      UDOTableField priceList = new UDOTableField();
      priceList.SetName("DfltPrMod");
      priceList.SetDescription("Default Price List Mode");
      priceList.SetType(BoFieldTypes.db_Alpha);
      priceList.SetEditSize(2);
      priceList.DefaultValue = "GL";
      fields.Add(priceList);

      #endregion Default costing

      return fields;
    }

    /// <summary>
    /// Adds thirteen child table names to ChildTablesClasses. They are plain strings, so the
    /// compiler does not check them against any class, and each must be kept exactly as spelled.
    /// </summary>
    protected override void SetChildTables()
    {
      ChildTablesClasses.AddRange(new[]
      {
                "ItemDetailsRevisionsTable",
                "ItemDetailsAttachmentsTable",
                "ItemDetailsClassifications",
                "ItemDetailsPropertiesTable",
                "ItemDetailsPhrasesTable",
                "ItemDetailsTextTable",
                "ItemDetailsGroupsTable",
                "ItemDetailsAllergensTable",
                "ItemDetailsIngredientsTable",
                "ItemDetialsPackSizesTable",
                "ItemDetailsPropertiesBusinessPartnerRelationsTable",
                "ItemDetailsOriginsTable",
                "ItemDetailsInventoryTable"
            });
    }

    /// <summary>
    /// Performs no post-install work for any version pair.
    /// </summary>
    public override void AfterInstall(double current_version, double Final_Version, object Obj)
    {
    }

    /// <summary>
    /// Runs the data migration only when the doubles compare equal to exactly 1.43 and 1.44. A
    /// single update call from 1.42 to 1.44 therefore skips it, as does any later update.
    /// </summary>
    public override void AfterUpdateTable(double current_version, double Final_Version, object Obj)
    {
      if(current_version == 1.43 && Final_Version == 1.44)
      {
        // Collects all codes first so that the recordset is disposed before any document is loaded
        // or updated.
        var codes = GetCodes();
        foreach(var code in codes)
        {
          // Creates a new document through the factory for each code and casts it with "as" to
          // IItemDetails before loading that code's record.
          IItemDetails itemDetails = UdoFactoryClass.CreateDocument(Token, API.Core.ObjectTypes.ITEM_DETAILS) as IItemDetails;
          itemDetails.GetByKey(code);

          // Reads U_Description from the Revisions collection in the state GetByKey leaves it. A
          // null or empty description leaves U_Remarks as it was loaded.
          if (!string.IsNullOrEmpty(itemDetails.Revisions.UDFItems.Item("U_Description").Value))
          {
            itemDetails.U_Remarks = itemDetails.Revisions.UDFItems.Item("U_Description").Value;
          }

          // Update is called for every record, including those where no description was copied.
          itemDetails.Update();
        }
      }
    }

    private List<string> GetCodes()
    {
      List<string> result = new List<string>();

      // Builds a simple query that selects only the Code column, with no filter.
      var qM = new QueryManager();
      qM.SimpleTableName = "@DORBEFEN_OIDT";
      qM.SetSimpleResultFields("Code");

      // The using block disposes the recordset even though the method returns from inside it.
      using (var records = qM.ExecuteSimpleParameters(Token))
      {
        // Starts at the first row and moves forward until EoF. Fields.Item(0) is the single
        // selected column, Code, converted to a string.
        records.MoveFirst();

        while(!records.EoF)
        {
          result.Add(records.Fields.Item(0).Value.ToString());

          records.MoveNext();
        }

        return result;
      }
    }
  }
}
