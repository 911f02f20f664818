/*
 * Defines the columns, search setup and permissions of a settings table registered as a SAPbobsCOM
 * user-defined master-data object, and seeds default values after install or update.
 * CreateUDOTable calls CreateFieldsForHeaderTable for the column definitions and
 * CreateFindColumnsList for the search columns. It then wraps both in one UDOTable carrying the
 * registration name, the object code and the allowed operations. SetChildTables adds nothing, so
 * the object consists of its header table alone. AfterInstall passes the connection token to
 * Setup.SetPFDefaultSettings. AfterUpdateUDO reruns that step only when @DORBEFEN_CONFIG holds no
 * rows, and then reads the DfltProd setting back.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;

using SAPbobsCOM;

using CylaLia.ProcessForce.API;
using System;

namespace CylaLia.ProcessForce.Database.Tables.Configuration {

	[TableInstall]
	public partial class ConfigurationTable : UDOManager {

		/// <summary>
		/// The connection goes straight to the UDOManager base constructor and nothing else is
		/// initialised here. The Token used by the query methods further down is not declared in
		/// this class body, so it is inherited rather than built from this argument here.
		/// </summary>
		public ConfigurationTable(IUIDIConnection conn) : base(conn) {
		}

		/// <summary>
		/// This stays empty because the object has no line tables. Every setting is a column on the
		/// single header table built by CreateFieldsForHeaderTable, so adding a child table would
		/// mean filling in this override.
		/// </summary>
		protected override void SetChildTables() {
		}

		/// <summary>
		/// Builds the header table's columns in a fixed order, one UDOTableField per setting, and
		/// follows the same recipe each time: set a name, usually a description, a BoFieldTypes
		/// type, and optionally an edit size and a default value string, then add it. Nothing here
		/// checks names or sizes; whatever is set is passed on unchanged to UDOTable in
		/// CreateUDOTable. A new list and new field objects are created on every call, so repeated
		/// calls share no state.
		/// </summary>
		private List<IUDOField> CreateFieldsForHeaderTable() {
			// Every field definition below is appended here, and the order of appends is the order
			// in which the fields reach the UDOTable constructor.
			List<IUDOField> listaPolTabela = new List<IUDOField>();

			// The variable field is reused for many entries, but each block starts with new
			// UDOTableField. Every list element is therefore a separate object, and reassigning
			// field later never alters an entry that is already added. DbVer is one of the few
			// entries with no description set.
			IUDOField field = new UDOTableField();
			field.SetName("DbVer");
			// db_Alpha is a fixed-size text column. The edit size on the next line caps it at 50
			// characters, the same width used for the item-code fields further down.
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// The four default formula fields use db_Memo for long text, so no edit size is set on
			// them. The four yield formula fields further down follow the same pattern.
			field.SetName("DflMatExpr");
			field.SetDescription("Material Default Formula");
			field.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("DflCoPExpr");
			field.SetDescription("CoProduct Default Formula");
			field.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("DflScrExpr");
			field.SetDescription("Scrap Default Formula");
			field.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("DflPhaExpr");
			field.SetDescription("Phantom Default Formula");
			field.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(field);

			// This is a one-character alpha column, the width used throughout this list for
			// single-letter switches. No DefaultValue is assigned here, so this code supplies no
			// default for it.
			field = new UDOTableField();
			field.SetName("DfltProd");
			field.SetDescription("Default Production");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			// The batch and serial template fields are both 30 characters wide, the same width
			// later used for AdvExpDetTmpl.
			field = new UDOTableField();
			field.SetName("BtchTmpl");
			field.SetDescription("Batch Template");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(30);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("SrlTmpl");
			field.SetDescription("Serial Template");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(30);
			listaPolTabela.Add(field);

			// ProdOrdSync, UCSOL, DURSO, SaveSnBnForLoc, EnableLoc, BomSync and
			// BackflDistribRulesFromHead are one-character flags with no DefaultValue. Starting at
			// Expiry, most flags set an explicit default.
			field = new UDOTableField();
			field.SetName("ProdOrdSync");
			field.SetDescription("Production Order Sync.");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("UCSOL");
			field.SetDescription("Forbid Changing Sales Order Line");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("DURSO");
			field.SetDescription("Dont update references on Sales Order");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("SaveSnBnForLoc");
			field.SetDescription("Save SN and BN for Locations");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("EnableLoc");
			field.SetDescription("Enable Locations");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			// The MRP series fields are numeric with edit size 11, the width used by most numeric
			// fields in this list, including the QC group fields, TaskListID and the timeout
			// fields.
			field = new UDOTableField();
			field.SetName("MrpCoProdSeries");
			field.SetDescription("Series for MRP CoProducts");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			// This item code field is 50 characters wide, the same width as MrpHrItemCode and the
			// roll-over item range fields, so values copied between them fit.
			field = new UDOTableField();
			field.SetName("MrpCoProdItemCode");
			field.SetDescription("Item code for MRP CoProducts");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("BomSync");
			field.SetDescription("Bill of Materials Sync.");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("MrpMorSeries");
			field.SetDescription("Series for MRP Man. Orders");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("MrpPrOrdSeries");
			field.SetDescription("Series for MRP Prod. Orders");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			// CADimId is numeric with edit size 1, so the column is only one digit wide, unlike
			// the 11-digit identifier fields around it.
			field = new UDOTableField();
			field.SetName("CADimId");
			field.SetDescription("Cost Accounting Dimension Id");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("BackflDistribRulesFromHead");
			field.SetDescription("Backfl Distrib Rules from Head");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("QcRscGrp");
			field.SetDescription("QC Resource Group");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("QcItmGrp");
			field.SetDescription("QC Item Group");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// LicSrvAddr and the later LicServer field both allow 254 characters, the widest alpha
			// size in this list; AEAddress uses the same width.
			field.SetName("LicSrvAddr");
			field.SetDescription("Licence server address");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(254);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// InspDays, ExpWarn and ConsWarn are the only numeric fields here with edit size 8,
			// and none of the three sets a default value.
			field.SetName("InspDays");
			field.SetDescription("Days between Inspection");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(8);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ExpWarn");
			field.SetDescription("Warning Prior Expiry Days");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(8);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ConsWarn");
			field.SetDescription("Warning Prior Consume Days");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(8);
			listaPolTabela.Add(field);

			// From here on, flags usually carry an explicit DefaultValue of "N" or "Y". The value
			// is always assigned as a string, including on numeric and float fields further down,
			// for example "0", "-1" and "300".
			field = new UDOTableField();
			field.SetName("Expiry");
			field.SetDescription("Expiry Date");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("Consume");
			field.SetDescription("Consume by Date");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// ShelfTime is a 12-character text column whose default "1d" is stored as text, not as
			// a number. Unlike most blocks, DefaultValue is assigned before SetEditSize here.
			field.SetName("ShelfTime");
			field.SetDescription("Shelf Life Time");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "1d";
			field.SetEditSize(12);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("UseTCTotalPrice");
			field.SetDescription("Use TC Total Price");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PstResConf");
			field.SetDescription("Post resources confirmation");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// GantResXFld holds a field name as text within 20 characters, and defaults to
			// "DocNum".
			field.SetName("GantResXFld");
			field.SetDescription("Gant Resource Field");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			field.DefaultValue = "DocNum";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PostWiPVar");
			field.SetDescription("Post WiP variance");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// EvalType, CPEvalType and SCEvalType are one-character fields that all default to
			// "C", so new settings start with the same evaluation type for receipts, coproducts
			// and scrap.
			field.SetName("EvalType");
			field.SetDescription("Prod Receipt Eval Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "C";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("CPEvalType");
			field.SetDescription("Coproduct Eval Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "C";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("SCEvalType");
			field.SetDescription("Scrap Eval Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "C";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// LicServer overlaps in purpose with LicSrvAddr above and has the same width, but only
			// LicServer carries a default value.
			field.SetName("LicServer");
			field.SetDescription("License server address");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(254);
			field.DefaultValue = "localhost";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// The port is stored as a 10-character alpha string rather than a numeric column, so
			// its default is also written as text.
			field.SetName("LicSerPort");
			field.SetDescription("License server port");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(10);
			field.DefaultValue = "30002";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// The issue settings come in pairs: ManIssType with ManIssVis, and BackIssType with
			// BackIssVis. Both types default to "N", while the behaviour fields default to "D" and
			// "Y" respectively.
			field.SetName("ManIssType");
			field.SetDescription("Manual Issues Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("NoColorBatches");
			field.SetDescription("No Color Batches");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ManIssVis");
			field.SetDescription("Manual Issues Behaviour");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "D";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("BackIssType");
			field.SetDescription("Backflush Issues Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("BackIssVis");
			field.SetDescription("Backflush Issues Behaviour");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// The batch and QC status defaults are set twice, once for Sap documents and once for
			// PF documents, using "R" for batch status and "P" for QC status in both pairs.
			field.SetName("SapDfBS");
			field.SetDescription("Sap document Batch status");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "R";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("SapDfQCS");
			field.SetDescription("Sap document QC Status");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "P";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PFDfBS");
			field.SetDescription("PF Document Batch status");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "R";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PFDfQCS");
			field.SetDescription("PF Document QC Status");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "P";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// BatchCreate is the last entry built through the shared field variable before a run
			// of blocks that declare their own locals; the resulting list entries are identical in
			// kind.
			field.SetName("BatchCreate");
			field.SetDescription("Create Batch On MOR");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// This block and many after it declare a new local (udoFieldTable, udoField1 to
			// udoField67) instead of reusing field. The effect is the same, because each local
			// receives its own new UDOTableField and is added exactly once.
			UDOTableField udoFieldTable = new UDOTableField();
			udoFieldTable.SetName("ProDocType");
			udoFieldTable.SetDescription("Procurement Document Type");
			udoFieldTable.SetType(BoFieldTypes.db_Alpha);
			// ProDocType is two characters wide so that its two-letter default "PR" fits.
			udoFieldTable.SetEditSize(2);
			udoFieldTable.DefaultValue = "PR";
			listaPolTabela.Add(udoFieldTable);

			// The four procurement series fields are numeric but set no edit size and no default,
			// unlike the MRP series fields above, which fix the width at 11.
			UDOTableField udoFieldTableSeriePR = new UDOTableField();
			udoFieldTableSeriePR.SetName("ProSrsPurReq");
			udoFieldTableSeriePR.SetDescription("Pro. Purchase Request Series");
			udoFieldTableSeriePR.SetType(BoFieldTypes.db_Numeric);
			listaPolTabela.Add(udoFieldTableSeriePR);

			UDOTableField udoFieldTableSeriePO = new UDOTableField();
			udoFieldTableSeriePO.SetName("ProSrsPurOrd");
			udoFieldTableSeriePO.SetDescription("Pro. Purchase Order Series");
			udoFieldTableSeriePO.SetType(BoFieldTypes.db_Numeric);
			listaPolTabela.Add(udoFieldTableSeriePO);

			UDOTableField udoFieldTableSerieGR = new UDOTableField();
			udoFieldTableSerieGR.SetName("ProSrsGoodsRcpPO");
			udoFieldTableSerieGR.SetDescription("Pro. Goods Receipt PO Series");
			udoFieldTableSerieGR.SetType(BoFieldTypes.db_Numeric);
			listaPolTabela.Add(udoFieldTableSerieGR);

			UDOTableField udoFieldTableSerieGRD = new UDOTableField();
			udoFieldTableSerieGRD.SetName("ProSrsGoodsReturn");
			udoFieldTableSerieGRD.SetDescription("Pro. Goods Return Series");
			udoFieldTableSerieGRD.SetType(BoFieldTypes.db_Numeric);
			listaPolTabela.Add(udoFieldTableSerieGRD);

			// ProCreateDocSchMOR, SbcntCrtGrPO and SbcntCnlGrPO are one-character flags that all
			// default to "N".
			UDOTableField udoField = new UDOTableField();
			udoField.SetName("ProCreateDocSchMOR");
			udoField.SetDescription("Create Doc. After Sched. MOR");
			udoField.SetType(BoFieldTypes.db_Alpha);
			udoField.SetEditSize(1);
			udoField.DefaultValue = "N";
			listaPolTabela.Add(udoField);

			UDOTableField udoField1 = new UDOTableField();
			udoField1.SetName("SbcntCrtGrPO");
			udoField1.SetDescription("Auto-Create Goods Receipt PO");
			udoField1.SetType(BoFieldTypes.db_Alpha);
			udoField1.SetEditSize(1);
			udoField1.DefaultValue = "N";
			listaPolTabela.Add(udoField1);

			UDOTableField udoField2 = new UDOTableField();
			udoField2.SetName("SbcntCnlGrPO");
			udoField2.SetDescription("Cancel Goods Receipt PO in RollBack");
			udoField2.SetType(BoFieldTypes.db_Alpha);
			udoField2.SetEditSize(1);
			udoField2.DefaultValue = "N";
			listaPolTabela.Add(udoField2);

			// PoExMoDlDt is two characters wide, which fits its two-letter default "RQ".
			field = new UDOTableField();
			field.SetName("PoExMoDlDt");
			field.SetDescription("PO Delivery Date source");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(2);
			field.DefaultValue = "RQ";
			listaPolTabela.Add(field);

			// BatchQueue defaults to "F", AABPOMth to "N" and OMSOAMth to "B", so each setting has
			// its own letter code.
			field = new UDOTableField();
			field.SetName("BatchQueue");
			field.SetDescription("Batch Queue Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "F";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("AABPOMth");
			field.SetDescription("Auto Allocation Batch Pick Order Method");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("OMSOAMth");
			field.SetDescription("On Material Selection Overwrite Action");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "B";
			listaPolTabela.Add(field);

			// The revision defaults are "code00" within a 20-character code and "default" within a
			// 100-character name.
			field = new UDOTableField();
			field.SetName("RevCode");
			field.SetDescription("Revision Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(20);
			field.DefaultValue = "code00";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("RevName");
			field.SetDescription("Revision Name");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(100);
			field.DefaultValue = "default";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("SynchDueDate");
			field.SetDescription("Synchronization Due Date");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "R";
			listaPolTabela.Add(field);

			// The three MRP vendor and lead-time flags that follow all default to "N".
			UDOTableField udoField3 = new UDOTableField();
			udoField3.SetName("MrpCreateVendorRow");
			udoField3.SetDescription("Create Rows for Item Vendors");
			udoField3.SetType(BoFieldTypes.db_Alpha);
			udoField3.SetEditSize(1);
			udoField3.DefaultValue = "N";
			listaPolTabela.Add(udoField3);

			UDOTableField udoField4 = new UDOTableField();
			udoField4.SetName("MrpLTPuDo");
			udoField4.SetDescription("In Lead Time for purchase doc");
			udoField4.SetType(BoFieldTypes.db_Alpha);
			udoField4.SetEditSize(1);
			udoField4.DefaultValue = "N";
			listaPolTabela.Add(udoField4);

			UDOTableField udoField5 = new UDOTableField();
			udoField5.SetName("MrpLTInTr");
			udoField5.SetDescription("In Lead Time for inventory tra");
			udoField5.SetType(BoFieldTypes.db_Alpha);
			udoField5.SetEditSize(1);
			udoField5.DefaultValue = "N";
			listaPolTabela.Add(udoField5);

			UDOTableField udoField6 = new UDOTableField();
			udoField6.SetName("IssueResidualQuantity");
			udoField6.SetDescription("Issue Residual Quantity");
			udoField6.SetType(BoFieldTypes.db_Alpha);
			udoField6.SetEditSize(1);
			udoField6.DefaultValue = "N";
			listaPolTabela.Add(udoField6);

			UDOTableField udoField7 = new UDOTableField();
			udoField7.SetName("NoCorrectedFixedBackflush");
			udoField7.SetDescription("Dont use Corrected Fx Backfl");
			udoField7.SetType(BoFieldTypes.db_Alpha);
			udoField7.SetEditSize(1);
			udoField7.DefaultValue = "N";
			listaPolTabela.Add(udoField7);

			// The description of UpdateTransID repeats its field name instead of giving a longer
			// label.
			UDOTableField udoField8 = new UDOTableField();
			udoField8.SetName("UpdateTransID");
			udoField8.SetDescription("UpdateTransID");
			udoField8.SetType(BoFieldTypes.db_Alpha);
			udoField8.SetEditSize(1);
			udoField8.DefaultValue = "N";
			listaPolTabela.Add(udoField8);

			UDOTableField udoField9 = new UDOTableField();
			udoField9.SetName("EpDateEval");
			udoField9.SetDescription("Expiry Date Evaluation");
			udoField9.SetType(BoFieldTypes.db_Alpha);
			udoField9.SetEditSize(1);
			udoField9.DefaultValue = "N";
			listaPolTabela.Add(udoField9);

			// AdvExpDetTmpl is 30 characters wide and has no default, which matches the width of
			// the batch and serial template fields.
			UDOTableField udoField10 = new UDOTableField();
			udoField10.SetName("AdvExpDetTmpl");
			udoField10.SetDescription("Advanced Expiry Date Template");
			udoField10.SetType(BoFieldTypes.db_Alpha);
			udoField10.SetEditSize(30);
			listaPolTabela.Add(udoField10);

			UDOTableField udoField11 = new UDOTableField();
			udoField11.SetName("UseMultiFixVarCost");
			udoField11.SetDescription("Use Multistr. Fixed/Var. Cost");
			udoField11.SetType(BoFieldTypes.db_Alpha);
			udoField11.SetEditSize(1);
			udoField11.DefaultValue = "N";
			listaPolTabela.Add(udoField11);

			UDOTableField udoField12 = new UDOTableField();
			udoField12.SetName("EnableRCTUpdFor000");
			udoField12.SetDescription("Enable Res. Cost. Upd. For 000");
			udoField12.SetType(BoFieldTypes.db_Alpha);
			udoField12.SetEditSize(1);
			udoField12.DefaultValue = "N";
			listaPolTabela.Add(udoField12);

			// ShowResourceMenu is a one-character flag with no DefaultValue, unlike the flags
			// around it that default to "N".
			UDOTableField udoField13 = new UDOTableField();
			udoField13.SetName("ShowResourceMenu");
			udoField13.SetDescription("Show the Resources Menu");
			udoField13.SetType(BoFieldTypes.db_Alpha);
			udoField13.SetEditSize(1);
			listaPolTabela.Add(udoField13);

			UDOTableField udoField14 = new UDOTableField();
			udoField14.SetName("EnableMultiTestRes");
			udoField14.SetDescription("Enable Multiple Test Results");
			udoField14.SetType(BoFieldTypes.db_Alpha);
			udoField14.SetEditSize(1);
			udoField14.DefaultValue = "N";
			listaPolTabela.Add(udoField14);

			UDOTableField udoField15 = new UDOTableField();
			udoField15.SetName("ReleaseBatchesOnQCTestPass");
			udoField15.SetDescription("Release Batches On QC Test Pass");
			udoField15.SetType(BoFieldTypes.db_Alpha);
			udoField15.SetEditSize(1);
			udoField15.DefaultValue = "N";
			listaPolTabela.Add(udoField15);

			UDOTableField udoField16 = new UDOTableField();
			udoField16.SetName("BlockBatchesOnQCTestFail");
			udoField16.SetDescription("Block Batches On QCTest Fail");
			udoField16.SetType(BoFieldTypes.db_Alpha);
			udoField16.SetEditSize(1);
			udoField16.DefaultValue = "N";
			listaPolTabela.Add(udoField16);

			UDOTableField udoField17 = new UDOTableField();
			udoField17.SetName("AutoCreateQCTestDocuments");
			udoField17.SetDescription("Auto Create QC Test Documents");
			udoField17.SetType(BoFieldTypes.db_Alpha);
			udoField17.SetEditSize(1);
			udoField17.DefaultValue = "N";
			listaPolTabela.Add(udoField17);

			// DefaultPropertyTestStatus defaults to "T" rather than to one of the Y/N values used
			// by the neighbouring QC flags.
			UDOTableField udoField18 = new UDOTableField();
			udoField18.SetName("DefaultPropertyTestStatus");
			udoField18.SetDescription("Default Property Test Status");
			udoField18.SetType(BoFieldTypes.db_Alpha);
			udoField18.SetEditSize(1);
			udoField18.DefaultValue = "T";
			listaPolTabela.Add(udoField18);

			// Both MOR status fields are two characters wide and default to "NO", so each default
			// fills the full width of its column.
			UDOTableField udoField19 = new UDOTableField();
			udoField19.SetName("MORStatusToCreateQCTestDocument");
			udoField19.SetDescription("MOR Status To Create QC Test Document");
			udoField19.SetType(BoFieldTypes.db_Alpha);
			udoField19.SetEditSize(2);
			udoField19.DefaultValue = "NO";
			listaPolTabela.Add(udoField19);

			UDOTableField udoField20 = new UDOTableField();
			udoField20.SetName("MORStatusToCreateQCTestDocumentForOperations");
			udoField20.SetDescription("MOR Status To Create QC Test Document For Operations");
			udoField20.SetType(BoFieldTypes.db_Alpha);
			udoField20.SetEditSize(2);
			udoField20.DefaultValue = "NO";
			listaPolTabela.Add(udoField20);

			UDOTableField udoField21 = new UDOTableField();
			udoField21.SetName("UpdateQCTestProtocolsItemsProperties");
			udoField21.SetDescription("Update QC Test Protocols Items Properties");
			udoField21.SetType(BoFieldTypes.db_Alpha);
			udoField21.SetEditSize(1);
			udoField21.DefaultValue = "N";
			listaPolTabela.Add(udoField21);

			UDOTableField udoField22 = new UDOTableField();
			udoField22.SetName("EnableCreateClosedQCTests");
			udoField22.SetDescription("Enable Create Closed QCTests");
			udoField22.SetType(BoFieldTypes.db_Alpha);
			udoField22.SetEditSize(1);
			udoField22.DefaultValue = "N";
			listaPolTabela.Add(udoField22);

			UDOTableField udoField23 = new UDOTableField();
			udoField23.SetName("CreateOneQCTestWhileStatusChange");
			udoField23.SetDescription("Create One QCTest While Status Change");
			udoField23.SetType(BoFieldTypes.db_Alpha);
			udoField23.SetEditSize(1);
			udoField23.DefaultValue = "N";
			listaPolTabela.Add(udoField23);

			UDOTableField udoField24 = new UDOTableField();
			udoField24.SetName("AutoReceipt");
			udoField24.SetDescription("Auto Receipt");
			udoField24.SetType(BoFieldTypes.db_Alpha);
			udoField24.SetEditSize(1);
			udoField24.DefaultValue = "N";
			listaPolTabela.Add(udoField24);

			UDOTableField udoField25 = new UDOTableField();
			udoField25.SetName("AutoIssue");
			udoField25.SetDescription("Auto Issue");
			udoField25.SetType(BoFieldTypes.db_Alpha);
			udoField25.SetEditSize(1);
			udoField25.DefaultValue = "N";
			listaPolTabela.Add(udoField25);

			UDOTableField udoField26 = new UDOTableField();
			udoField26.SetName("PickRevisionManual");
			udoField26.SetDescription("Revision Pick manual");
			udoField26.SetType(BoFieldTypes.db_Alpha);
			udoField26.SetEditSize(1);
			udoField26.DefaultValue = "N";
			listaPolTabela.Add(udoField26);

			UDOTableField udoField27 = new UDOTableField();
			udoField27.SetName("PickRevisionBack");
			udoField27.SetDescription("Revision Pick Backflush");
			udoField27.SetType(BoFieldTypes.db_Alpha);
			udoField27.SetEditSize(1);
			udoField27.DefaultValue = "N";
			listaPolTabela.Add(udoField27);

			// The four yield formulas are memo fields with no size or default, like the formula
			// fields at the top of the list.
			UDOTableField udoField28 = new UDOTableField();
			udoField28.SetName("Dflt_YieldFormula");
			udoField28.SetDescription("Default Yield Formula");
			udoField28.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(udoField28);

			UDOTableField udoField29 = new UDOTableField();
			udoField29.SetName("Dflt_IYieldFormula");
			udoField29.SetDescription("Default Item Yield Formula");
			udoField29.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(udoField29);

			UDOTableField udoField30 = new UDOTableField();
			udoField30.SetName("Dflt_CYieldFormula");
			udoField30.SetDescription("Default Cop Yield Formula");
			udoField30.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(udoField30);

			UDOTableField udoField31 = new UDOTableField();
			udoField31.SetName("Dflt_SYieldFormula");
			udoField31.SetDescription("Default Scrap Yield Formula");
			udoField31.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(udoField31);

			// GenBatchPoint defaults to "C".
			UDOTableField udoField32 = new UDOTableField();
			udoField32.SetName("GenBatchPoint");
			udoField32.SetDescription("Batch Generation Type");
			udoField32.SetType(BoFieldTypes.db_Alpha);
			udoField32.SetEditSize(1);
			udoField32.DefaultValue = "C";
			listaPolTabela.Add(udoField32);

			UDOTableField udoField33 = new UDOTableField();
			udoField33.SetName("PDCSuggestQty");
			udoField33.SetDescription("PDC Suggeesst Picked Qty");
			udoField33.SetType(BoFieldTypes.db_Alpha);
			udoField33.SetEditSize(1);
			udoField33.DefaultValue = "N";
			listaPolTabela.Add(udoField33);

			// PDCAct is a one-digit numeric field that defaults to "0". The next field,
			// PDCActType, reuses the same description.
			UDOTableField udoField34 = new UDOTableField();
			udoField34.SetName("PDCAct");
			udoField34.SetDescription("PDCAct");
			udoField34.SetType(BoFieldTypes.db_Numeric);
			udoField34.SetEditSize(1);
			udoField34.DefaultValue = "0";
			listaPolTabela.Add(udoField34);

			UDOTableField udoField35 = new UDOTableField();
			udoField35.SetName("PDCActType");
			udoField35.SetDescription("PDCAct");
			udoField35.SetType(BoFieldTypes.db_Numeric);
			// Edit size 5 leaves room for the default "-1", so this column starts with a negative
			// value.
			udoField35.SetEditSize(5);
			udoField35.DefaultValue = "-1";
			listaPolTabela.Add(udoField35);

			UDOTableField udoField36 = new UDOTableField();
			udoField36.SetName("PDCDownLogic");
			udoField36.SetDescription("Remove after Posting Down");
			udoField36.SetType(BoFieldTypes.db_Alpha);
			udoField36.SetEditSize(1);
			udoField36.DefaultValue = "N";
			listaPolTabela.Add(udoField36);

			UDOTableField udoField37 = new UDOTableField();
			udoField37.SetName("PDCFutureNotClosed");
			udoField37.SetDescription("treat not closed as future");
			udoField37.SetType(BoFieldTypes.db_Alpha);
			udoField37.SetEditSize(1);
			udoField37.DefaultValue = "N";
			listaPolTabela.Add(udoField37);

			UDOTableField udoField38 = new UDOTableField();
			udoField38.SetName("PDCRaiseDown");
			udoField38.SetDescription("Continue work after Down");
			udoField38.SetType(BoFieldTypes.db_Alpha);
			udoField38.SetEditSize(1);
			udoField38.DefaultValue = "N";
			listaPolTabela.Add(udoField38);

			UDOTableField udoField39 = new UDOTableField();
			udoField39.SetName("PDCPauseAfDown");
			udoField39.SetDescription("Pouse work after Down");
			udoField39.SetType(BoFieldTypes.db_Alpha);
			udoField39.SetEditSize(1);
			udoField39.DefaultValue = "N";
			listaPolTabela.Add(udoField39);

			UDOTableField udoField40 = new UDOTableField();
			udoField40.SetName("SetReSch");
			udoField40.SetDescription("Add Setup when Rescheduling");
			udoField40.SetType(BoFieldTypes.db_Alpha);
			udoField40.SetEditSize(1);
			udoField40.DefaultValue = "N";
			listaPolTabela.Add(udoField40);

			UDOTableField udoField41 = new UDOTableField();
			udoField41.SetName("GLockRT");
			udoField41.SetDescription("Gant Lock registered MOR");
			udoField41.SetType(BoFieldTypes.db_Alpha);
			udoField41.SetEditSize(1);
			udoField41.DefaultValue = "Y";
			listaPolTabela.Add(udoField41);

			// InfoIssPrice is numeric, five digits wide, and defaults to "0".
			UDOTableField udoField42 = new UDOTableField();
			udoField42.SetName("InfoIssPrice");
			udoField42.SetDescription("Info Issue Price List");
			udoField42.SetType(BoFieldTypes.db_Numeric);
			udoField42.SetEditSize(5);
			udoField42.DefaultValue = "0";
			listaPolTabela.Add(udoField42);

			UDOTableField udoField43 = new UDOTableField();
			udoField43.SetName("OvlGntIncCurr");
			udoField43.SetDescription("OvlGntIncCurr");
			udoField43.SetType(BoFieldTypes.db_Alpha);
			udoField43.SetEditSize(1);
			udoField43.DefaultValue = "Y";
			listaPolTabela.Add(udoField43);

			UDOTableField udoField44 = new UDOTableField();
			udoField44.SetName("PDCClChi");
			udoField44.SetDescription("PDCClChi");
			udoField44.SetType(BoFieldTypes.db_Alpha);
			udoField44.SetEditSize(1);
			udoField44.DefaultValue = "N";
			listaPolTabela.Add(udoField44);

			// PDCCusFiVi is a 50-character text field.
			UDOTableField udoField45 = new UDOTableField();
			udoField45.SetName("PDCCusFiVi");
			udoField45.SetDescription("PDC Custom Field View");
			udoField45.SetType(BoFieldTypes.db_Alpha);
			udoField45.SetEditSize(50);
			udoField45.DefaultValue = "";
			listaPolTabela.Add(udoField45);

			UDOTableField udoField46 = new UDOTableField();
			udoField46.SetName("PDWaySet");
			udoField46.SetDescription("PDC Way of Getting Settings");
			udoField46.SetType(BoFieldTypes.db_Alpha);
			udoField46.SetEditSize(1);
			udoField46.DefaultValue = "P";
			listaPolTabela.Add(udoField46);

			// The nine SSC fields are db_Float with the st_Percentage subtype and edit size 3.
			// Eight of them default to "11" and SSCOvQt defaults to "12"; these are plain strings
			// assigned here, and nothing in this class computes them.
			UDOTableField udoField47 = new UDOTableField();
			udoField47.SetName("SSCCmpl");
			udoField47.SetDescription("No of Complaints");
			udoField47.SetType(BoFieldTypes.db_Float);
			udoField47.SetSubType(BoFldSubTypes.st_Percentage);
			udoField47.SetEditSize(3);
			udoField47.DefaultValue = "11";
			listaPolTabela.Add(udoField47);

			UDOTableField udoField48 = new UDOTableField();
			udoField48.SetName("SSCFQCT");
			udoField48.SetDescription("No of Failed QC Tests");
			udoField48.SetType(BoFieldTypes.db_Float);
			udoField48.SetSubType(BoFldSubTypes.st_Percentage);
			udoField48.SetEditSize(3);
			udoField48.DefaultValue = "11";
			listaPolTabela.Add(udoField48);

			UDOTableField udoField49 = new UDOTableField();
			udoField49.SetName("SSCRet");
			udoField49.SetDescription("No of Returns");
			udoField49.SetType(BoFieldTypes.db_Float);
			udoField49.SetSubType(BoFldSubTypes.st_Percentage);
			udoField49.SetEditSize(3);
			udoField49.DefaultValue = "11";
			listaPolTabela.Add(udoField49);

			UDOTableField udoField50 = new UDOTableField();
			udoField50.SetName("SSCOnTime");
			udoField50.SetDescription("No on Time");
			udoField50.SetType(BoFieldTypes.db_Float);
			udoField50.SetSubType(BoFldSubTypes.st_Percentage);
			udoField50.SetEditSize(3);
			udoField50.DefaultValue = "11";
			listaPolTabela.Add(udoField50);

			UDOTableField udoField51 = new UDOTableField();
			udoField51.SetName("SSCEarly");
			udoField51.SetDescription("No Early");
			udoField51.SetType(BoFieldTypes.db_Float);
			udoField51.SetSubType(BoFldSubTypes.st_Percentage);
			udoField51.SetEditSize(3);
			udoField51.DefaultValue = "11";
			listaPolTabela.Add(udoField51);

			UDOTableField udoField52 = new UDOTableField();
			udoField52.SetName("SSCLate");
			udoField52.SetDescription("No Late");
			udoField52.SetType(BoFieldTypes.db_Float);
			udoField52.SetSubType(BoFldSubTypes.st_Percentage);
			udoField52.SetEditSize(3);
			udoField52.DefaultValue = "11";
			listaPolTabela.Add(udoField52);

			UDOTableField udoField53 = new UDOTableField();
			udoField53.SetName("SSCEqQt");
			udoField53.SetDescription("No Equal Quantity");
			udoField53.SetType(BoFieldTypes.db_Float);
			udoField53.SetSubType(BoFldSubTypes.st_Percentage);
			udoField53.SetEditSize(3);
			udoField53.DefaultValue = "11";
			listaPolTabela.Add(udoField53);

			UDOTableField udoField54 = new UDOTableField();
			udoField54.SetName("SSCUdQt");
			udoField54.SetDescription("No Under Quantity");
			udoField54.SetType(BoFieldTypes.db_Float);
			udoField54.SetSubType(BoFldSubTypes.st_Percentage);
			udoField54.SetEditSize(3);
			udoField54.DefaultValue = "11";
			listaPolTabela.Add(udoField54);

			UDOTableField udoField55 = new UDOTableField();
			udoField55.SetName("SSCOvQt");
			udoField55.SetDescription("No Over Quantity");
			udoField55.SetType(BoFieldTypes.db_Float);
			udoField55.SetSubType(BoFldSubTypes.st_Percentage);
			udoField55.SetEditSize(3);
			udoField55.DefaultValue = "12";
			listaPolTabela.Add(udoField55);

			// DfltPrty is a two-digit numeric field that defaults to "1".
			UDOTableField udoField56 = new UDOTableField();
			udoField56.SetName("DfltPrty");
			udoField56.SetDescription("Default priority");
			udoField56.SetType(BoFieldTypes.db_Numeric);
			udoField56.SetEditSize(2);
			udoField56.DefaultValue = "1";
			listaPolTabela.Add(udoField56);

			// LPLBGant defaults to "N", and the MOR list flags that follow default to "Y" for
			// DflCbMor and "N" for LnkChMor.
			UDOTableField udoField57 = new UDOTableField();
			udoField57.SetName("LPLBGant");
			udoField57.SetDescription("Show Planning Board On start");
			udoField57.SetType(BoFieldTypes.db_Alpha);
			udoField57.SetEditSize(1);
			udoField57.DefaultValue = "N";
			listaPolTabela.Add(udoField57);

			UDOTableField udoField58 = new UDOTableField();
			udoField58.SetName("DflCbMor");
			udoField58.SetDescription("Automatically checks MOR in lists");
			udoField58.SetType(BoFieldTypes.db_Alpha);
			udoField58.SetEditSize(1);
			udoField58.DefaultValue = "Y";
			listaPolTabela.Add(udoField58);

			UDOTableField udoField59 = new UDOTableField();
			udoField59.SetName("LnkChMor");
			udoField59.SetDescription("Automatically select linked childs of MOR");
			udoField59.SetType(BoFieldTypes.db_Alpha);
			udoField59.SetEditSize(1);
			udoField59.DefaultValue = "N";
			listaPolTabela.Add(udoField59);

			UDOTableField udoField60 = new UDOTableField();
			udoField60.SetName("DsbCpRv");
			udoField60.SetDescription("Disable copying of the revisions after duplicating the item");
			udoField60.SetType(BoFieldTypes.db_Alpha);
			udoField60.SetEditSize(1);
			udoField60.DefaultValue = "N";
			listaPolTabela.Add(udoField60);

			UDOTableField udoField61 = new UDOTableField();
			udoField61.SetName("SubOprQty");
			udoField61.SetDescription("Subcontracting operation qty");
			udoField61.SetType(BoFieldTypes.db_Alpha);
			udoField61.SetEditSize(1);
			udoField61.DefaultValue = "N";
			listaPolTabela.Add(udoField61);

			UDOTableField udoField62 = new UDOTableField();
			udoField62.SetName("EnableNewCosting");
			udoField62.SetDescription("Enable New Costing Engine");
			udoField62.SetType(BoFieldTypes.db_Alpha);
			udoField62.SetEditSize(1);
			udoField62.DefaultValue = "N";
			listaPolTabela.Add(udoField62);

			UDOTableField udoField63 = new UDOTableField();
			udoField63.SetName("SaveCostingDataCsv");
			udoField63.SetDescription("Save Costing Data in CSV");
			udoField63.SetType(BoFieldTypes.db_Alpha);
			udoField63.SetEditSize(1);
			udoField63.DefaultValue = "N";
			listaPolTabela.Add(udoField63);

			// TaskListID is an 11-digit numeric field that defaults to "-1", like PDCActType
			// above.
			UDOTableField udoField64 = new UDOTableField();
			udoField64.SetName("TaskListID");
			udoField64.SetDescription("PDC Task List ID");
			udoField64.SetType(BoFieldTypes.db_Numeric);
			udoField64.SetEditSize(11);
			udoField64.DefaultValue = "-1";
			listaPolTabela.Add(udoField64);

			// MrpHrItemCode goes back to the shared field variable. It is 50 characters wide with
			// no default, matching MrpCoProdItemCode.
			field = new UDOTableField();
			field.SetName("MrpHrItemCode");
			field.SetDescription("Dummy Header Item Code");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);
			listaPolTabela.Add(field);

			// All three consolidation settings, for purchase, inventory and production, default to
			// "Y".
			UDOTableField udoField65 = new UDOTableField();
			udoField65.SetName("DfltPurchaseCons");
			udoField65.SetDescription("Default Purchase Consolidation");
			udoField65.SetType(BoFieldTypes.db_Alpha);
			udoField65.SetEditSize(1);
			udoField65.DefaultValue = "Y";
			listaPolTabela.Add(udoField65);

			UDOTableField udoField66 = new UDOTableField();
			udoField66.SetName("DfltInventoryCons");
			udoField66.SetDescription("Default Inv. Consolidation");
			udoField66.SetType(BoFieldTypes.db_Alpha);
			udoField66.SetEditSize(1);
			udoField66.DefaultValue = "Y";
			listaPolTabela.Add(udoField66);

			UDOTableField udoField67 = new UDOTableField();
			udoField67.SetName("DfltProdCons");
			udoField67.SetDescription("Default Prod. Consolidation");
			udoField67.SetType(BoFieldTypes.db_Alpha);
			udoField67.SetEditSize(1);
			udoField67.DefaultValue = "Y";
			listaPolTabela.Add(udoField67);

			// The following flags, up to PDCAtIDT, default to "N".
			field = new UDOTableField();
			field.SetName("SbSIssFromProd");
			field.SetDescription("SbS Issue From Production");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("GetDaTfDb");
			field.SetDescription("Get Date and Time From Database Server");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCAtMOR");
			field.SetDescription("Attachment From MOR");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCAtBOM");
			field.SetDescription("Attachment From BOM");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCAtIDT");
			field.SetDescription("Attachment To Item Details");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// PDCMemo is a memo field with no size and no default.
			field = new UDOTableField();
			field.SetName("PDCMemo");
			field.SetDescription("PDCMemo");
			field.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(field);

			// DflSchMtd defaults to "B". The blocks from here to MrpInSemiCr assign DefaultValue
			// before SetEditSize.
			field = new UDOTableField();
			field.SetName("DflSchMtd");
			field.SetDescription("Default Sheduling Methd");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "B";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("UseDflSchMtdInSchBoard");
			field.SetDescription("Use Dflt Sch Mtd in Sch Board");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "N";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("UseRscBlc");
			field.SetDescription("Use Resource Balancing");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "N";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("RelaGant");
			field.SetDescription("MOR relations at Gantt");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "N";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("SumSemiFG");
			field.SetDescription("Sum of Semi-Finished");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "N";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("MrpInSemiCr");
			field.SetDescription("Use MRP Setting in Semi-FG");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "N";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			// TimeZone defaults to "Y", unlike most of the flags around it.
			field = new UDOTableField();
			field.SetName("TimeZone");
			field.SetDescription("TimeZone Enabled");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "Y";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			// The three weighing flags that follow all default to "N".
			field = new UDOTableField();
			field.SetName("PDCSNFWG");
			field.SetDescription("Show Not Finished Weight Documents AfterLogin");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCIsFOE");
			field.SetDescription("Is Force Order Enabled For Weight Document");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCIsPWfI");
			field.SetDescription("Is Precission Weight for Item in Weight Process");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("MrpInSemiMx");
			field.SetDescription("Use MRP Max Qty Setting in Semi-FG");
			field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "N";
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			// ADOConnTimeout and ADOCommandTimeout are 11-digit numeric fields that both default
			// to "0".
			field = new UDOTableField();
			field.SetName("ADOConnTimeout");
			field.SetDescription("ADOConnTimeout");
			field.SetType(BoFieldTypes.db_Numeric);
			field.DefaultValue = "0";
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ADOCommandTimeout");
			field.SetDescription("ADOCommandTimeout");
			field.SetType(BoFieldTypes.db_Numeric);
			field.DefaultValue = "0";
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			// RestoreCostLogData defaults to "Y".
			field = new UDOTableField();
			field.SetName("RestoreCostLogData");
			field.SetDescription("Restore Costing LOG Data");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			// PDCAL is an 11-digit numeric field with no default.
			field = new UDOTableField();
			field.SetName("PDCAL");
			field.SetDescription("Auto Logout After Time Inactivity");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			listaPolTabela.Add(field);

			// The roll-over settings start here: an item range made of two 50-character codes, an
			// item group, properties and warehouses as memo text, and source and target cost
			// categories of three characters each.
			field = new UDOTableField();
			field.SetName("ROItemFrom");
			field.SetDescription("Roll-over Item Code From");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ROItemTo");
			field.SetDescription("Roll-over Item To");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(50);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ROItemGroup");
			field.SetDescription("Roll-over Item Group");
			field.SetType(BoFieldTypes.db_Alpha);
			// ROItemGroup is the only alpha field in this list that calls SetSubType, and it
			// explicitly sets st_None.
			field.SetSubType(BoFldSubTypes.st_None);
			field.SetEditSize(50);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ROItemProperties");
			field.SetDescription("Roll-Over Item Properties");
			field.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ROWarehouses");
			field.SetDescription("Roll-Over Warehouses");
			field.SetType(BoFieldTypes.db_Memo);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ROSourceCostCtg");
			field.SetDescription("Roll-over Source Cost Category");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(3);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ROTargetCostCtg");
			field.SetDescription("Roll-over Target Cost Category");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(3);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			// The roll-over start date and time is kept as 32 characters of text rather than in a
			// db_Date column.
			field.SetName("ROStartDateTime");
			field.SetDescription("Roll-over Start Date and Time");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(32);
			listaPolTabela.Add(field);

			// ROFinished and the four Is...Running fields are one-character flags with no default
			// value.
			field = new UDOTableField();
			field.SetName("ROFinished");
			field.SetDescription("Roll-over Finished?");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("IsRollUpRunning");
			field.SetDescription("Is Cost Roll-up Running?");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("IsRollOverRunning");
			field.SetDescription("Is Cost Roll-over Running?");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("IsItemRestRunning");
			field.SetDescription("Is Item Costing Rest. Running?");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("IsResRestRunning");
			field.SetDescription("Is Res. Costing Rest. Running?");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			// ConnectionId and ConnectionHostName are text fields of 250 characters each.
			field = new UDOTableField();
			field.SetName("ConnectionId");
			field.SetDescription("Connection ID");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(250);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ConnectionHostName");
			field.SetDescription("Connection Host Name");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(250);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCSynchLines");
			field.SetDescription("Synchronization labour tile times with master tile times");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// UseSapDtrmndPrice defaults to "N" and PDCBlockTimeType to "A".
			field = new UDOTableField();
			field.SetName("UseSapDtrmndPrice");
			field.SetDescription("Use SAP Determined Price");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCBlockTimeType");
			field.SetDescription("PDC Block Time Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "A";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("UpgrdTRT");
			field.SetDescription("UpgrdTRT");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("EnDrpShip");
			field.SetDescription("Enable integration with Nota Fiscal");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// DflDropShip is eight characters wide, the only alpha field here with that width.
			field = new UDOTableField();
			field.SetName("DflDropShip");
			field.SetDescription("Default DropShip");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(8);
			field.DefaultValue = "";
			listaPolTabela.Add(field);

			// CopyQCRsltToBatch and ForceReasonIfPropertyTestFailed both default to "N".
			field = new UDOTableField();
			field.SetName("CopyQCRsltToBatch");
			field.SetDescription("Copy QCTest Results to Batch");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ForceReasonIfPropertyTestFailed");
			field.SetDescription("Force Reason If Property Test Failed");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// DflGanttPeriod defaults to "D".
			field = new UDOTableField();
			field.SetName("DflGanttPeriod");
			field.SetDescription("Default Gantt Period");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "D";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCForceTare");
			field.SetDescription("Force tare between each weighing");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// HideSlsOrdrCntrls, CopyClsfPickRcpt and EnableRefMorPlnCst are one-character fields
			// with no default.
			field = new UDOTableField();
			field.SetName("HideSlsOrdrCntrls");
			field.SetDescription("Hide PF controls on the Sales Order form");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCShowAllTasks");
			field.SetDescription("Show all tasks on employee panel in PDC");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("CopyClsfPickRcpt");
			field.SetDescription("Copy Clsf. During Pick Receipt");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("EnableRefMorPlnCst");
			field.SetDescription("Enable MOR Planned Costs Refreshing");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			listaPolTabela.Add(field);

			// RefreshMorPlnCosts is two characters wide and also has no default.
			field = new UDOTableField();
			field.SetName("RefreshMorPlnCosts");
			field.SetDescription("Refresh MOR Planned Costs");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(2);
			listaPolTabela.Add(field);

			// EnableAE defaults to "N", and the AE address that follows allows 254 characters.
			field = new UDOTableField();
			field.SetName("EnableAE");
			field.SetDescription("Enable AppEngine?");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("AEAddress");
			field.SetDescription("AE server address");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(254);
			field.DefaultValue = "";
			listaPolTabela.Add(field);

			// AEFormOpnMode is two characters wide, but its default "F" uses only one of them.
			field = new UDOTableField();
			field.SetName("AEFormOpnMode");
			field.SetDescription("AE forms opening mode");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(2);
			field.DefaultValue = "F";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("ForceClassIfCategoryIsSelected");
			field.SetDescription("Force Class if Category is selected");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// PDPaAfD defaults to "A" and AskInBatchAlloc to "N".
			field = new UDOTableField();
			field.SetName("PDPaAfD");
			field.SetDescription("Action when Down Register");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "A";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("AskInBatchAlloc");
			field.SetDescription("Ask during allocation Batches in Pick Order");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// DfltCostType is two characters wide with the default "AC". DfltCostPriceList, which
			// follows, is three characters wide with no default.
			field = new UDOTableField();
			field.SetName("DfltCostType");
			field.SetDescription("Default Costing Type");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(2);
			field.DefaultValue = "AC";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("DfltCostPriceList");
			field.SetDescription("Default Costing Price List");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(3);
			listaPolTabela.Add(field);

			// AskInQCPoolCreation defaults to "Y".
			field = new UDOTableField();
			field.SetName("AskInQCPoolCreation");
			field.SetDescription("Ask during creation QCTest from QCPoolProtocol");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			// TmpCleanUp is an 11-digit numeric field that defaults to "30".
			field = new UDOTableField();
			field.SetName("TmpCleanUp");
			field.SetDescription("Temp Table Cleanup time");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			field.DefaultValue = "30";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("MOWizExternal");
			field.SetDescription("MOWizard external algorithm");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// PDCReceiptMode and PDCIssueMode both default to "A", and PDCWeightRangeMode further
			// down defaults to "B".
			field = new UDOTableField();
			field.SetName("PDCReceiptMode");
			field.SetDescription("PDCReceiptMode");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "A";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCIssueMode");
			field.SetDescription("PDCIssueMode");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "A";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("HdRioRPB");
			field.SetDescription("Hide Resource Information on Resource Planning Board");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// The two M_TIME limits are db_Date fields. They set no edit size and no default.
			field = new UDOTableField();
			field.SetName("M_TIME_LimitFrom");
			field.SetDescription("M_TIME_DIMENSION Limit From");
			field.SetType(BoFieldTypes.db_Date);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("M_TIME_LimitTo");
			field.SetDescription("M_TIME_DIMENSION Limit To");
			field.SetType(BoFieldTypes.db_Date);
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCWeightRangeMode");
			field.SetDescription("PDCWeightRangeMode");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "B";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCConfirmEveryWeight");
			field.SetDescription("PDCConfirmEveryWeight");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("AutoCalcRatio");
			field.SetDescription("Calculate Ratio Automatically");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// UpdateRecEndAfterChangeReqDate and OnlyItemsWithShortageTracking default to "Y",
			// while IncludeObsolDoc and OnlyForShortageSrcWhs default to "N".
			field = new UDOTableField();
			field.SetName("UpdateRecEndAfterChangeReqDate");
			field.SetDescription("UpdateRecEndAfterChangeReqDate");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("OnlyItemsWithShortageTracking");
			field.SetDescription("OnlyItemsWithShortageTracking");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("IncludeObsolDoc");
			field.SetDescription("Include Obsolete Documents");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);


			field = new UDOTableField();
			field.SetName("OnlyForShortageSrcWhs");
			field.SetDescription("Only for shortages Source Warehouse");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// The document-type inclusion flags run from here to InReservInv. Only purchase
			// orders, sales orders and manufacturing orders default to "Y"; every other document
			// type in the group defaults to "N".
			field = new UDOTableField();
			field.SetName("InPurRequest");
			field.SetDescription("Purchase Request");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InPurQuotat");
			field.SetDescription("Purchase Quotation");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InPurOrders");
			field.SetDescription("Purchase Order");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InBlPurAgr");
			field.SetDescription("Blanket Purchase Agreement");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InSalesQuot");
			field.SetDescription("Sales Quotation");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InSalesOrd");
			field.SetDescription("Sales Orders");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InBlSalAgr");
			field.SetDescription("Blanket Sales Agreement");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InManOrd");
			field.SetDescription("Manufacturing Orders");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InStockTrReq");
			field.SetDescription("Stock Transfer Requests");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InRecOrdTrans");
			field.SetDescription("Recurring Order Transactions");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("InReservInv");
			field.SetDescription("Reserve Invoices");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);


			field = new UDOTableField();
			field.SetName("DisRscOccupWrng");
			field.SetDescription("Disable Resource Occupied Warning");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// MRPProcessingMethod and RollbackAllRollUpIfFailed are 10-character text fields with
			// no default.
			field = new UDOTableField();
			field.SetName("MRPProcessingMethod");
			field.SetDescription("Processing Method");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(10);			
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("RollbackAllRollUpIfFailed");
			field.SetDescription("RollbackAllRollUpIfFailed");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(10);
			listaPolTabela.Add(field);

			// RefrMoFrm defaults to "Y", and the PDC warehouse and binding flags after it default
			// to "N".
			field = new UDOTableField();
			field.SetName("RefrMoFrm");
			field.SetDescription("RefreshForm");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "Y";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCAirM");
			field.SetDescription("Allow multiple warehouses in PDC");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCDOb");
			field.SetDescription("Disable automatically loading operation binding items");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("OptFreezeScheduling");
			field.SetDescription("Optimize scheduling for locked operations");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			field = new UDOTableField();
			field.SetName("PDCDfltWhsFromMO");
			field.SetDescription("Get default Warehouse from Manufacturing Order");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// DfltPrMod is two characters wide, which fits its default "GL".
			field = new UDOTableField();
			field.SetName("DfltPrMod");
			field.SetDescription("Default Price List Mode");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(2);
			field.DefaultValue = "GL";
			listaPolTabela.Add(field);

			// GanttMORLimit is an 11-digit numeric field that defaults to "300".
			field = new UDOTableField();
			field.SetName("GanttMORLimit");
			field.SetDescription("Limit Manufacturing Orders in Gantt");
			field.SetType(BoFieldTypes.db_Numeric);
			field.SetEditSize(11);
			field.DefaultValue = "300";
			listaPolTabela.Add(field);

			// MRPDueTime holds a time of day as 10 characters of text and defaults to "00:00".
			field = new UDOTableField();
			field.SetName("MRPDueTime");
			field.SetDescription("MRP Due Time");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(10);
			field.DefaultValue = "00:00";
			listaPolTabela.Add(field);

			// AccSnapIso is the last field added and defaults to "N".
			field = new UDOTableField();
			field.SetName("AccSnapIso");
			field.SetDescription("Accept Snapshot Isolation");
			field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
			field.DefaultValue = "N";
			listaPolTabela.Add(field);

			// Returns the list with every field added above. Nothing is cached, so each call
			// builds new UDOTableField objects.
			return listaPolTabela;
		}

		/// <summary>
		/// Called by the UDOManager base to obtain the object definition. It pairs the header
		/// fields with the find columns, names the table, registers the object and sets its
		/// permissions, and returns a new UDOTable each time.
		/// </summary>
		protected override IUDOTable CreateUDOTable() {
			List<IUDOField> listaPolTabela = CreateFieldsForHeaderTable();
			List<IUDOFindColumn> findColumnsList = CreateFindColumnsList();

			// bott_MasterData makes this a master-data user table. Such tables are keyed by a Code
			// column, which is why Code is the only find column.
			IUDOTable table = new UDOTable(listaPolTabela, findColumnsList, TABLENAME, TABLE_DESC, BoUTBTableType.bott_MasterData);
			// The registered UDO name reuses TABLENAME, so the table and the object share one
			// name; the object code comes from OBJECT_CODE.
			table.RegisteredUDOName = TABLENAME;
			table.RegisteredUDOCode = OBJECT_CODE;
			// Archiving, finding and logging are enabled. Cancel, close, default-form creation,
			// delete and year transfer are disabled, so records cannot be deleted through this
			// object and no default form is requested for it.
			table.CanArchive = BoYesNoEnum.tYES;
			table.CanCancel = BoYesNoEnum.tNO;
			table.CanClose = BoYesNoEnum.tNO;
			table.CanCreateDefaultForm = BoYesNoEnum.tNO;
			table.CanDelete = BoYesNoEnum.tNO;
			table.CanFind = BoYesNoEnum.tYES;
			table.CanLog = BoYesNoEnum.tYES;
			table.CanYearTransfer = BoYesNoEnum.tNO;

			return table;
		}

		/// <summary>
		/// Returns a single find column, Code, for the search view; its description repeats the
		/// alias.
		/// </summary>
		private List<IUDOFindColumn> CreateFindColumnsList() {
			List<IUDOFindColumn> findColumnsList = new List<IUDOFindColumn>();

			IUDOFindColumn findColumn = new UDOFindColumn();
			findColumn.SetColumnAlias("Code");
			findColumn.SetColumnDescription("Code");
			findColumnsList.Add(findColumn);

			return findColumnsList;
		}

		/// <summary>
		/// Ignores the version numbers and the object argument, and always passes the inherited
		/// Token to Setup.SetPFDefaultSettings. AfterUpdateUDO also calls this method when it finds
		/// no settings rows.
		/// </summary>
		public override void AfterInstall(double current_version, double Final_Version, object Obj) {
			CylaLia.Core.DI.Setup.UDO.Setup.SetPFDefaultSettings(Token);
		}

		public override void AfterUpdateUDO(double current_version, double Final_Version, object Obj) {
			// The try block has no catch, so an exception from the query or from the seeding
			// reaches the caller of AfterUpdateUDO, after the empty finally block has run.
			try {
				QueryManager qm = new QueryManager();
				// The leading @ follows the SAPbobsCOM naming of user-defined tables. Only the
				// Code column is requested, because the rows are only counted here.
				qm.SimpleTableName = "@DORBEFEN_CONFIG";
				qm.SetSimpleResultFields(new string[] { "Code" });
				// The using block disposes the record set after the count is checked, so
				// AfterInstall runs while it is still open.
				using (var rs = qm.ExecuteSimpleParameters(Token)) {
					var count = rs.RecordCount;
					// Zero rows means the table exists but holds no settings record, so default
					// seeding runs, as it would after a fresh install. With one or more rows,
					// seeding is skipped and the stored values are left as they are.
					if (count == 0) {
						AfterInstall(current_version, Final_Version, Obj);
					}
				}

				// This read comes after any seeding above, so when the table was just seeded, the
				// newly written values are the ones checked.
				var val = CheckDefaultProductionSettings();

			} finally {
			}
		}

		/// <summary>
		/// Returns true only when the DfltProd setting reads back as a non-empty string. A null or
		/// empty result gives false, for example a flag that was never written.
		/// </summary>
		private bool CheckDefaultProductionSettings() {
			// U_DfltProd is the column for the DfltProd field defined above, because SAPbobsCOM
			// adds the U_ prefix to user-defined field names.
			string val = QueryManager.ExecuteSimpleQuery<string>(Token, "@DORBEFEN_CONFIG", "U_DfltProd");
			if (string.IsNullOrEmpty(val)) return false;
			return true;
		}
	}
}
