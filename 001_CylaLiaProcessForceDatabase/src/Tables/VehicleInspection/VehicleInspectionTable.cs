/*
 * Describes a vehicle inspection record as a document-type user-defined object for the SAP
 * Business One DI API, for the UDOManager base class to use. CreateUDOTable is the override that
 * ties everything together. It first builds one permission entry, then a UDOTable that combines
 * the header fields from GetHeaderFields, the search columns from GetFindColumns and the object's
 * on/off switches. Besides a few identifying fields, the header holds eleven one-character flags
 * that default to N. Each flag has a memo remarks column, and some flags also have reason-code
 * columns. The find aliases repeat the header field names with the U_ prefix, so a rename in one
 * builder has to be made in the other too.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.Database.Tables.VehicleInspection
{
    [TableInstall]
    public partial class VehicleInspectionTable : UDOManager
    {
        /// <summary>
        /// Passes the connection to the UDOManager base unchanged and does no other work.
        /// </summary>
        public VehicleInspectionTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the whole object description in one pass. The authorization list is filled first
        /// because the UDOTable initializer needs the finished list. Then the header fields and
        /// find columns come from the two private builders, and both are handed to the UDOTable
        /// constructor together with the table name, the description and the document table type.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Gets exactly one entry below and is passed whole into the AuthorizationUDO at the
            // end of the initializer.
            List<DocumentAuthorizationInfo> docauth = new List<DocumentAuthorizationInfo>();

            // Each entry ties the table to a permission id under the purchasing parent
            // "DORBEFEN_PRCHS" and links it to this object's code. The object's code must stay in the
            // array so the permission applies to this object. bou_FullReadNone offers the three
            // levels Full, Read Only and None. The numeric argument is passed on as given.
            docauth.Add(new DocumentAuthorizationInfo(
                this.TableName,
                "VehicleInspection",
                "DORBEFEN_PRCHS",
                SAPbobsCOM.BoUPTOptions.bou_FullReadNone,
                2,
                new[]
                {
                    this.UdoCode
                }));

            // bott_Document makes this a document table, which is why the find list can offer
            // DocEntry, DocNum and Series even though none of them is declared among the header
            // fields. ManageSeries tYES lets documents be numbered by series. Archiving,
            // cancelling, year transfer and a generated default form are switched off, while
            // closing, deleting, finding and change logging are switched on. CanFind tYES is what
            // lets the columns from GetFindColumns be used for searching.
            IUDOTable result = new UDOTable(
                this.GetHeaderFields(),
                this.GetFindColumns(),
                this.TableName,
                this.TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_Document)
            {
                RegisteredUDOCode = this.UdoCode,
                RegisteredUDOName = this.UdoDescription,
                ArchiveTableName = this.ArchiveTableName,
                ManageSeries = SAPbobsCOM.BoYesNoEnum.tYES,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCancel = SAPbobsCOM.BoYesNoEnum.tNO,
                CanClose = SAPbobsCOM.BoYesNoEnum.tYES,
                CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO,
                CanDelete = SAPbobsCOM.BoYesNoEnum.tYES,
                CanFind = SAPbobsCOM.BoYesNoEnum.tYES,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce",
                    "Process Force",
                    SAPbobsCOM.BoUPTOptions.bou_FullReadNone,
                    docauth)
            };
            // Returned as the IUDOTable for the UDOManager base; this method only builds objects
            // and makes no call on the connection itself.
            return result;
        }

        /// <summary>
        /// Adds nothing, so this class attaches no child tables and every inspection value is
        /// stored on the header record.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds 51 header columns with one repeated pattern: create a UDOTableField, set its
        /// name, description, type and usually a size, then append it. The name leaves out the U_
        /// prefix that SAP Business One adds to user fields, so the field named Status is searched
        /// as U_Status in GetFindColumns. The list keeps declaration order when it is handed to
        /// UDOTable.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            // A new list with new field objects on each call, so two calls never share field
            // instances.
            List<IUDOField> result = new List<IUDOField>();

            // Two-character status code with no default value set here.
            IUDOField U_Status = new UDOTableField();
            U_Status.SetName("Status");
            U_Status.SetDescription("Status");
            U_Status.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_Status.SetEditSize(2);

            result.Add(U_Status);
            // Date column; like the memo fields, it gets no SetEditSize call.
            IUDOField U_Created = new UDOTableField();
            U_Created.SetName("Created");
            U_Created.SetDescription("Created Date");
            U_Created.SetType(SAPbobsCOM.BoFieldTypes.db_Date);

            result.Add(U_Created);
            // Document code of up to 15 characters; the find list labels this same column Goods
            // Receipt Code.
            IUDOField U_GRCode = new UDOTableField();
            U_GRCode.SetName("GRCode");
            U_GRCode.SetDescription("Document Code");
            U_GRCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_GRCode.SetEditSize(15);

            result.Add(U_GRCode);
            // Object type text of up to 20 characters; it is the only header field that
            // GetFindColumns does not offer as a search column.
            IUDOField U_ObjType = new UDOTableField();
            U_ObjType.SetName("ObjType");
            U_ObjType.SetDescription("Object Type");
            U_ObjType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_ObjType.SetEditSize(20);

            result.Add(U_ObjType);
            // The three vehicle identifiers (license plate, trailer and container) all use the
            // same 25-character edit size.
            IUDOField U_TrLicPl = new UDOTableField();
            U_TrLicPl.SetName("TrLicPl");
            U_TrLicPl.SetDescription("Truck License Plate");
            U_TrLicPl.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_TrLicPl.SetEditSize(25);

            result.Add(U_TrLicPl);
            IUDOField U_TrailNo = new UDOTableField();
            U_TrailNo.SetName("TrailNo");
            U_TrailNo.SetDescription("Trailer Number");
            U_TrailNo.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_TrailNo.SetEditSize(25);

            result.Add(U_TrailNo);
            IUDOField U_ContNo = new UDOTableField();
            U_ContNo.SetName("ContNo");
            U_ContNo.SetDescription("Container Number");
            U_ContNo.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_ContNo.SetEditSize(25);

            result.Add(U_ContNo);
            // First of the eleven inspection flags. Each flag is a one-character alpha column with
            // DefaultValue N and is followed directly by its memo remarks column; Covered, Closed,
            // Clean and Dry have no reason-code columns.
            IUDOField U_Covered = new UDOTableField();
            U_Covered.SetName("Covered");
            U_Covered.SetDescription("Is Covered");
            U_Covered.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_Covered.SetEditSize(1);
            U_Covered.DefaultValue = "N";

            result.Add(U_Covered);
            // Memo columns get no edit size, so the remarks are free text and are not held to the
            // fixed widths set on the alpha fields.
            IUDOField U_CoveredR = new UDOTableField();
            U_CoveredR.SetName("CoveredR");
            U_CoveredR.SetDescription("Covered Remarks");
            U_CoveredR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_CoveredR);
            IUDOField U_Closed = new UDOTableField();
            U_Closed.SetName("Closed");
            U_Closed.SetDescription("Is Closed");
            U_Closed.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_Closed.SetEditSize(1);
            U_Closed.DefaultValue = "N";

            result.Add(U_Closed);
            IUDOField U_ClosedR = new UDOTableField();
            U_ClosedR.SetName("ClosedR");
            U_ClosedR.SetDescription("Closed Remarks");
            U_ClosedR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_ClosedR);
            IUDOField U_Clean = new UDOTableField();
            U_Clean.SetName("Clean");
            U_Clean.SetDescription("Is Clean");
            U_Clean.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_Clean.SetEditSize(1);
            U_Clean.DefaultValue = "N";

            result.Add(U_Clean);
            // This field name starts with a lowercase c, unlike every other name in this list, and
            // GetFindColumns copies it exactly as the alias U_cleanR.
            IUDOField U_CleanR = new UDOTableField();
            U_CleanR.SetName("cleanR");
            U_CleanR.SetDescription("Clean Remarks");
            U_CleanR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_CleanR);
            IUDOField U_Dry = new UDOTableField();
            U_Dry.SetName("Dry");
            U_Dry.SetDescription("Is Dry");
            U_Dry.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_Dry.SetEditSize(1);
            U_Dry.DefaultValue = "N";

            result.Add(U_Dry);
            IUDOField U_DryR = new UDOTableField();
            U_DryR.SetName("DryR");
            U_DryR.SetDescription("Dry Remarks");
            U_DryR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_DryR);
            // ChemSp, Rubbish, SpProd, OdorInsp, PestInsp and PgInsp each also get three
            // reason-code columns, but those are declared together further down rather than next
            // to their flag.
            IUDOField U_ChemSp = new UDOTableField();
            U_ChemSp.SetName("ChemSp");
            U_ChemSp.SetDescription("Is ChemSpills");
            U_ChemSp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_ChemSp.SetEditSize(1);
            U_ChemSp.DefaultValue = "N";

            result.Add(U_ChemSp);
            IUDOField U_ChemSpR = new UDOTableField();
            U_ChemSpR.SetName("ChemSpR");
            U_ChemSpR.SetDescription("Chem Spills Remarks");
            U_ChemSpR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_ChemSpR);
            IUDOField U_Rubbish = new UDOTableField();
            U_Rubbish.SetName("Rubbish");
            U_Rubbish.SetDescription("Is Rubbish");
            U_Rubbish.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_Rubbish.SetEditSize(1);
            U_Rubbish.DefaultValue = "N";

            result.Add(U_Rubbish);
            IUDOField U_RubbishR = new UDOTableField();
            U_RubbishR.SetName("RubbishR");
            U_RubbishR.SetDescription("Rubish Remarks");
            U_RubbishR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_RubbishR);
            IUDOField U_SpProd = new UDOTableField();
            U_SpProd.SetName("SpProd");
            U_SpProd.SetDescription("Is Product Spoiled");
            U_SpProd.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_SpProd.SetEditSize(1);
            U_SpProd.DefaultValue = "N";

            result.Add(U_SpProd);
            IUDOField U_SpProdR = new UDOTableField();
            U_SpProdR.SetName("SpProdR");
            U_SpProdR.SetDescription("Product Spoiled Remarks");
            U_SpProdR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_SpProdR);
            IUDOField U_OdorInsp = new UDOTableField();
            U_OdorInsp.SetName("OdorInsp");
            U_OdorInsp.SetDescription("Is Odor Insp");
            U_OdorInsp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_OdorInsp.SetEditSize(1);
            U_OdorInsp.DefaultValue = "N";

            result.Add(U_OdorInsp);
            IUDOField U_OdorInsR = new UDOTableField();
            U_OdorInsR.SetName("OdorInsR");
            U_OdorInsR.SetDescription("Odor Insp Remarks");
            U_OdorInsR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_OdorInsR);
            IUDOField U_PestInsp = new UDOTableField();
            U_PestInsp.SetName("PestInsp");
            U_PestInsp.SetDescription("Is Pest Insp");
            U_PestInsp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_PestInsp.SetEditSize(1);
            U_PestInsp.DefaultValue = "N";

            result.Add(U_PestInsp);
            IUDOField U_PestInsR = new UDOTableField();
            U_PestInsR.SetName("PestInsR");
            U_PestInsR.SetDescription("Pest Remarks");
            U_PestInsR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_PestInsR);
            IUDOField U_PgInsp = new UDOTableField();
            U_PgInsp.SetName("PgInsp");
            U_PgInsp.SetDescription("Is Pg Insp");
            U_PgInsp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_PgInsp.SetEditSize(1);
            U_PgInsp.DefaultValue = "N";

            result.Add(U_PgInsp);
            IUDOField U_PgInspR = new UDOTableField();
            U_PgInspR.SetName("PgInspR");
            U_PgInspR.SetDescription("Packaing Remarks");
            U_PgInspR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_PgInspR);
            // Declared like the other flags (one character, default N) even though its description
            // reads Temperature; the temperature detail goes into TempR and the reason-code fields
            // further down.
            IUDOField U_Temp = new UDOTableField();
            U_Temp.SetName("Temp");
            U_Temp.SetDescription("Temperature");
            U_Temp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_Temp.SetEditSize(1);
            U_Temp.DefaultValue = "N";

            result.Add(U_Temp);
            IUDOField U_TempR = new UDOTableField();
            U_TempR.SetName("TempR");
            U_TempR.SetDescription("Temperature Remarks");
            U_TempR.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_TempR);
            // Eighteen reason-code columns follow, three for each of chemical spills, rubbish,
            // spoiled product, odor, pest and packaging. All are alpha with a 40-character edit
            // size, and the suffix 1 to 3 is the slot number that matches the numbered entries in
            // GetFindColumns.
            IUDOField U_RC_ChSp1 = new UDOTableField();
            U_RC_ChSp1.SetName("RC_ChSp1");
            U_RC_ChSp1.SetDescription("RC Chem Spills 1");
            U_RC_ChSp1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_ChSp1.SetEditSize(40);

            result.Add(U_RC_ChSp1);
            IUDOField U_RC_ChSp2 = new UDOTableField();
            U_RC_ChSp2.SetName("RC_ChSp2");
            U_RC_ChSp2.SetDescription("RC Chem Spills 2");
            U_RC_ChSp2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_ChSp2.SetEditSize(40);

            result.Add(U_RC_ChSp2);
            IUDOField U_RC_ChSp3 = new UDOTableField();
            U_RC_ChSp3.SetName("RC_ChSp3");
            U_RC_ChSp3.SetDescription("RC Chem Spills 3");
            U_RC_ChSp3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_ChSp3.SetEditSize(40);

            result.Add(U_RC_ChSp3);
            IUDOField U_RC_Rubb1 = new UDOTableField();
            U_RC_Rubb1.SetName("RC_Rubb1");
            U_RC_Rubb1.SetDescription("RC Rubbish 1");
            U_RC_Rubb1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_Rubb1.SetEditSize(40);

            result.Add(U_RC_Rubb1);
            IUDOField U_RC_Rubb2 = new UDOTableField();
            U_RC_Rubb2.SetName("RC_Rubb2");
            U_RC_Rubb2.SetDescription("RC Rubbish 2");
            U_RC_Rubb2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_Rubb2.SetEditSize(40);

            result.Add(U_RC_Rubb2);
            IUDOField U_RC_Rubb3 = new UDOTableField();
            U_RC_Rubb3.SetName("RC_Rubb3");
            U_RC_Rubb3.SetDescription("RC Rubbish 3");
            U_RC_Rubb3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_Rubb3.SetEditSize(40);

            result.Add(U_RC_Rubb3);
            IUDOField U_RC_SpP1 = new UDOTableField();
            U_RC_SpP1.SetName("RC_SpP1");
            U_RC_SpP1.SetDescription("RC Spoiled 1");
            U_RC_SpP1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_SpP1.SetEditSize(40);

            result.Add(U_RC_SpP1);
            IUDOField U_RC_SpP2 = new UDOTableField();
            U_RC_SpP2.SetName("RC_SpP2");
            U_RC_SpP2.SetDescription("RC Spoiled 2");
            U_RC_SpP2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_SpP2.SetEditSize(40);

            result.Add(U_RC_SpP2);
            IUDOField U_RC_SpP3 = new UDOTableField();
            U_RC_SpP3.SetName("RC_SpP3");
            U_RC_SpP3.SetDescription("RC Spoiled 3");
            U_RC_SpP3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_SpP3.SetEditSize(40);

            result.Add(U_RC_SpP3);
            // Odor slots use the shortened stem OdIn, while the flag is OdorInsp; the find aliases
            // repeat RC_OdIn1 to RC_OdIn3 exactly.
            IUDOField U_RC_OdIn1 = new UDOTableField();
            U_RC_OdIn1.SetName("RC_OdIn1");
            U_RC_OdIn1.SetDescription("RC Odor Insp 1");
            U_RC_OdIn1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_OdIn1.SetEditSize(40);

            result.Add(U_RC_OdIn1);
            IUDOField U_RC_OdIn2 = new UDOTableField();
            U_RC_OdIn2.SetName("RC_OdIn2");
            U_RC_OdIn2.SetDescription("RC Odor Insp 2");
            U_RC_OdIn2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_OdIn2.SetEditSize(40);

            result.Add(U_RC_OdIn2);
            IUDOField U_RC_OdIn3 = new UDOTableField();
            U_RC_OdIn3.SetName("RC_OdIn3");
            U_RC_OdIn3.SetDescription("RC Odor Insp 3");
            U_RC_OdIn3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_OdIn3.SetEditSize(40);

            result.Add(U_RC_OdIn3);
            IUDOField U_RC_PeIn1 = new UDOTableField();
            U_RC_PeIn1.SetName("RC_PeIn1");
            U_RC_PeIn1.SetDescription("RC Pest Insp 1");
            U_RC_PeIn1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_PeIn1.SetEditSize(40);

            result.Add(U_RC_PeIn1);
            IUDOField U_RC_PeIn2 = new UDOTableField();
            U_RC_PeIn2.SetName("RC_PeIn2");
            U_RC_PeIn2.SetDescription("RC Pest Insp 2");
            U_RC_PeIn2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_PeIn2.SetEditSize(40);

            result.Add(U_RC_PeIn2);
            IUDOField U_RC_PeIn3 = new UDOTableField();
            U_RC_PeIn3.SetName("RC_PeIn3");
            U_RC_PeIn3.SetDescription("RC Pest Insp 3");
            U_RC_PeIn3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_PeIn3.SetEditSize(40);

            result.Add(U_RC_PeIn3);
            // Packaging slots use the stem PgIn, while the flag itself is PgInsp.
            IUDOField U_RC_PgIn1 = new UDOTableField();
            U_RC_PgIn1.SetName("RC_PgIn1");
            U_RC_PgIn1.SetDescription("RC Package Insp 1");
            U_RC_PgIn1.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_PgIn1.SetEditSize(40);

            result.Add(U_RC_PgIn1);
            IUDOField U_RC_PgIn2 = new UDOTableField();
            U_RC_PgIn2.SetName("RC_PgIn2");
            U_RC_PgIn2.SetDescription("RC Package Insp 2");
            U_RC_PgIn2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_PgIn2.SetEditSize(40);

            result.Add(U_RC_PgIn2);
            IUDOField U_RC_PgIn3 = new UDOTableField();
            U_RC_PgIn3.SetName("RC_PgIn3");
            U_RC_PgIn3.SetDescription("RC Package Insp 3");
            U_RC_PgIn3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RC_PgIn3.SetEditSize(40);

            result.Add(U_RC_PgIn3);
            // Temperature has its own reason-code layout: this one 9-character alpha field plus
            // two numbered fields, in place of three 40-character slots.
            IUDOField U_RCTemp = new UDOTableField();
            U_RCTemp.SetName("RCTemp");
            U_RCTemp.SetDescription("ReasonCodes Temperature");
            U_RCTemp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            U_RCTemp.SetEditSize(9);

            result.Add(U_RCTemp);
            // Unlike the other reason-code slots, both temperature slots are declared as memo with
            // subtype st_None and an edit size of 4.
            IUDOField U_RC_Temp1 = new UDOTableField();
            U_RC_Temp1.SetName("RC_Temp1");
            U_RC_Temp1.SetDescription("RC Temperature 1");
            U_RC_Temp1.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            U_RC_Temp1.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            U_RC_Temp1.SetEditSize(4);

            result.Add(U_RC_Temp1);
            IUDOField U_RC_Temp2 = new UDOTableField();
            U_RC_Temp2.SetName("RC_Temp2");
            U_RC_Temp2.SetDescription("RC Temperature 2");
            U_RC_Temp2.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            U_RC_Temp2.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            U_RC_Temp2.SetEditSize(4);

            result.Add(U_RC_Temp2);
            // General remarks for the whole inspection, as a free-text memo with no default.
            IUDOField U_Rmrks = new UDOTableField();
            U_Rmrks.SetName("Rmrks");
            U_Rmrks.SetDescription("Remarks");
            U_Rmrks.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);

            result.Add(U_Rmrks);

            // Returned in declaration order to the UDOTable constructor in CreateUDOTable.
            return result;
        }

        /// <summary>
        /// Lists the columns offered when searching for an inspection, each given as an alias plus
        /// a label. The first three are system columns of a document table; the rest are header
        /// fields with the U_ prefix. Labels here are set apart from the field descriptions, so
        /// Created Date shows as created and Document Code as Goods Receipt Code.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            // DocEntry and DocNum share the label Document No.; DocEntry is the internal key and
            // DocNum the number taken from the series that ManageSeries switches on.
            IUDOFindColumn docentry = new UDOFindColumn();
            docentry.SetColumnAlias("DocEntry");
            docentry.SetColumnDescription("Document No.");
            result.Add(docentry);

            IUDOFindColumn docnum = new UDOFindColumn();
            docnum.SetColumnAlias("DocNum");
            docnum.SetColumnDescription("Document No.");
            result.Add(docnum);

            // Series can be searched on because ManageSeries is tYES in CreateUDOTable.
            IUDOFindColumn series = new UDOFindColumn();
            series.SetColumnAlias("Series");
            series.SetColumnDescription("Series");
            result.Add(series);

            // From here on, each alias is U_ followed by a name set in GetHeaderFields; for
            // example, SetName("TrLicPl") gives the alias U_TrLicPl. An alias with no matching
            // field would refer to a column the table does not have.
            IUDOFindColumn U_Status = new UDOFindColumn();
            U_Status.SetColumnAlias("U_Status");
            U_Status.SetColumnDescription("Status");
            result.Add(U_Status);

            IUDOFindColumn U_Created = new UDOFindColumn();
            U_Created.SetColumnAlias("U_Created");
            U_Created.SetColumnDescription("created");
            result.Add(U_Created);

            IUDOFindColumn U_GRCode = new UDOFindColumn();
            U_GRCode.SetColumnAlias("U_GRCode");
            U_GRCode.SetColumnDescription("Goods Receipt Code");
            result.Add(U_GRCode);

            IUDOFindColumn U_TrLicPl = new UDOFindColumn();
            U_TrLicPl.SetColumnAlias("U_TrLicPl");
            U_TrLicPl.SetColumnDescription("Truck License Plate");
            result.Add(U_TrLicPl);

            IUDOFindColumn U_TrailNo = new UDOFindColumn();
            U_TrailNo.SetColumnAlias("U_TrailNo");
            U_TrailNo.SetColumnDescription("Trailer Number");
            result.Add(U_TrailNo);

            IUDOFindColumn U_ContNo = new UDOFindColumn();
            U_ContNo.SetColumnAlias("U_ContNo");
            U_ContNo.SetColumnDescription("Container Number");
            result.Add(U_ContNo);

            // Covered, Closed, Clean and Dry have no reason codes, so each of them is followed
            // directly by its remarks column.
            IUDOFindColumn U_Covered = new UDOFindColumn();
            U_Covered.SetColumnAlias("U_Covered");
            U_Covered.SetColumnDescription("Covered");
            result.Add(U_Covered);

            IUDOFindColumn U_CoveredR = new UDOFindColumn();
            U_CoveredR.SetColumnAlias("U_CoveredR");
            U_CoveredR.SetColumnDescription("Covered Remarks");
            result.Add(U_CoveredR);

            IUDOFindColumn U_Closed = new UDOFindColumn();
            U_Closed.SetColumnAlias("U_Closed");
            U_Closed.SetColumnDescription("Closed");
            result.Add(U_Closed);

            IUDOFindColumn U_ClosedR = new UDOFindColumn();
            U_ClosedR.SetColumnAlias("U_ClosedR");
            U_ClosedR.SetColumnDescription("Closed Remarks");
            result.Add(U_ClosedR);

            IUDOFindColumn U_Clean = new UDOFindColumn();
            U_Clean.SetColumnAlias("U_Clean");
            U_Clean.SetColumnDescription("Clean");
            result.Add(U_Clean);

            // The alias keeps the lowercase c of the field name cleanR exactly as it was declared.
            IUDOFindColumn U_CleanR = new UDOFindColumn();
            U_CleanR.SetColumnAlias("U_cleanR");
            U_CleanR.SetColumnDescription("Clean Remarks");
            result.Add(U_CleanR);

            IUDOFindColumn U_Dry = new UDOFindColumn();
            U_Dry.SetColumnAlias("U_Dry");
            U_Dry.SetColumnDescription("Dry");
            result.Add(U_Dry);

            IUDOFindColumn U_DryR = new UDOFindColumn();
            U_DryR.SetColumnAlias("U_DryR");
            U_DryR.SetColumnDescription("Dry Remarks");
            result.Add(U_DryR);

            // For flags with reason codes, the search list groups flag, reasons 1 to 3 and
            // remarks: ChemSp is followed by U_RC_ChSp1 to U_RC_ChSp3 and then U_ChemSpR. The same
            // grouping repeats for rubbish, spoiled product, odor, pest and packaging, which
            // differs from the header list, where the reason codes sit together in one block.
            IUDOFindColumn U_ChemSp = new UDOFindColumn();
            U_ChemSp.SetColumnAlias("U_ChemSp");
            U_ChemSp.SetColumnDescription("Chemical Spills");
            result.Add(U_ChemSp);

            IUDOFindColumn U_RC_ChSp1 = new UDOFindColumn();
            U_RC_ChSp1.SetColumnAlias("U_RC_ChSp1");
            U_RC_ChSp1.SetColumnDescription("Chemical Spills Reasons 1");
            result.Add(U_RC_ChSp1);

            IUDOFindColumn U_RC_ChSp2 = new UDOFindColumn();
            U_RC_ChSp2.SetColumnAlias("U_RC_ChSp2");
            U_RC_ChSp2.SetColumnDescription("Chemical Spills Reasons 2");
            result.Add(U_RC_ChSp2);

            IUDOFindColumn U_RC_ChSp3 = new UDOFindColumn();
            U_RC_ChSp3.SetColumnAlias("U_RC_ChSp3");
            U_RC_ChSp3.SetColumnDescription("Chemical Spills Reasons 3");
            result.Add(U_RC_ChSp3);

            IUDOFindColumn U_ChemSpR = new UDOFindColumn();
            U_ChemSpR.SetColumnAlias("U_ChemSpR");
            U_ChemSpR.SetColumnDescription("Chemical Spills Remarks");
            result.Add(U_ChemSpR);

            IUDOFindColumn U_Rubbish = new UDOFindColumn();
            U_Rubbish.SetColumnAlias("U_Rubbish");
            U_Rubbish.SetColumnDescription("Rubbish");
            result.Add(U_Rubbish);

            IUDOFindColumn U_RC_Rubb1 = new UDOFindColumn();
            U_RC_Rubb1.SetColumnAlias("U_RC_Rubb1");
            U_RC_Rubb1.SetColumnDescription("Rubbish Reasons 1");
            result.Add(U_RC_Rubb1);

            IUDOFindColumn U_RC_Rubb2 = new UDOFindColumn();
            U_RC_Rubb2.SetColumnAlias("U_RC_Rubb2");
            U_RC_Rubb2.SetColumnDescription("Rubbish Reasons 2");
            result.Add(U_RC_Rubb2);

            IUDOFindColumn U_RC_Rubb3 = new UDOFindColumn();
            U_RC_Rubb3.SetColumnAlias("U_RC_Rubb3");
            U_RC_Rubb3.SetColumnDescription("Rubbish Reasons 3");
            result.Add(U_RC_Rubb3);

            IUDOFindColumn U_RubbishR = new UDOFindColumn();
            U_RubbishR.SetColumnAlias("U_RubbishR");
            U_RubbishR.SetColumnDescription("Rubbish Remarks");
            result.Add(U_RubbishR);

            IUDOFindColumn U_SpProd = new UDOFindColumn();
            U_SpProd.SetColumnAlias("U_SpProd");
            U_SpProd.SetColumnDescription("Spoiled Product");
            result.Add(U_SpProd);

            IUDOFindColumn U_RC_SpP1 = new UDOFindColumn();
            U_RC_SpP1.SetColumnAlias("U_RC_SpP1");
            U_RC_SpP1.SetColumnDescription("Spoiled Reasons 1");
            result.Add(U_RC_SpP1);

            IUDOFindColumn U_RC_SpP2 = new UDOFindColumn();
            U_RC_SpP2.SetColumnAlias("U_RC_SpP2");
            U_RC_SpP2.SetColumnDescription("Spoiled Reasons 2");
            result.Add(U_RC_SpP2);

            IUDOFindColumn U_RC_SpP3 = new UDOFindColumn();
            U_RC_SpP3.SetColumnAlias("U_RC_SpP3");
            U_RC_SpP3.SetColumnDescription("Spoiled Reasons 3");
            result.Add(U_RC_SpP3);

            IUDOFindColumn U_SpProdR = new UDOFindColumn();
            U_SpProdR.SetColumnAlias("U_SpProdR");
            U_SpProdR.SetColumnDescription("Spoiled Products Remarks");
            result.Add(U_SpProdR);

            IUDOFindColumn U_OdorInsp = new UDOFindColumn();
            U_OdorInsp.SetColumnAlias("U_OdorInsp");
            U_OdorInsp.SetColumnDescription("Odor Inspection");
            result.Add(U_OdorInsp);

            IUDOFindColumn U_RC_OdIn1 = new UDOFindColumn();
            U_RC_OdIn1.SetColumnAlias("U_RC_OdIn1");
            U_RC_OdIn1.SetColumnDescription("Odor Reasons 1");
            result.Add(U_RC_OdIn1);

            IUDOFindColumn U_RC_OdIn2 = new UDOFindColumn();
            U_RC_OdIn2.SetColumnAlias("U_RC_OdIn2");
            U_RC_OdIn2.SetColumnDescription("Odor Reasons 2");
            result.Add(U_RC_OdIn2);

            IUDOFindColumn U_RC_OdIn3 = new UDOFindColumn();
            U_RC_OdIn3.SetColumnAlias("U_RC_OdIn3");
            U_RC_OdIn3.SetColumnDescription("Odor Reasons 3");
            result.Add(U_RC_OdIn3);

            IUDOFindColumn U_OdorInsR = new UDOFindColumn();
            U_OdorInsR.SetColumnAlias("U_OdorInsR");
            U_OdorInsR.SetColumnDescription("Odor Inspection Remarks");
            result.Add(U_OdorInsR);

            IUDOFindColumn U_PestInsp = new UDOFindColumn();
            U_PestInsp.SetColumnAlias("U_PestInsp");
            U_PestInsp.SetColumnDescription("Pest Inspection");
            result.Add(U_PestInsp);

            IUDOFindColumn U_RC_PeIn1 = new UDOFindColumn();
            U_RC_PeIn1.SetColumnAlias("U_RC_PeIn1");
            U_RC_PeIn1.SetColumnDescription("Pest Reasons 1");
            result.Add(U_RC_PeIn1);

            IUDOFindColumn U_RC_PeIn2 = new UDOFindColumn();
            U_RC_PeIn2.SetColumnAlias("U_RC_PeIn2");
            U_RC_PeIn2.SetColumnDescription("Pest Reasons 2");
            result.Add(U_RC_PeIn2);

            IUDOFindColumn U_RC_PeIn3 = new UDOFindColumn();
            U_RC_PeIn3.SetColumnAlias("U_RC_PeIn3");
            U_RC_PeIn3.SetColumnDescription("Pest Reasons 3");
            result.Add(U_RC_PeIn3);

            IUDOFindColumn U_PestInsR = new UDOFindColumn();
            U_PestInsR.SetColumnAlias("U_PestInsR");
            U_PestInsR.SetColumnDescription("Pest Inspection Remarks");
            result.Add(U_PestInsR);

            // Packaging aliases are built from PgInsp, RC_PgIn1 to RC_PgIn3 and PgInspR, matching
            // the header names letter for letter.
            IUDOFindColumn U_PgInsp = new UDOFindColumn();
            U_PgInsp.SetColumnAlias("U_PgInsp");
            U_PgInsp.SetColumnDescription("Packaging Inspection");
            result.Add(U_PgInsp);

            IUDOFindColumn U_RC_PgIn1 = new UDOFindColumn();
            U_RC_PgIn1.SetColumnAlias("U_RC_PgIn1");
            U_RC_PgIn1.SetColumnDescription("Packaging Reasons 1");
            result.Add(U_RC_PgIn1);

            IUDOFindColumn U_RC_PgIn2 = new UDOFindColumn();
            U_RC_PgIn2.SetColumnAlias("U_RC_PgIn2");
            U_RC_PgIn2.SetColumnDescription("Packaging Reasons 2");
            result.Add(U_RC_PgIn2);

            IUDOFindColumn U_RC_PgIn3 = new UDOFindColumn();
            U_RC_PgIn3.SetColumnAlias("U_RC_PgIn3");
            U_RC_PgIn3.SetColumnDescription("Packaging Reasons 3");
            result.Add(U_RC_PgIn3);

            IUDOFindColumn U_PgInspR = new UDOFindColumn();
            U_PgInspR.SetColumnAlias("U_PgInspR");
            U_PgInspR.SetColumnDescription("Packaging Insp Remarks");
            result.Add(U_PgInspR);

            // Temperature has its own grouping: the flag, the 9-character RCTemp, the two memo
            // slots and then TempR.
            IUDOFindColumn U_Temp = new UDOFindColumn();
            U_Temp.SetColumnAlias("U_Temp");
            U_Temp.SetColumnDescription("Temperature");
            result.Add(U_Temp);

            IUDOFindColumn U_RCTemp = new UDOFindColumn();
            U_RCTemp.SetColumnAlias("U_RCTemp");
            U_RCTemp.SetColumnDescription("Reason Code Temperature");
            result.Add(U_RCTemp);

            IUDOFindColumn U_RC_Temp1 = new UDOFindColumn();
            U_RC_Temp1.SetColumnAlias("U_RC_Temp1");
            U_RC_Temp1.SetColumnDescription("Reason Code Temperature 1");
            result.Add(U_RC_Temp1);

            IUDOFindColumn U_RC_Temp2 = new UDOFindColumn();
            U_RC_Temp2.SetColumnAlias("U_RC_Temp2");
            U_RC_Temp2.SetColumnDescription("Reason Code Temperature 2");
            result.Add(U_RC_Temp2);

            IUDOFindColumn U_TempR = new UDOFindColumn();
            U_TempR.SetColumnAlias("U_TempR");
            U_TempR.SetColumnDescription("Tempreature Remarks");
            result.Add(U_TempR);

            // General remarks close the list, which then holds 53 search columns: every header
            // field except ObjType, plus the three system columns.
            IUDOFindColumn U_Rmrks = new UDOFindColumn();
            U_Rmrks.SetColumnAlias("U_Rmrks");
            U_Rmrks.SetColumnDescription("Remarks");
            result.Add(U_Rmrks);

            // Returned to CreateUDOTable, where it becomes the find column set of the UDOTable.
            return result;
        }

    }
}
