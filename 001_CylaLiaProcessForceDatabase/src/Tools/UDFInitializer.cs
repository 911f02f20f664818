/*
 * Builds the full set of user-defined field definitions the add-on declares on standard and add-on
 * tables, using the SAPbobsCOM field type and subtype enums. Each definition is a new
 * TableCustomField that gets its target table, field name, description, type and usually an edit
 * size, plus a subtype, a valid-value list or a default where needed, and is then appended to one
 * list. The list keeps the order in which entries appear in the source. Almost every entry is
 * fixed in code. The "@DORBEFEN_ORCM" block is the exception: its contents come from the result of
 * UserDataFieldComparer.Compare at call time.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using MenuTranslator = CylaLia.Core.Translations.Translation;
using SAPbobsCOM;
using System;
using System.Collections.Generic;
using System.Text;
using SettingsControl = CylaLia.ProcessForce.Database.Tools.Comparsion.UserDataFieldComparer;

namespace CylaLia.ProcessForce.Database.Tools
{
    /// <summary>
    /// The class has no fields and no instance members, so it carries no state between calls. Its
    /// one static method can be called any number of times, and each call builds its definitions
    /// from scratch.
    /// </summary>
    public class UDFInitializer
    {
        /// <summary>
        /// Returns the definitions typed as ICustomField, in the order they are added below, so
        /// anything that walks the list meets the tables in this order. Descriptions are resolved
        /// through MenuTranslator while this method runs, so their text follows the language active
        /// at call time rather than when the fields are later used. If the comparer call in the
        /// ORCM block throws, the exception propagates out of here and no list is returned.
        /// </summary>
        public static List<ICustomField> GetUDFs()
        {
            // Sole accumulator for every definition. Entries are only appended, never removed or
            // reordered, so list position equals source position. Among the fixed entries, no
            // table receives the same field name twice. The same name does recur across tables,
            // for example "Revision" on RDR1, OAT1, OBTN, OSRN, INC1 and IQR1, so a definition is
            // identified by its table and name together.
            List<ICustomField> UDFs = new List<ICustomField>();
            #region Warehouse (OWHS)

            //DORBEFEN_OITW
            ICustomField DORBEFEN_OITW_PrdAdjAcct = new TableCustomField();
            // Every fixed entry follows this recipe. Create the object, then call SetTableName,
            // SetName, SetDescription, SetType and usually SetEditSize, then add it. The stored
            // field name comes only from SetName, which here is "RecAdjSuppAcct" even though the
            // variable is called PrdAdjAcct. An alpha type with edit size 20 limits the text
            // column to 20 characters. No default and no valid-value list are set, so the
            // definition allows an empty value.
            DORBEFEN_OITW_PrdAdjAcct.SetTableName("OITW"); DORBEFEN_OITW_PrdAdjAcct.SetName("RecAdjSuppAcct"); DORBEFEN_OITW_PrdAdjAcct.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWRecAdjSuppAcct_DB_")); DORBEFEN_OITW_PrdAdjAcct.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITW_PrdAdjAcct.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITW_PrdAdjAcct);
            ICustomField DORBEFEN_OITW_TechAcctMC = new TableCustomField();
            // TechAcctMC has the same shape as the other OITW account fields: alpha, 20
            // characters, no default and no valid-value list. Keeping these sizes equal across the
            // account fields means a value that fits one also fits the others.
            DORBEFEN_OITW_TechAcctMC.SetTableName("OITW"); DORBEFEN_OITW_TechAcctMC.SetName("TechAcctMC"); DORBEFEN_OITW_TechAcctMC.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWTechAcctMC_DB_")); DORBEFEN_OITW_TechAcctMC.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITW_TechAcctMC.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITW_TechAcctMC);
            ICustomField DORBEFEN_OITW_SettCstsBT = new TableCustomField();
            // This is the first entry with a fixed value list. Its keys are "Y" and "N", with
            // labels looked up from lbl_Yes and lbl_No, and DefaultValue is "N". Edit size 1
            // equals the key length, so a longer key added to ValidValuesMD would not fit the
            // column. Because the default is one of the listed keys, a new row starts inside the
            // allowed set.
            DORBEFEN_OITW_SettCstsBT.SetTableName("OITW"); DORBEFEN_OITW_SettCstsBT.SetName("SettCstsBT"); DORBEFEN_OITW_SettCstsBT.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWSettCstsBT_DB_")); DORBEFEN_OITW_SettCstsBT.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITW_SettCstsBT.SetEditSize(1); DORBEFEN_OITW_SettCstsBT.ValidValuesMD.Add("Y", MenuTranslator.GetTranslatedMessage("lbl_Yes")); DORBEFEN_OITW_SettCstsBT.ValidValuesMD.Add("N", MenuTranslator.GetTranslatedMessage("lbl_No")); DORBEFEN_OITW_SettCstsBT.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITW_SettCstsBT);
            ICustomField DORBEFEN_OITW_AcctCstsBT = new TableCustomField();
            // AcctCstsBT is another 20-character alpha account field. The same five names defined
            // for OITW here (RecAdjSuppAcct, TechAcctMC, SettCstsBT, AcctCstsBT, CostsAcct) are
            // declared again for OWHS and OITB. Their types and sizes match across all three
            // tables, so a size or type changed here leaves the other two tables different unless
            // they are edited as well.
            DORBEFEN_OITW_AcctCstsBT.SetTableName("OITW"); DORBEFEN_OITW_AcctCstsBT.SetName("AcctCstsBT"); DORBEFEN_OITW_AcctCstsBT.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWAcctCstsBT_DB_")); DORBEFEN_OITW_AcctCstsBT.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITW_AcctCstsBT.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITW_AcctCstsBT);
            ICustomField DORBEFEN_OITW_CostsAcct = new TableCustomField();
            // CostsAcct closes the OITW group. It uses its own OITW description key, which OWHS
            // also reuses below.
            DORBEFEN_OITW_CostsAcct.SetTableName("OITW"); DORBEFEN_OITW_CostsAcct.SetName("CostsAcct"); DORBEFEN_OITW_CostsAcct.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWCostsAcct_DB_")); DORBEFEN_OITW_CostsAcct.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITW_CostsAcct.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITW_CostsAcct);

            //DORBEFEN_OWHS
            ICustomField DORBEFEN_OWHS_PrdAdjAcct = new TableCustomField();
            // OWHS reuses the "DORBEFEN_OITW..." description keys for all five shared account
            // fields, so editing one of those translation entries changes the label on both tables
            // at once.
            DORBEFEN_OWHS_PrdAdjAcct.SetTableName("OWHS"); DORBEFEN_OWHS_PrdAdjAcct.SetName("RecAdjSuppAcct"); DORBEFEN_OWHS_PrdAdjAcct.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWRecAdjSuppAcct_DB_")); DORBEFEN_OWHS_PrdAdjAcct.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_PrdAdjAcct.SetEditSize(20);
            UDFs.Add(DORBEFEN_OWHS_PrdAdjAcct);
            ICustomField DORBEFEN_OWHS_TechAcctMC = new TableCustomField();
            DORBEFEN_OWHS_TechAcctMC.SetTableName("OWHS"); DORBEFEN_OWHS_TechAcctMC.SetName("TechAcctMC"); DORBEFEN_OWHS_TechAcctMC.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWTechAcctMC_DB_")); DORBEFEN_OWHS_TechAcctMC.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_TechAcctMC.SetEditSize(20);
            UDFs.Add(DORBEFEN_OWHS_TechAcctMC);
            ICustomField DORBEFEN_OWHS_SettCstsBT = new TableCustomField();
            // This SettCstsBT has the same Y/N list and "N" default as on OITW, but it is built
            // with its own ValidValuesMD.Add calls. The value list of one table can therefore be
            // changed without touching the others, and identical lists depend on repeating the
            // same three calls each time.
            DORBEFEN_OWHS_SettCstsBT.SetTableName("OWHS"); DORBEFEN_OWHS_SettCstsBT.SetName("SettCstsBT"); DORBEFEN_OWHS_SettCstsBT.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWSettCstsBT_DB_")); DORBEFEN_OWHS_SettCstsBT.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_SettCstsBT.SetEditSize(1); DORBEFEN_OWHS_SettCstsBT.ValidValuesMD.Add("Y", MenuTranslator.GetTranslatedMessage("lbl_Yes")); DORBEFEN_OWHS_SettCstsBT.ValidValuesMD.Add("N", MenuTranslator.GetTranslatedMessage("lbl_No")); DORBEFEN_OWHS_SettCstsBT.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OWHS_SettCstsBT);
            ICustomField DORBEFEN_OWHS_AcctCstsBT = new TableCustomField();
            DORBEFEN_OWHS_AcctCstsBT.SetTableName("OWHS"); DORBEFEN_OWHS_AcctCstsBT.SetName("AcctCstsBT"); DORBEFEN_OWHS_AcctCstsBT.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWAcctCstsBT_DB_")); DORBEFEN_OWHS_AcctCstsBT.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_AcctCstsBT.SetEditSize(20);
            UDFs.Add(DORBEFEN_OWHS_AcctCstsBT);
            ICustomField DORBEFEN_OWHS_CostsAcct = new TableCustomField();
            // OWHS CostsAcct borrows the OITW key, while the OITB CostsAcct further down has a key
            // of its own.
            DORBEFEN_OWHS_CostsAcct.SetTableName("OWHS"); DORBEFEN_OWHS_CostsAcct.SetName("CostsAcct"); DORBEFEN_OWHS_CostsAcct.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWCostsAcct_DB_")); DORBEFEN_OWHS_CostsAcct.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_CostsAcct.SetEditSize(20);
            UDFs.Add(DORBEFEN_OWHS_CostsAcct);
            ICustomField DORBEFEN_OWHS_EnableLoc = new TableCustomField();
            // EnableLoc is a one-character alpha flag. Unlike SettCstsBT it gets neither a
            // valid-value list nor a default, so a new row starts empty rather than "N", and the
            // definition does not restrict which single character is stored.
            DORBEFEN_OWHS_EnableLoc.SetTableName("OWHS"); DORBEFEN_OWHS_EnableLoc.SetName("EnableLoc"); DORBEFEN_OWHS_EnableLoc.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSEnableLoc_DB_")); DORBEFEN_OWHS_EnableLoc.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_EnableLoc.SetEditSize(1);
            UDFs.Add(DORBEFEN_OWHS_EnableLoc);
            ICustomField DORBEFEN_OWHS_LocCode = new TableCustomField();
            // LocCode on OWHS allows 15 characters. The LocCode added to IGN1 further down uses
            // the same description key but an edit size of 8, so the two columns share a label but
            // not a width.
            DORBEFEN_OWHS_LocCode.SetTableName("OWHS"); DORBEFEN_OWHS_LocCode.SetName("LocCode"); DORBEFEN_OWHS_LocCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSLocCode_DB_")); DORBEFEN_OWHS_LocCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_LocCode.SetEditSize(15);
            UDFs.Add(DORBEFEN_OWHS_LocCode);
            ICustomField DORBEFEN_OWHS_ILeadTime = new TableCustomField();
            // ILeadTime (9 characters) and RLeadTime (6) are text columns, not numbers, so their
            // content is stored as written and the field type does not check it. The same pair,
            // with these sizes and the same OWHS description keys, appears again on OCRD, CRD1 and
            // OADP. OITM has its own ILeadTime with a separate key and the same size 9.
            DORBEFEN_OWHS_ILeadTime.SetTableName("OWHS"); DORBEFEN_OWHS_ILeadTime.SetName("ILeadTime"); DORBEFEN_OWHS_ILeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSILeadTime_DB_")); DORBEFEN_OWHS_ILeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_ILeadTime.SetEditSize(9);
            UDFs.Add(DORBEFEN_OWHS_ILeadTime);
            ICustomField DORBEFEN_OWHS_RLeadTime = new TableCustomField();
            DORBEFEN_OWHS_RLeadTime.SetTableName("OWHS"); DORBEFEN_OWHS_RLeadTime.SetName("RLeadTime"); DORBEFEN_OWHS_RLeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSRLeadTime_DB_")); DORBEFEN_OWHS_RLeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OWHS_RLeadTime.SetEditSize(6);
            UDFs.Add(DORBEFEN_OWHS_RLeadTime);
            #endregion
            #region Item Group (OITB)
            //DORBEFEN_OITB
            ICustomField DORBEFEN_OITB_PrdAdjAcct = new TableCustomField();
            // OITB repeats the shared account fields with the OITW description keys, so the Item
            // Group labels match the warehouse ones.
            DORBEFEN_OITB_PrdAdjAcct.SetTableName("OITB"); DORBEFEN_OITB_PrdAdjAcct.SetName("RecAdjSuppAcct"); DORBEFEN_OITB_PrdAdjAcct.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWRecAdjSuppAcct_DB_")); DORBEFEN_OITB_PrdAdjAcct.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_PrdAdjAcct.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITB_PrdAdjAcct);
            ICustomField DORBEFEN_OITB_TechAcctMC = new TableCustomField();
            DORBEFEN_OITB_TechAcctMC.SetTableName("OITB"); DORBEFEN_OITB_TechAcctMC.SetName("TechAcctMC"); DORBEFEN_OITB_TechAcctMC.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWTechAcctMC_DB_")); DORBEFEN_OITB_TechAcctMC.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_TechAcctMC.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITB_TechAcctMC);
            ICustomField DORBEFEN_OITB_SettCstsBT = new TableCustomField();
            // The third copy of the SettCstsBT flag, with the same two keys, the same translated
            // labels and the same "N" default as the OITW and OWHS copies.
            DORBEFEN_OITB_SettCstsBT.SetTableName("OITB"); DORBEFEN_OITB_SettCstsBT.SetName("SettCstsBT"); DORBEFEN_OITB_SettCstsBT.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWSettCstsBT_DB_")); DORBEFEN_OITB_SettCstsBT.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_SettCstsBT.SetEditSize(1); DORBEFEN_OITB_SettCstsBT.ValidValuesMD.Add("Y", MenuTranslator.GetTranslatedMessage("lbl_Yes")); DORBEFEN_OITB_SettCstsBT.ValidValuesMD.Add("N", MenuTranslator.GetTranslatedMessage("lbl_No")); DORBEFEN_OITB_SettCstsBT.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITB_SettCstsBT);
            ICustomField DORBEFEN_OITB_AcctCstsBT = new TableCustomField();
            DORBEFEN_OITB_AcctCstsBT.SetTableName("OITB"); DORBEFEN_OITB_AcctCstsBT.SetName("AcctCstsBT"); DORBEFEN_OITB_AcctCstsBT.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITWAcctCstsBT_DB_")); DORBEFEN_OITB_AcctCstsBT.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_AcctCstsBT.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITB_AcctCstsBT);
            ICustomField DORBEFEN_OITB_CostsAcct = new TableCustomField();
            // Among the shared account fields, this OITB CostsAcct is the one that takes its
            // description from an OITB-specific key, "DORBEFEN_OITBCostsAcct_DB_". The OWHS
            // CostsAcct uses the OITW key.
            DORBEFEN_OITB_CostsAcct.SetTableName("OITB"); DORBEFEN_OITB_CostsAcct.SetName("CostsAcct"); DORBEFEN_OITB_CostsAcct.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBCostsAcct_DB_")); DORBEFEN_OITB_CostsAcct.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_CostsAcct.SetEditSize(20);
            UDFs.Add(DORBEFEN_OITB_CostsAcct);
            ICustomField DORBEFEN_OITB_BtchTmpl = new TableCustomField();
            // BtchTmpl and SrlTmpl are 30-character alpha fields without defaults, the same width
            // as ExpTmpl below.
            DORBEFEN_OITB_BtchTmpl.SetTableName("OITB"); DORBEFEN_OITB_BtchTmpl.SetName("BtchTmpl"); DORBEFEN_OITB_BtchTmpl.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBBtchTmpl_DB_")); DORBEFEN_OITB_BtchTmpl.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_BtchTmpl.SetEditSize(30);
            UDFs.Add(DORBEFEN_OITB_BtchTmpl);
            ICustomField DORBEFEN_OITB_SrlTmpl = new TableCustomField();
            DORBEFEN_OITB_SrlTmpl.SetTableName("OITB"); DORBEFEN_OITB_SrlTmpl.SetName("SrlTmpl"); DORBEFEN_OITB_SrlTmpl.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBSrlTmpl_DB_")); DORBEFEN_OITB_SrlTmpl.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_SrlTmpl.SetEditSize(30);
            UDFs.Add(DORBEFEN_OITB_SrlTmpl);
            ICustomField DORBEFEN_OITB_Inherit = new TableCustomField();
            // Inherit has the size of a Y/N flag but only a default of "Y", with no ValidValuesMD
            // list. The definition therefore does not limit which single character is stored. Most
            // OITB flags below follow this pattern: size 1, a default of "Y" or "N", and no value
            // list.
            DORBEFEN_OITB_Inherit.SetTableName("OITB"); DORBEFEN_OITB_Inherit.SetName("Inherit"); DORBEFEN_OITB_Inherit.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInherit_DB_")); DORBEFEN_OITB_Inherit.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_Inherit.SetEditSize(1); DORBEFEN_OITB_Inherit.DefaultValue = "Y";
            UDFs.Add(DORBEFEN_OITB_Inherit);
            ICustomField DORBEFEN_OITB_InspDays = new TableCustomField();
            // InspDays, ExpWarn and ConsWarn are db_Numeric with edit size 8. Their description
            // keys ("DORBEFEN_InspDays_DB_", "DORBEFEN_ExpWarnDays_DB_",
            // "DORBEFEN_ConsWarnDays_DB_") carry no table prefix, unlike most OITB keys.
            DORBEFEN_OITB_InspDays.SetTableName("OITB"); DORBEFEN_OITB_InspDays.SetName("InspDays"); DORBEFEN_OITB_InspDays.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_InspDays_DB_")); DORBEFEN_OITB_InspDays.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_OITB_InspDays.SetEditSize(8);
            UDFs.Add(DORBEFEN_OITB_InspDays);
            ICustomField DORBEFEN_OITB_ExpWarn = new TableCustomField();
            DORBEFEN_OITB_ExpWarn.SetTableName("OITB"); DORBEFEN_OITB_ExpWarn.SetName("ExpWarn"); DORBEFEN_OITB_ExpWarn.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ExpWarnDays_DB_")); DORBEFEN_OITB_ExpWarn.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_OITB_ExpWarn.SetEditSize(8);
            UDFs.Add(DORBEFEN_OITB_ExpWarn);
            ICustomField DORBEFEN_OITB_ConsWarn = new TableCustomField();
            DORBEFEN_OITB_ConsWarn.SetTableName("OITB"); DORBEFEN_OITB_ConsWarn.SetName("ConsWarn"); DORBEFEN_OITB_ConsWarn.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ConsWarnDays_DB_")); DORBEFEN_OITB_ConsWarn.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_OITB_ConsWarn.SetEditSize(8);
            UDFs.Add(DORBEFEN_OITB_ConsWarn);
            ICustomField DORBEFEN_OITB_Expiry = new TableCustomField();
            // Expiry and ExpTyp are one-character alpha fields that both default to "N".
            DORBEFEN_OITB_Expiry.SetTableName("OITB"); DORBEFEN_OITB_Expiry.SetName("Expiry"); DORBEFEN_OITB_Expiry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBExpiry_DB_")); DORBEFEN_OITB_Expiry.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_Expiry.SetEditSize(1); DORBEFEN_OITB_Expiry.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITB_Expiry);
            // ExpTyp and ExpTmpl are declared as TableCustomField rather than ICustomField. They
            // still go into the same List<ICustomField> and use the same setters as the entries
            // around them.
            TableCustomField DORBEFEN_OITB_ExpTyp = new TableCustomField();
            DORBEFEN_OITB_ExpTyp.SetTableName("OITB"); DORBEFEN_OITB_ExpTyp.SetName("ExpTyp"); DORBEFEN_OITB_ExpTyp.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBExpTyp_DB_")); DORBEFEN_OITB_ExpTyp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_ExpTyp.SetEditSize(1); DORBEFEN_OITB_ExpTyp.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITB_ExpTyp);
            TableCustomField DORBEFEN_OITB_ExpTmpl = new TableCustomField();
            // ExpTmpl takes its description from "DORBEFEN_OIMPExpTmpl", a key with an OIMP prefix
            // and without the "_DB_" suffix that most OITB entries use.
            DORBEFEN_OITB_ExpTmpl.SetTableName("OITB"); DORBEFEN_OITB_ExpTmpl.SetName("ExpTmpl"); DORBEFEN_OITB_ExpTmpl.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OIMPExpTmpl")); DORBEFEN_OITB_ExpTmpl.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_ExpTmpl.SetEditSize(30);
            UDFs.Add(DORBEFEN_OITB_ExpTmpl);
            ICustomField DORBEFEN_OITB_Consume = new TableCustomField();
            // Consume follows the flag pattern: size 1, default "N", no value list.
            DORBEFEN_OITB_Consume.SetTableName("OITB"); DORBEFEN_OITB_Consume.SetName("Consume"); DORBEFEN_OITB_Consume.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBConsume_DB_")); DORBEFEN_OITB_Consume.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_Consume.SetEditSize(1); DORBEFEN_OITB_Consume.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITB_Consume);
            ICustomField DORBEFEN_OITB_ShelfTime = new TableCustomField();
            // ShelfTime is a 12-character alpha field whose default is the literal text "1d".
            // Because the column is text, the default is stored exactly as written, with no
            // conversion. On this line DefaultValue is assigned before SetEditSize.
            DORBEFEN_OITB_ShelfTime.SetTableName("OITB"); DORBEFEN_OITB_ShelfTime.SetName("ShelfTime"); DORBEFEN_OITB_ShelfTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBShelfTime_DB_")); DORBEFEN_OITB_ShelfTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_ShelfTime.DefaultValue = "1d"; DORBEFEN_OITB_ShelfTime.SetEditSize(12);
            UDFs.Add(DORBEFEN_OITB_ShelfTime);
            ICustomField DORBEFEN_OITB_InheritBatch = new TableCustomField();
            // InheritBatch and InheritSerial are single-character flags that both default to "Y".
            DORBEFEN_OITB_InheritBatch.SetTableName("OITB"); DORBEFEN_OITB_InheritBatch.SetName("InheritBatch"); DORBEFEN_OITB_InheritBatch.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInheritBatch_DB_")); DORBEFEN_OITB_InheritBatch.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_InheritBatch.SetEditSize(1); DORBEFEN_OITB_InheritBatch.DefaultValue = "Y";
            UDFs.Add(DORBEFEN_OITB_InheritBatch);
            ICustomField DORBEFEN_OITB_InheritSerial = new TableCustomField();
            DORBEFEN_OITB_InheritSerial.SetTableName("OITB"); DORBEFEN_OITB_InheritSerial.SetName("InheritSerial"); DORBEFEN_OITB_InheritSerial.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInheritSerial_DB_")); DORBEFEN_OITB_InheritSerial.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_InheritSerial.SetEditSize(1); DORBEFEN_OITB_InheritSerial.DefaultValue = "Y";
            UDFs.Add(DORBEFEN_OITB_InheritSerial);
            ICustomField DORBEFEN_OITB_FixedOvhd = new TableCustomField();
            // FixedOvhd and VarOvhd are db_Float fields with the st_Price subtype. FixOvhdPrc and
            // VarOvhdPrct use st_Percentage. All four have edit size 11, so the two pairs differ
            // only in subtype.
            DORBEFEN_OITB_FixedOvhd.SetTableName("OITB"); DORBEFEN_OITB_FixedOvhd.SetName("FixedOvhd"); DORBEFEN_OITB_FixedOvhd.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBFixedOvhd_DB_")); DORBEFEN_OITB_FixedOvhd.SetType(SAPbobsCOM.BoFieldTypes.db_Float); DORBEFEN_OITB_FixedOvhd.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Price); DORBEFEN_OITB_FixedOvhd.SetEditSize(11);
            UDFs.Add(DORBEFEN_OITB_FixedOvhd);
            ICustomField DORBEFEN_OITB_VarOvhd = new TableCustomField();
            DORBEFEN_OITB_VarOvhd.SetTableName("OITB"); DORBEFEN_OITB_VarOvhd.SetName("VarOvhd"); DORBEFEN_OITB_VarOvhd.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBVarOverhd_DB_")); DORBEFEN_OITB_VarOvhd.SetType(SAPbobsCOM.BoFieldTypes.db_Float); DORBEFEN_OITB_VarOvhd.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Price); DORBEFEN_OITB_VarOvhd.SetEditSize(11);
            UDFs.Add(DORBEFEN_OITB_VarOvhd);
            ICustomField DORBEFEN_OITB_FixOvhdPrc = new TableCustomField();
            // The fixed overhead percentage field is named "FixOvhdPrc", while its variable
            // counterpart below is "VarOvhdPrct". Code that reads these columns must use each
            // exact name.
            DORBEFEN_OITB_FixOvhdPrc.SetTableName("OITB"); DORBEFEN_OITB_FixOvhdPrc.SetName("FixOvhdPrc"); DORBEFEN_OITB_FixOvhdPrc.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBFixedOvhdPer_DB_")); DORBEFEN_OITB_FixOvhdPrc.SetType(SAPbobsCOM.BoFieldTypes.db_Float); DORBEFEN_OITB_FixOvhdPrc.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Percentage); DORBEFEN_OITB_FixOvhdPrc.SetEditSize(11);
            UDFs.Add(DORBEFEN_OITB_FixOvhdPrc);
            ICustomField DORBEFEN_OITB_VarOvhdPrct = new TableCustomField();
            // VarOvhdPrct gets the literal description "Variable Overhead %" instead of a
            // translation key. Its label therefore stays the same whatever language MenuTranslator
            // serves, while the other three overhead fields are translated.
            DORBEFEN_OITB_VarOvhdPrct.SetTableName("OITB"); DORBEFEN_OITB_VarOvhdPrct.SetName("VarOvhdPrct"); DORBEFEN_OITB_VarOvhdPrct.SetDescription("Variable Overhead %"); DORBEFEN_OITB_VarOvhdPrct.SetType(SAPbobsCOM.BoFieldTypes.db_Float); DORBEFEN_OITB_VarOvhdPrct.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Percentage); DORBEFEN_OITB_VarOvhdPrct.SetEditSize(11);
            UDFs.Add(DORBEFEN_OITB_VarOvhdPrct);
            ICustomField DORBEFEN_OITB_InheritQueue = new TableCustomField();
            // InheritQueue and InheritStatus default to "Y". BatchQueue, defined next, defaults to
            // "F". None of these three has a ValidValuesMD list.
            DORBEFEN_OITB_InheritQueue.SetTableName("OITB"); DORBEFEN_OITB_InheritQueue.SetName("InheritQueue"); DORBEFEN_OITB_InheritQueue.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInheritQueue_DB_")); DORBEFEN_OITB_InheritQueue.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_InheritQueue.SetEditSize(1); DORBEFEN_OITB_InheritQueue.DefaultValue = "Y";
            UDFs.Add(DORBEFEN_OITB_InheritQueue);
            ICustomField DORBEFEN_OITB_InheritStatus = new TableCustomField();
            DORBEFEN_OITB_InheritStatus.SetTableName("OITB"); DORBEFEN_OITB_InheritStatus.SetName("InheritStatus"); DORBEFEN_OITB_InheritStatus.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInheritStatus_DB_")); DORBEFEN_OITB_InheritStatus.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_InheritStatus.SetEditSize(1); DORBEFEN_OITB_InheritStatus.DefaultValue = "Y";
            UDFs.Add(DORBEFEN_OITB_InheritStatus);
            ICustomField DORBEFEN_OITB_BatchQueue = new TableCustomField();
            // BatchQueue is the only OITB field here whose default is "F".
            DORBEFEN_OITB_BatchQueue.SetTableName("OITB"); DORBEFEN_OITB_BatchQueue.SetName("BatchQueue"); DORBEFEN_OITB_BatchQueue.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBBatchQueue_DB_")); DORBEFEN_OITB_BatchQueue.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_BatchQueue.SetEditSize(1); DORBEFEN_OITB_BatchQueue.DefaultValue = "F";
            UDFs.Add(DORBEFEN_OITB_BatchQueue);
            ICustomField DORBEFEN_OITB_SapDfBS = new TableCustomField();
            // SapDfBS and PFDfBS default to "R", and SapDfQCS and PFDfQCS default to "P". The two
            // pairs are defined identically apart from their names and description keys.
            DORBEFEN_OITB_SapDfBS.SetTableName("OITB"); DORBEFEN_OITB_SapDfBS.SetName("SapDfBS"); DORBEFEN_OITB_SapDfBS.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBSapDfBS_DB_")); DORBEFEN_OITB_SapDfBS.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_SapDfBS.SetEditSize(1); DORBEFEN_OITB_SapDfBS.DefaultValue = "R";
            UDFs.Add(DORBEFEN_OITB_SapDfBS);
            ICustomField DORBEFEN_OITB_SapDfQCS = new TableCustomField();
            DORBEFEN_OITB_SapDfQCS.SetTableName("OITB"); DORBEFEN_OITB_SapDfQCS.SetName("SapDfQCS"); DORBEFEN_OITB_SapDfQCS.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBSapDfQCS_DB_")); DORBEFEN_OITB_SapDfQCS.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_SapDfQCS.SetEditSize(1); DORBEFEN_OITB_SapDfQCS.DefaultValue = "P";
            UDFs.Add(DORBEFEN_OITB_SapDfQCS);
            ICustomField DORBEFEN_OITB_PFDfBS = new TableCustomField();
            DORBEFEN_OITB_PFDfBS.SetTableName("OITB"); DORBEFEN_OITB_PFDfBS.SetName("PFDfBS"); DORBEFEN_OITB_PFDfBS.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBPFDfBS_DB_")); DORBEFEN_OITB_PFDfBS.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_PFDfBS.SetEditSize(1); DORBEFEN_OITB_PFDfBS.DefaultValue = "R";
            UDFs.Add(DORBEFEN_OITB_PFDfBS);
            ICustomField DORBEFEN_OITB_PFDfQCS = new TableCustomField();
            DORBEFEN_OITB_PFDfQCS.SetTableName("OITB"); DORBEFEN_OITB_PFDfQCS.SetName("PFDfQCS"); DORBEFEN_OITB_PFDfQCS.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBPFDfQCS_DB_")); DORBEFEN_OITB_PFDfQCS.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_PFDfQCS.SetEditSize(1); DORBEFEN_OITB_PFDfQCS.DefaultValue = "P";
            UDFs.Add(DORBEFEN_OITB_PFDfQCS);
            ICustomField DORBEFEN_OITB_InheritFmla = new TableCustomField();
            // InheritFmla defaults to "Y". The eight formula fields that follow (ItemsFml through
            // ScrYFml) are db_Memo.
            DORBEFEN_OITB_InheritFmla.SetTableName("OITB"); DORBEFEN_OITB_InheritFmla.SetName("InheritFmla"); DORBEFEN_OITB_InheritFmla.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInheritFmla_DB_")); DORBEFEN_OITB_InheritFmla.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_InheritFmla.SetEditSize(1); DORBEFEN_OITB_InheritFmla.DefaultValue = "Y";
            UDFs.Add(DORBEFEN_OITB_InheritFmla);
            ICustomField DORBEFEN_OITB_ItemsFml = new TableCustomField();
            // Memo entries make no SetEditSize call. The same holds for every db_Memo definition
            // in this list: the formula fields, OHEM PDC_XML and PDC_FilterSettingsXML, and OBTN
            // Remarks. An edit size appears only on non-memo fields.
            DORBEFEN_OITB_ItemsFml.SetTableName("OITB"); DORBEFEN_OITB_ItemsFml.SetName("ItemsFml"); DORBEFEN_OITB_ItemsFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBItemsFml_DB_")); DORBEFEN_OITB_ItemsFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_ItemsFml);
            ICustomField DORBEFEN_OITB_CoPrFml = new TableCustomField();
            DORBEFEN_OITB_CoPrFml.SetTableName("OITB"); DORBEFEN_OITB_CoPrFml.SetName("CoPrFml"); DORBEFEN_OITB_CoPrFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBCoPrFml_DB_")); DORBEFEN_OITB_CoPrFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_CoPrFml);
            ICustomField DORBEFEN_OITB_ScrapFml = new TableCustomField();
            DORBEFEN_OITB_ScrapFml.SetTableName("OITB"); DORBEFEN_OITB_ScrapFml.SetName("ScrapFml"); DORBEFEN_OITB_ScrapFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBScrapFml_DB_")); DORBEFEN_OITB_ScrapFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_ScrapFml);
            ICustomField DORBEFEN_OITB_PhanFml = new TableCustomField();
            DORBEFEN_OITB_PhanFml.SetTableName("OITB"); DORBEFEN_OITB_PhanFml.SetName("PhanFml"); DORBEFEN_OITB_PhanFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBPhanFml_DB_")); DORBEFEN_OITB_PhanFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_PhanFml);
            ICustomField DORBEFEN_OITB_YieldFml = new TableCustomField();
            DORBEFEN_OITB_YieldFml.SetTableName("OITB"); DORBEFEN_OITB_YieldFml.SetName("YieldFml"); DORBEFEN_OITB_YieldFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBYieldFml_DB_")); DORBEFEN_OITB_YieldFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_YieldFml);
            ICustomField DORBEFEN_OITB_CoPrYFml = new TableCustomField();
            DORBEFEN_OITB_CoPrYFml.SetTableName("OITB"); DORBEFEN_OITB_CoPrYFml.SetName("CoPrYFml"); DORBEFEN_OITB_CoPrYFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBCoPrYFml_DB_")); DORBEFEN_OITB_CoPrYFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_CoPrYFml);
            ICustomField DORBEFEN_OITB_ByPrYFml = new TableCustomField();
            DORBEFEN_OITB_ByPrYFml.SetTableName("OITB"); DORBEFEN_OITB_ByPrYFml.SetName("ByPrYFml"); DORBEFEN_OITB_ByPrYFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBByPrYFml_DB_")); DORBEFEN_OITB_ByPrYFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_ByPrYFml);
            ICustomField DORBEFEN_OITB_ScrYFml = new TableCustomField();
            DORBEFEN_OITB_ScrYFml.SetTableName("OITB"); DORBEFEN_OITB_ScrYFml.SetName("ScrYFml"); DORBEFEN_OITB_ScrYFml.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBScrYFml_DB_")); DORBEFEN_OITB_ScrYFml.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OITB_ScrYFml);
            ICustomField DORBEFEN_OITB_InheritFromGenSet = new TableCustomField();
            // InheritFromGenSet is a one-character field with no default. The other OITB inherit
            // flags (Inherit, InheritBatch, InheritSerial, InheritQueue, InheritStatus,
            // InheritFmla, InhCstTpFromGenSet) all default to "Y", so new rows leave this one
            // empty.
            DORBEFEN_OITB_InheritFromGenSet.SetTableName("OITB"); DORBEFEN_OITB_InheritFromGenSet.SetName("InheritFromGenSet"); DORBEFEN_OITB_InheritFromGenSet.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInheritFromGenSet_DB_")); DORBEFEN_OITB_InheritFromGenSet.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_InheritFromGenSet.SetEditSize(1);
            UDFs.Add(DORBEFEN_OITB_InheritFromGenSet);
            ICustomField DORBEFEN_OITB_BatchCreate = new TableCustomField();
            // BatchCreate defaults to "N", and GenBatchPoint, defined next, defaults to "C". Both
            // are single-character fields without value lists.
            DORBEFEN_OITB_BatchCreate.SetTableName("OITB"); DORBEFEN_OITB_BatchCreate.SetName("BatchCreate"); DORBEFEN_OITB_BatchCreate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBBatchCreate_DB_")); DORBEFEN_OITB_BatchCreate.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_BatchCreate.SetEditSize(1); DORBEFEN_OITB_BatchCreate.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITB_BatchCreate);
            ICustomField DORBEFEN_OITB_GenBatchPoint = new TableCustomField();
            DORBEFEN_OITB_GenBatchPoint.SetTableName("OITB"); DORBEFEN_OITB_GenBatchPoint.SetName("GenBatchPoint"); DORBEFEN_OITB_GenBatchPoint.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBGenBatchPoint_DB_")); DORBEFEN_OITB_GenBatchPoint.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_GenBatchPoint.SetEditSize(1); DORBEFEN_OITB_GenBatchPoint.DefaultValue = "C";
            UDFs.Add(DORBEFEN_OITB_GenBatchPoint);
            ICustomField DORBEFEN_OITB_InhCstTpFromGenSet = new TableCustomField();
            // InhCstTpFromGenSet defaults to "Y", unlike InheritFromGenSet, which has no default.
            DORBEFEN_OITB_InhCstTpFromGenSet.SetTableName("OITB"); DORBEFEN_OITB_InhCstTpFromGenSet.SetName("InhCstTpFromGenSet"); DORBEFEN_OITB_InhCstTpFromGenSet.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBInhCstTpFromGenSet_DB_")); DORBEFEN_OITB_InhCstTpFromGenSet.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_InhCstTpFromGenSet.SetEditSize(1); DORBEFEN_OITB_InhCstTpFromGenSet.DefaultValue = "Y";
            UDFs.Add(DORBEFEN_OITB_InhCstTpFromGenSet);
            ICustomField DORBEFEN_OITB_DfltCostType = new TableCustomField();
            // DfltCostType is 2 characters and DfltCostPriceList is 3, both without defaults.
            // DfltPrMod, next, is 2 characters with default "GL", which exactly fills its column.
            DORBEFEN_OITB_DfltCostType.SetTableName("OITB"); DORBEFEN_OITB_DfltCostType.SetName("DfltCostType"); DORBEFEN_OITB_DfltCostType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBDfltCostType_DB_")); DORBEFEN_OITB_DfltCostType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_DfltCostType.SetEditSize(2);
            UDFs.Add(DORBEFEN_OITB_DfltCostType);
            ICustomField DORBEFEN_OITB_DfltCostPriceList = new TableCustomField();
            DORBEFEN_OITB_DfltCostPriceList.SetTableName("OITB"); DORBEFEN_OITB_DfltCostPriceList.SetName("DfltCostPriceList"); DORBEFEN_OITB_DfltCostPriceList.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBDfltCostPriceList_DB_")); DORBEFEN_OITB_DfltCostPriceList.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_DfltCostPriceList.SetEditSize(3);
            UDFs.Add(DORBEFEN_OITB_DfltCostPriceList);
            ICustomField DORBEFEN_OITB_DfltPrMod = new TableCustomField();
            DORBEFEN_OITB_DfltPrMod.SetTableName("OITB"); DORBEFEN_OITB_DfltPrMod.SetName("DfltPrMod"); DORBEFEN_OITB_DfltPrMod.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITBDfltPrMod_DB_")); DORBEFEN_OITB_DfltPrMod.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITB_DfltPrMod.SetEditSize(2); DORBEFEN_OITB_DfltPrMod.DefaultValue = "GL";
            UDFs.Add(DORBEFEN_OITB_DfltPrMod);
            #endregion
            #region Item Master (OITM)
            ICustomField DORBEFEN_OITM_LicPlate = new TableCustomField();
            // LicPlate on OITM is a 5-character alpha field with no default.
            DORBEFEN_OITM_LicPlate.SetTableName("OITM"); DORBEFEN_OITM_LicPlate.SetName("LicPlate"); DORBEFEN_OITM_LicPlate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMLicPlate_DB_")); DORBEFEN_OITM_LicPlate.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITM_LicPlate.SetEditSize(5);
            UDFs.Add(DORBEFEN_OITM_LicPlate);
            ICustomField DORBEFEN_OITM_PackSize = new TableCustomField();
            // PackSize is a db_Float with the st_Quantity subtype and no edit size or default.
            // MaxOrdrQty, next, is defined the same way but defaults to "0" and is declared as
            // TableCustomField.
            DORBEFEN_OITM_PackSize.SetTableName("OITM"); DORBEFEN_OITM_PackSize.SetName("PackSize"); DORBEFEN_OITM_PackSize.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMPackSize_DB_")); DORBEFEN_OITM_PackSize.SetType(SAPbobsCOM.BoFieldTypes.db_Float); DORBEFEN_OITM_PackSize.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            UDFs.Add(DORBEFEN_OITM_PackSize);
            TableCustomField DORBEFEN_OITM_MaxOrdrQty = new TableCustomField();
            DORBEFEN_OITM_MaxOrdrQty.SetTableName("OITM"); DORBEFEN_OITM_MaxOrdrQty.SetName("MaxOrdrQty"); DORBEFEN_OITM_MaxOrdrQty.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMMaxOrdrQty_DB_")); DORBEFEN_OITM_MaxOrdrQty.SetType(SAPbobsCOM.BoFieldTypes.db_Float); DORBEFEN_OITM_MaxOrdrQty.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity); DORBEFEN_OITM_MaxOrdrQty.DefaultValue = "0";
            UDFs.Add(DORBEFEN_OITM_MaxOrdrQty);
            ICustomField DORBEFEN_OITM_ILeadTime = new TableCustomField();
            // OITM ILeadTime matches the OWHS width of 9 characters but uses its own description
            // key, "DORBEFEN_OITMILeadTime_DB_".
            DORBEFEN_OITM_ILeadTime.SetTableName("OITM"); DORBEFEN_OITM_ILeadTime.SetName("ILeadTime"); DORBEFEN_OITM_ILeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMILeadTime_DB_")); DORBEFEN_OITM_ILeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITM_ILeadTime.SetEditSize(9);
            UDFs.Add(DORBEFEN_OITM_ILeadTime);
            ICustomField DORBEFEN_OITM_ILeadTimeScope = new TableCustomField();
            // ILeadTimeScope is one character with default "P". The three OITM flags after it
            // (InvLevFromItmDts, ProductionEquipment, ShortageTracking) are single characters that
            // default to "N".
            DORBEFEN_OITM_ILeadTimeScope.SetTableName("OITM"); DORBEFEN_OITM_ILeadTimeScope.SetName("ILeadTimeScope"); DORBEFEN_OITM_ILeadTimeScope.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMILeadTimeScope_DB_")); DORBEFEN_OITM_ILeadTimeScope.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITM_ILeadTimeScope.SetEditSize(1); DORBEFEN_OITM_ILeadTimeScope.DefaultValue = "P";
            UDFs.Add(DORBEFEN_OITM_ILeadTimeScope);
            ICustomField DORBEFEN_OITM_InvLevFromItmDts = new TableCustomField();
            DORBEFEN_OITM_InvLevFromItmDts.SetTableName("OITM"); DORBEFEN_OITM_InvLevFromItmDts.SetName("InvLevFromItmDts"); DORBEFEN_OITM_InvLevFromItmDts.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMInvLevFromItmDts_DB_")); DORBEFEN_OITM_InvLevFromItmDts.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITM_InvLevFromItmDts.SetEditSize(1); DORBEFEN_OITM_InvLevFromItmDts.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITM_InvLevFromItmDts);
            ICustomField DORBEFEN_OITM_ProductionEquipment = new TableCustomField();
            DORBEFEN_OITM_ProductionEquipment.SetTableName("OITM"); DORBEFEN_OITM_ProductionEquipment.SetName("ProductionEquipment"); DORBEFEN_OITM_ProductionEquipment.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMProductionEquipment_DB_")); DORBEFEN_OITM_ProductionEquipment.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITM_ProductionEquipment.SetEditSize(1); DORBEFEN_OITM_ProductionEquipment.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITM_ProductionEquipment);
            ICustomField DORBEFEN_OITM_ShortageTracking = new TableCustomField();
            DORBEFEN_OITM_ShortageTracking.SetTableName("OITM"); DORBEFEN_OITM_ShortageTracking.SetName("ShortageTracking"); DORBEFEN_OITM_ShortageTracking.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITMShortageTracking_DB_")); DORBEFEN_OITM_ShortageTracking.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OITM_ShortageTracking.SetEditSize(1); DORBEFEN_OITM_ShortageTracking.DefaultValue = "N";
            UDFs.Add(DORBEFEN_OITM_ShortageTracking);
            #endregion
            #region Journal Entry (OJDT)
            ICustomField DORBEFEN_Document_Type = new TableCustomField();
            // On OJDT, TransType is 20-character text, BaseRef is numeric with size 11, and
            // BaseJERef is alpha with size 11. BaseRef and BaseJERef share a width but not a type,
            // so BaseJERef stores its reference as text.
            DORBEFEN_Document_Type.SetTableName("OJDT"); DORBEFEN_Document_Type.SetName("TransType"); DORBEFEN_Document_Type.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnTransType_DB_")); DORBEFEN_Document_Type.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_Document_Type.SetEditSize(20);
            UDFs.Add(DORBEFEN_Document_Type);
            ICustomField DORBEFEN_Base_Ref = new TableCustomField();
            DORBEFEN_Base_Ref.SetTableName("OJDT"); DORBEFEN_Base_Ref.SetName("BaseRef"); DORBEFEN_Base_Ref.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseRef_DB_")); DORBEFEN_Base_Ref.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_Base_Ref.SetEditSize(11);
            UDFs.Add(DORBEFEN_Base_Ref);
            ICustomField DORBEFEN_Base_JE_Ref = new TableCustomField();
            DORBEFEN_Base_JE_Ref.SetTableName("OJDT"); DORBEFEN_Base_JE_Ref.SetName("BaseJERef"); DORBEFEN_Base_JE_Ref.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseJERef_DB_")); DORBEFEN_Base_JE_Ref.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_Base_JE_Ref.SetEditSize(11);
            UDFs.Add(DORBEFEN_Base_JE_Ref);
            ICustomField DORBEFEN_isCA = new TableCustomField();
            // IsCA is the only OJDT field with a fixed list. Like SettCstsBT it has keys "Y" and
            // "N", the lbl_Yes and lbl_No labels, and default "N", all within its one-character
            // size.
            DORBEFEN_isCA.SetTableName("OJDT"); DORBEFEN_isCA.SetName("IsCA"); DORBEFEN_isCA.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnIsCA_DB_")); DORBEFEN_isCA.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_isCA.SetEditSize(1); DORBEFEN_isCA.ValidValuesMD.Add("Y", MenuTranslator.GetTranslatedMessage("lbl_Yes")); DORBEFEN_isCA.ValidValuesMD.Add("N", MenuTranslator.GetTranslatedMessage("lbl_No")); DORBEFEN_isCA.DefaultValue = "N";
            UDFs.Add(DORBEFEN_isCA);
            #endregion
            #region JournalEntryEntail (JDT1)
            ICustomField DORBEFEN_LineNumRef = new TableCustomField();
            DORBEFEN_LineNumRef.SetTableName("JDT1"); DORBEFEN_LineNumRef.SetName("LineNumRef"); DORBEFEN_LineNumRef.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnLineNumRef_DB_")); DORBEFEN_LineNumRef.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_LineNumRef.SetEditSize(11);
            UDFs.Add(DORBEFEN_LineNumRef);
            ICustomField DORBEFEN_MOREntry = new TableCustomField();
            DORBEFEN_MOREntry.SetTableName("JDT1"); DORBEFEN_MOREntry.SetName("MOREntry"); DORBEFEN_MOREntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnMOREntry_DB_")); DORBEFEN_MOREntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_MOREntry.SetEditSize(11);
            UDFs.Add(DORBEFEN_MOREntry);
            ICustomField DORBEFEN_MORDocNum = new TableCustomField();
            DORBEFEN_MORDocNum.SetTableName("JDT1"); DORBEFEN_MORDocNum.SetName("MORDocNum"); DORBEFEN_MORDocNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnMORDocNum_DB_")); DORBEFEN_MORDocNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_MORDocNum.SetEditSize(11);
            UDFs.Add(DORBEFEN_MORDocNum);
            ICustomField DORBEFEN_JDT1_Quantity = new TableCustomField();
            // Qty is a db_Float with st_Quantity and default "0". Like PackSize, it sets no edit
            // size.
            DORBEFEN_JDT1_Quantity.SetTableName("JDT1"); DORBEFEN_JDT1_Quantity.SetName("Qty"); DORBEFEN_JDT1_Quantity.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnQty_DB_")); DORBEFEN_JDT1_Quantity.SetType(SAPbobsCOM.BoFieldTypes.db_Float); DORBEFEN_JDT1_Quantity.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity); DORBEFEN_JDT1_Quantity.DefaultValue = "0";
            UDFs.Add(DORBEFEN_JDT1_Quantity);
            ICustomField DORBEFEN_CostType = new TableCustomField();
            // CostType is one character and sets DefaultValue explicitly to an empty string.
            // PickType, the OBPL fields, WOR1 ItemType and OMRV CreatedByPF also assign ""
            // directly.
            DORBEFEN_CostType.SetTableName("JDT1"); DORBEFEN_CostType.SetName("CostType"); DORBEFEN_CostType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_JDT1_CostType_DB_")); DORBEFEN_CostType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_CostType.SetEditSize(1); DORBEFEN_CostType.DefaultValue = "";
            UDFs.Add(DORBEFEN_CostType);
            ICustomField DORBEFEN_BaseType = new TableCustomField();
            // BaseType is alpha 20 and BaseEntry and BaseLine are numeric 10. The same holds for
            // the Related* trio. These six fields are repeated with identical definitions and the
            // same description keys on IGE1 and IGN1.
            DORBEFEN_BaseType.SetTableName("JDT1"); DORBEFEN_BaseType.SetName("BaseType"); DORBEFEN_BaseType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseType_DB_")); DORBEFEN_BaseType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_BaseType.SetEditSize(20);
            UDFs.Add(DORBEFEN_BaseType);
            ICustomField DORBEFEN_BaseEntry = new TableCustomField();
            DORBEFEN_BaseEntry.SetTableName("JDT1"); DORBEFEN_BaseEntry.SetName("BaseEntry"); DORBEFEN_BaseEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseEntry_DB_")); DORBEFEN_BaseEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_BaseEntry.SetEditSize(10);
            UDFs.Add(DORBEFEN_BaseEntry);
            ICustomField DORBEFEN_BaseLine = new TableCustomField();
            DORBEFEN_BaseLine.SetTableName("JDT1"); DORBEFEN_BaseLine.SetName("BaseLine"); DORBEFEN_BaseLine.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseLine_DB_")); DORBEFEN_BaseLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_BaseLine.SetEditSize(10);
            UDFs.Add(DORBEFEN_BaseLine);
            ICustomField DORBEFEN_RelatedType = new TableCustomField();
            DORBEFEN_RelatedType.SetTableName("JDT1"); DORBEFEN_RelatedType.SetName("RelatedType"); DORBEFEN_RelatedType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedType_DB_")); DORBEFEN_RelatedType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_RelatedType.SetEditSize(20);
            UDFs.Add(DORBEFEN_RelatedType);
            ICustomField DORBEFEN_RelatedEntry = new TableCustomField();
            // RelatedEntry and RelatedLine are numeric 10 and RelatedType is alpha 20, the same
            // pattern as the Base* fields.
            DORBEFEN_RelatedEntry.SetTableName("JDT1"); DORBEFEN_RelatedEntry.SetName("RelatedEntry"); DORBEFEN_RelatedEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedEntry_DB_")); DORBEFEN_RelatedEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_RelatedEntry.SetEditSize(10);
            UDFs.Add(DORBEFEN_RelatedEntry);
            ICustomField DORBEFEN_RelatedLine = new TableCustomField();
            DORBEFEN_RelatedLine.SetTableName("JDT1"); DORBEFEN_RelatedLine.SetName("RelatedLine"); DORBEFEN_RelatedLine.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedLine_DB_")); DORBEFEN_RelatedLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_RelatedLine.SetEditSize(10);
            UDFs.Add(DORBEFEN_RelatedLine);
            #endregion
            #region Cost Center (OPRC)
            ICustomField DORBEFEN_OPRC_CT_Acct5 = new TableCustomField();
            // On OPRC, CT_Acct5 and CT_ContrAcct are 15-character alpha fields. The second
            // variable is named ContrAcct, but the stored field name is "CT_ContrAcct".
            DORBEFEN_OPRC_CT_Acct5.SetTableName("OPRC"); DORBEFEN_OPRC_CT_Acct5.SetName("CT_Acct5"); DORBEFEN_OPRC_CT_Acct5.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnCystCenterCA5_DB_")); DORBEFEN_OPRC_CT_Acct5.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OPRC_CT_Acct5.SetEditSize(15);
            UDFs.Add(DORBEFEN_OPRC_CT_Acct5);
            ICustomField DORBEFEN_OPRC_ContrAcct = new TableCustomField();
            DORBEFEN_OPRC_ContrAcct.SetTableName("OPRC"); DORBEFEN_OPRC_ContrAcct.SetName("CT_ContrAcct"); DORBEFEN_OPRC_ContrAcct.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnContraAccount_DB_")); DORBEFEN_OPRC_ContrAcct.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OPRC_ContrAcct.SetEditSize(15);
            UDFs.Add(DORBEFEN_OPRC_ContrAcct);
            #endregion
            #region IGE1
            ICustomField IGE1_ManRefDocEntry = new TableCustomField();
            // IGE1 DocEntry and DocNum are alpha with size 11, not numeric, while LineNum below is
            // numeric 11. Code reading these columns gets text for the first two and a number for
            // the third.
            IGE1_ManRefDocEntry.SetTableName("IGE1"); IGE1_ManRefDocEntry.SetName("DocEntry"); IGE1_ManRefDocEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Ige1_ManRefDocEntry")); IGE1_ManRefDocEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGE1_ManRefDocEntry.SetEditSize(11);
            UDFs.Add(IGE1_ManRefDocEntry);
            ICustomField IGE1_ManRefDocNum = new TableCustomField();
            IGE1_ManRefDocNum.SetTableName("IGE1"); IGE1_ManRefDocNum.SetName("DocNum"); IGE1_ManRefDocNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Ige1_ManRefDocNum")); IGE1_ManRefDocNum.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGE1_ManRefDocNum.SetEditSize(11);
            UDFs.Add(IGE1_ManRefDocNum);
            ICustomField IGE1_ManItemType = new TableCustomField();
            // ItemType is a 2-character alpha field. It has the same width as WOR1 ItemType
            // further down, which additionally defaults to "".
            IGE1_ManItemType.SetTableName("IGE1"); IGE1_ManItemType.SetName("ItemType"); IGE1_ManItemType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnManItemType")); IGE1_ManItemType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGE1_ManItemType.SetEditSize(2);
            UDFs.Add(IGE1_ManItemType);
            ICustomField IGE1_ManLineNum = new TableCustomField();
            IGE1_ManLineNum.SetTableName("IGE1"); IGE1_ManLineNum.SetName("LineNum"); IGE1_ManLineNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Ige1_ManLineNum")); IGE1_ManLineNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGE1_ManLineNum.SetEditSize(11);
            UDFs.Add(IGE1_ManLineNum);
            ICustomField IGE1_BaseType = new TableCustomField();
            IGE1_BaseType.SetTableName("IGE1"); IGE1_BaseType.SetName("BaseType"); IGE1_BaseType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseType_DB_")); IGE1_BaseType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGE1_BaseType.SetEditSize(20);
            UDFs.Add(IGE1_BaseType);
            ICustomField IGE1_BaseEntry = new TableCustomField();
            IGE1_BaseEntry.SetTableName("IGE1"); IGE1_BaseEntry.SetName("BaseEntry"); IGE1_BaseEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseEntry_DB_")); IGE1_BaseEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGE1_BaseEntry.SetEditSize(10);
            UDFs.Add(IGE1_BaseEntry);
            ICustomField IGE1_BaseLine = new TableCustomField();
            IGE1_BaseLine.SetTableName("IGE1"); IGE1_BaseLine.SetName("BaseLine"); IGE1_BaseLine.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseLine_DB_")); IGE1_BaseLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGE1_BaseLine.SetEditSize(10);
            UDFs.Add(IGE1_BaseLine);
            ICustomField IGE1_RelatedType = new TableCustomField();
            IGE1_RelatedType.SetTableName("IGE1"); IGE1_RelatedType.SetName("RelatedType"); IGE1_RelatedType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedType_DB_")); IGE1_RelatedType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGE1_RelatedType.SetEditSize(20);
            UDFs.Add(IGE1_RelatedType);
            ICustomField IGE1_RelatedEntry = new TableCustomField();
            IGE1_RelatedEntry.SetTableName("IGE1"); IGE1_RelatedEntry.SetName("RelatedEntry"); IGE1_RelatedEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedEntry_DB_")); IGE1_RelatedEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGE1_RelatedEntry.SetEditSize(10);
            UDFs.Add(IGE1_RelatedEntry);
            ICustomField IGE1_RelatedLine = new TableCustomField();
            IGE1_RelatedLine.SetTableName("IGE1"); IGE1_RelatedLine.SetName("RelatedLine"); IGE1_RelatedLine.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedLine_DB_")); IGE1_RelatedLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGE1_RelatedLine.SetEditSize(10);
            UDFs.Add(IGE1_RelatedLine);
            ICustomField IGN1_LocCode = new TableCustomField();
            // This LocCode is added to IGN1 even though it sits inside the IGE1 region. It reuses
            // the OWHS LocCode description key, with an edit size of 8 instead of 15.
            IGN1_LocCode.SetTableName("IGN1"); IGN1_LocCode.SetName("LocCode"); IGN1_LocCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSLocCode_DB_")); IGN1_LocCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGN1_LocCode.SetEditSize(8);
            UDFs.Add(IGN1_LocCode);
            #endregion
            #region IGN1
            ICustomField IGN1_PickEntry = new TableCustomField();
            // PickEntry and PickLine on IGN1 are numeric with size 11.
            IGN1_PickEntry.SetTableName("IGN1"); IGN1_PickEntry.SetName("PickEntry"); IGN1_PickEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_IgnPickEntry")); IGN1_PickEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGN1_PickEntry.SetEditSize(11);
            UDFs.Add(IGN1_PickEntry);
            ICustomField IGN1_PickLine = new TableCustomField();
            IGN1_PickLine.SetTableName("IGN1"); IGN1_PickLine.SetName("PickLine"); IGN1_PickLine.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_IgnPickLine")); IGN1_PickLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGN1_PickLine.SetEditSize(11);
            UDFs.Add(IGN1_PickLine);
            ICustomField IGN1_PickType = new TableCustomField();
            // The allowed keys have different lengths: the longest is "DORBEFEN_PickReceipt", which
            // is 17 characters, and the size of 50 covers it. The empty key lets the field stay
            // blank, matching the default of "".
            IGN1_PickType.SetTableName("IGN1"); IGN1_PickType.SetName("PickType"); IGN1_PickType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_IgnPickType")); IGN1_PickType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);  IGN1_PickType.ValidValuesMD.Add("DORBEFEN_PickReceipt", MenuTranslator.GetTranslatedMessage("DORBEFEN_PickReceipt")); IGN1_PickType.ValidValuesMD.Add("DORBEFEN_PickOrder", MenuTranslator.GetTranslatedMessage("DORBEFEN_PickOrder")); IGN1_PickType.ValidValuesMD.Add("67", MenuTranslator.GetTranslatedMessage("DORBEFEN_StockTransfer")); IGN1_PickType.ValidValuesMD.Add("", ""); IGN1_PickType.DefaultValue = ""; IGN1_PickType.SetEditSize(50);
            UDFs.Add(IGN1_PickType);
            //IGN1_BaseType
            ICustomField IGN1_BaseType = new TableCustomField();
            IGN1_BaseType.SetTableName("IGN1"); IGN1_BaseType.SetName("BaseType"); IGN1_BaseType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseType_DB_")); IGN1_BaseType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGN1_BaseType.SetEditSize(20);
            UDFs.Add(IGN1_BaseType);
            ICustomField IGN1_BaseEntry = new TableCustomField();
            IGN1_BaseEntry.SetTableName("IGN1"); IGN1_BaseEntry.SetName("BaseEntry"); IGN1_BaseEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseEntry_DB_")); IGN1_BaseEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGN1_BaseEntry.SetEditSize(10);
            UDFs.Add(IGN1_BaseEntry);
            ICustomField IGN1_BaseLine = new TableCustomField();
            IGN1_BaseLine.SetTableName("IGN1"); IGN1_BaseLine.SetName("BaseLine"); IGN1_BaseLine.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnBaseLine_DB_")); IGN1_BaseLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGN1_BaseLine.SetEditSize(10);
            UDFs.Add(IGN1_BaseLine);
            ICustomField IGN1_RelatedType = new TableCustomField();
            IGN1_RelatedType.SetTableName("IGN1"); IGN1_RelatedType.SetName("RelatedType"); IGN1_RelatedType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedType_DB_")); IGN1_RelatedType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IGN1_RelatedType.SetEditSize(20);
            UDFs.Add(IGN1_RelatedType);
            ICustomField IGN1_RelatedEntry = new TableCustomField();
            IGN1_RelatedEntry.SetTableName("IGN1"); IGN1_RelatedEntry.SetName("RelatedEntry"); IGN1_RelatedEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedEntry_DB_")); IGN1_RelatedEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGN1_RelatedEntry.SetEditSize(10);
            UDFs.Add(IGN1_RelatedEntry);
            ICustomField IGN1_RelatedLine = new TableCustomField();
            IGN1_RelatedLine.SetTableName("IGN1"); IGN1_RelatedLine.SetName("RelatedLine"); IGN1_RelatedLine.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRelatedLine_DB_")); IGN1_RelatedLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); IGN1_RelatedLine.SetEditSize(10);
            UDFs.Add(IGN1_RelatedLine);
            #endregion


            ICustomField OWOR_MnfOrdDocEntry = new TableCustomField();
            // MnfOrdDocEntry is a numeric field of size 11 on OWOR. It sits outside any region
            // between the IGN1 and OINV blocks.
            OWOR_MnfOrdDocEntry.SetTableName("OWOR"); OWOR_MnfOrdDocEntry.SetName("MnfOrdDocEntry"); OWOR_MnfOrdDocEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWOR_MnfOrdDocEntry_DB_")); OWOR_MnfOrdDocEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); OWOR_MnfOrdDocEntry.SetEditSize(11);
            UDFs.Add(OWOR_MnfOrdDocEntry);

            #region OINV
            ICustomField OINV_FromProduction = new TableCustomField();
            // FromProduction on OINV is a one-character alpha field. Its "N" default is assigned
            // in a separate statement on the following line.
            OINV_FromProduction.SetTableName("OINV"); OINV_FromProduction.SetName("FromProduction"); OINV_FromProduction.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Inv1FromProduction")); OINV_FromProduction.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OINV_FromProduction.SetEditSize(1);
            OINV_FromProduction.DefaultValue = "N";
            UDFs.Add(OINV_FromProduction);
            #endregion


            #region INV1
            ICustomField INV1_Classification = new TableCustomField();
            // Classification on INV1 is a 10-character alpha field. INC1 and IQR1 define a
            // Classification with the same size but with literal, untranslated descriptions.
            INV1_Classification.SetTableName("INV1"); INV1_Classification.SetName("Classification"); INV1_Classification.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Inv1_Classification")); INV1_Classification.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); INV1_Classification.SetEditSize(10);
            UDFs.Add(INV1_Classification);
            #endregion

            #region RDR1
            ICustomField DORBEFEN_Rdr1_Revision = new TableCustomField();
            // On RDR1, Revision is 20 characters and RevisionName is 100. OAT1, INC1 and IQR1 use
            // these same widths, while OBTN and OSRN use 50 for Revision and a different second
            // name, RevisionDesc.
            DORBEFEN_Rdr1_Revision.SetTableName("RDR1"); DORBEFEN_Rdr1_Revision.SetName("Revision"); DORBEFEN_Rdr1_Revision.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1Revision")); DORBEFEN_Rdr1_Revision.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_Rdr1_Revision.SetEditSize(20);
            UDFs.Add(DORBEFEN_Rdr1_Revision);
            ICustomField DORBEFEN_Rdr1_RevisionName = new TableCustomField();
            DORBEFEN_Rdr1_RevisionName.SetTableName("RDR1"); DORBEFEN_Rdr1_RevisionName.SetName("RevisionName"); DORBEFEN_Rdr1_RevisionName.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1RevisionName")); DORBEFEN_Rdr1_RevisionName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_Rdr1_RevisionName.SetEditSize(100);
            UDFs.Add(DORBEFEN_Rdr1_RevisionName);
            #endregion

            #region OAT1
            ICustomField OAT1_Revision = new TableCustomField();
            // OAT1 reuses the RDR1 description keys, so both tables show the same labels for their
            // revision fields.
            OAT1_Revision.SetTableName("OAT1"); OAT1_Revision.SetName("Revision"); OAT1_Revision.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1Revision")); OAT1_Revision.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OAT1_Revision.SetEditSize(20);
            UDFs.Add(OAT1_Revision);
            ICustomField OAT1_RevisionName = new TableCustomField();
            OAT1_RevisionName.SetTableName("OAT1"); OAT1_RevisionName.SetName("RevisionName"); OAT1_RevisionName.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1RevisionName")); OAT1_RevisionName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OAT1_RevisionName.SetEditSize(100);
            UDFs.Add(OAT1_RevisionName);
            #endregion

            ICustomField OWTR_BaseEntry = new TableCustomField();
            // The OWTR field is named "PF_BaseEntry", not "BaseEntry", and is numeric 10. RefNo,
            // next, is also numeric 10.
            OWTR_BaseEntry.SetTableName("OWTR"); OWTR_BaseEntry.SetName("PF_BaseEntry"); OWTR_BaseEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWTR_PF_BaseEntry_DB_")); OWTR_BaseEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); OWTR_BaseEntry.SetEditSize(10);
            UDFs.Add(OWTR_BaseEntry);
            ICustomField OWTR_RefNo = new TableCustomField();
            OWTR_RefNo.SetTableName("OWTR"); OWTR_RefNo.SetName("RefNo"); OWTR_RefNo.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWTR_RefNo_DB_")); OWTR_RefNo.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); OWTR_RefNo.SetEditSize(10);
            UDFs.Add(OWTR_RefNo);


            #region OHEM
            ICustomField OHEM_PDCLOGIN = new TableCustomField();
            // OHEM PDC_LOGIN, PDC_SETTINGS and PDC_PASS are plain 30-character alpha fields
            // without defaults.
            OHEM_PDCLOGIN.SetTableName("OHEM"); OHEM_PDCLOGIN.SetName("PDC_LOGIN"); OHEM_PDCLOGIN.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_LOGIN")); OHEM_PDCLOGIN.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCLOGIN.SetEditSize(30);
            UDFs.Add(OHEM_PDCLOGIN);
            ICustomField OHEM_PDCSETTINGS = new TableCustomField();
            OHEM_PDCSETTINGS.SetTableName("OHEM"); OHEM_PDCSETTINGS.SetName("PDC_SETTINGS"); OHEM_PDCSETTINGS.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_SETTINGS")); OHEM_PDCSETTINGS.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCSETTINGS.SetEditSize(30);
            UDFs.Add(OHEM_PDCSETTINGS);
            ICustomField OHEM_PDCPASS = new TableCustomField();
            OHEM_PDCPASS.SetTableName("OHEM"); OHEM_PDCPASS.SetName("PDC_PASS"); OHEM_PDCPASS.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_PASS")); OHEM_PDCPASS.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCPASS.SetEditSize(30);
            UDFs.Add(OHEM_PDCPASS);
            ICustomField OHEM_PDCRMNGMT = new TableCustomField();
            // PDC_RMNGMT defaults to "N". Later in this block PDC_FrmSett defaults to "Y", and
            // both IsDownTime flags default to "N". All four are single characters without value
            // lists.
            OHEM_PDCRMNGMT.SetTableName("OHEM"); OHEM_PDCRMNGMT.SetName("PDC_RMNGMT"); OHEM_PDCRMNGMT.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_RMNGMT")); OHEM_PDCRMNGMT.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCRMNGMT.SetEditSize(1); OHEM_PDCRMNGMT.DefaultValue = "N";
            UDFs.Add(OHEM_PDCRMNGMT);
            ICustomField OHEM_PDCXML = new TableCustomField();
            // PDC_XML is a memo field, so it has no edit size, like PDC_FilterSettingsXML below.
            OHEM_PDCXML.SetTableName("OHEM"); OHEM_PDCXML.SetName("PDC_XML"); OHEM_PDCXML.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_XML")); OHEM_PDCXML.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(OHEM_PDCXML);
            ICustomField OHEM_PDCFrmSett = new TableCustomField();
            OHEM_PDCFrmSett.SetTableName("OHEM"); OHEM_PDCFrmSett.SetName("PDC_FrmSett"); OHEM_PDCFrmSett.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_FrmSett")); OHEM_PDCFrmSett.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCFrmSett.SetEditSize(1); OHEM_PDCFrmSett.DefaultValue = "Y";
            UDFs.Add(OHEM_PDCFrmSett);
            ICustomField OHEM_LabourCode = new TableCustomField();
            // LabourCode and PDC_RFID_UID are 20-character alpha fields. PDC_MoOthRes and
            // PDC_BARCODE, which follow, are 50 characters.
            OHEM_LabourCode.SetTableName("OHEM"); OHEM_LabourCode.SetName("LabourCode"); OHEM_LabourCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_LabourCode")); OHEM_LabourCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_LabourCode.SetEditSize(20);
            UDFs.Add(OHEM_LabourCode);
            ICustomField OHEM_PDC_RFID_UID = new TableCustomField();
            OHEM_PDC_RFID_UID.SetTableName("OHEM"); OHEM_PDC_RFID_UID.SetName("PDC_RFID_UID"); OHEM_PDC_RFID_UID.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_RFID_UID")); OHEM_PDC_RFID_UID.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDC_RFID_UID.SetEditSize(20);
            UDFs.Add(OHEM_PDC_RFID_UID);
            ICustomField OHEM_PDCMoOthRes = new TableCustomField();
            OHEM_PDCMoOthRes.SetTableName("OHEM"); OHEM_PDCMoOthRes.SetName("PDC_MoOthRes"); OHEM_PDCMoOthRes.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_MoOthRes")); OHEM_PDCMoOthRes.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCMoOthRes.SetEditSize(50);
            UDFs.Add(OHEM_PDCMoOthRes);
            ICustomField OHEM_PDCBarcode= new TableCustomField();
            OHEM_PDCBarcode.SetTableName("OHEM"); OHEM_PDCBarcode.SetName("PDC_BARCODE"); OHEM_PDCBarcode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_BARCODE")); OHEM_PDCBarcode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCBarcode.SetEditSize(50);
            UDFs.Add(OHEM_PDCBarcode);
            ICustomField OHEM_PDCFilterSettingsXML = new TableCustomField();
            OHEM_PDCFilterSettingsXML.SetTableName("OHEM"); OHEM_PDCFilterSettingsXML.SetName("PDC_FilterSettingsXML"); OHEM_PDCFilterSettingsXML.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_FilterSettingsXML")); OHEM_PDCFilterSettingsXML.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(OHEM_PDCFilterSettingsXML);
            ICustomField OHEM_PDCIsDownTimeTech= new TableCustomField();
            // PDC_IsDownTimeTech and PDC_IsDownTimeSuperv are defined identically apart from their
            // names and description keys.
            OHEM_PDCIsDownTimeTech.SetTableName("OHEM"); OHEM_PDCIsDownTimeTech.SetName("PDC_IsDownTimeTech"); OHEM_PDCIsDownTimeTech.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_IsDownTimeTech")); OHEM_PDCIsDownTimeTech.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCIsDownTimeTech.SetEditSize(1); OHEM_PDCIsDownTimeTech.DefaultValue = "N";
            UDFs.Add(OHEM_PDCIsDownTimeTech);
            ICustomField OHEM_PDCIsDownTimeSuperv= new TableCustomField();
            OHEM_PDCIsDownTimeSuperv.SetTableName("OHEM"); OHEM_PDCIsDownTimeSuperv.SetName("PDC_IsDownTimeSuperv"); OHEM_PDCIsDownTimeSuperv.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDC_IsDownTimeSuperv")); OHEM_PDCIsDownTimeSuperv.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OHEM_PDCIsDownTimeSuperv.SetEditSize(1); OHEM_PDCIsDownTimeSuperv.DefaultValue = "N";
            UDFs.Add(OHEM_PDCIsDownTimeSuperv);
            #endregion

            #region RDN1
            ICustomField DORBEFEN_RDN1_CmplDocEntry = new TableCustomField();
            // On RDN1, CmplDocEntry, CmplDocNum and CmplSeries are all alpha with size 11, so all
            // three are stored as text.
            DORBEFEN_RDN1_CmplDocEntry.SetTableName("RDN1"); DORBEFEN_RDN1_CmplDocEntry.SetName("CmplDocEntry"); DORBEFEN_RDN1_CmplDocEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RDN1CmplDocEntry")); DORBEFEN_RDN1_CmplDocEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_RDN1_CmplDocEntry.SetEditSize(11);
            UDFs.Add(DORBEFEN_RDN1_CmplDocEntry);
            ICustomField DORBEFEN_RDN1_CmplDocNum = new TableCustomField();
            DORBEFEN_RDN1_CmplDocNum.SetTableName("RDN1"); DORBEFEN_RDN1_CmplDocNum.SetName("CmplDocNum"); DORBEFEN_RDN1_CmplDocNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RDN1CmplDocNum")); DORBEFEN_RDN1_CmplDocNum.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_RDN1_CmplDocNum.SetEditSize(11);
            UDFs.Add(DORBEFEN_RDN1_CmplDocNum);
            ICustomField DORBEFEN_RDN1_CmplSeries = new TableCustomField();
            DORBEFEN_RDN1_CmplSeries.SetTableName("RDN1"); DORBEFEN_RDN1_CmplSeries.SetName("CmplSeries"); DORBEFEN_RDN1_CmplSeries.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RDN1CmplSeries")); DORBEFEN_RDN1_CmplSeries.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_RDN1_CmplSeries.SetEditSize(11);
            UDFs.Add(DORBEFEN_RDN1_CmplSeries);
            #endregion

            #region RPD1
            ICustomField DORBEFEN_RPD1_CmplDocEntry = new TableCustomField();
            // RPD1 copies the RDN1 trio exactly, including the "DORBEFEN_RDN1..." description
            // keys, so both tables share their labels.
            DORBEFEN_RPD1_CmplDocEntry.SetTableName("RPD1"); DORBEFEN_RPD1_CmplDocEntry.SetName("CmplDocEntry"); DORBEFEN_RPD1_CmplDocEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RDN1CmplDocEntry")); DORBEFEN_RPD1_CmplDocEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_RPD1_CmplDocEntry.SetEditSize(11);
            UDFs.Add(DORBEFEN_RPD1_CmplDocEntry);
            ICustomField DORBEFEN_RPD1_CmplDocNum = new TableCustomField();
            DORBEFEN_RPD1_CmplDocNum.SetTableName("RPD1"); DORBEFEN_RPD1_CmplDocNum.SetName("CmplDocNum"); DORBEFEN_RPD1_CmplDocNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RDN1CmplDocNum")); DORBEFEN_RPD1_CmplDocNum.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_RPD1_CmplDocNum.SetEditSize(11);
            UDFs.Add(DORBEFEN_RPD1_CmplDocNum);
            ICustomField DORBEFEN_RPD1_CmplSeries = new TableCustomField();
            DORBEFEN_RPD1_CmplSeries.SetTableName("RPD1"); DORBEFEN_RPD1_CmplSeries.SetName("CmplSeries"); DORBEFEN_RPD1_CmplSeries.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RDN1CmplSeries")); DORBEFEN_RPD1_CmplSeries.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_RPD1_CmplSeries.SetEditSize(11);
            UDFs.Add(DORBEFEN_RPD1_CmplSeries);
            #endregion

            #region Batch
            ICustomField DORBEFEN_OBTNExpiryTime = new TableCustomField();
            // ExpiryTime is a db_Date with the st_Time subtype and edit size 10. The other OBTN
            // date fields below are plain db_Date, and all of them except QCADate set size 10.
            DORBEFEN_OBTNExpiryTime.SetTableName("OBTN"); DORBEFEN_OBTNExpiryTime.SetName("ExpiryTime"); DORBEFEN_OBTNExpiryTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNExpiryTime_DB_")); DORBEFEN_OBTNExpiryTime.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNExpiryTime.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time); DORBEFEN_OBTNExpiryTime.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNExpiryTime);
            ICustomField DORBEFEN_OBTNBaseEntry = new TableCustomField();
            // The OBTN BaseEntry is numeric 11 and BaseType is alpha 50. The Base* fields on JDT1,
            // IGE1 and IGN1 use 10 and 20, so values copied between these columns must fit the
            // narrower ones.
            DORBEFEN_OBTNBaseEntry.SetTableName("OBTN"); DORBEFEN_OBTNBaseEntry.SetName("BaseEntry"); DORBEFEN_OBTNBaseEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNBaseEntry_DB_")); DORBEFEN_OBTNBaseEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_OBTNBaseEntry.SetEditSize(11);
            UDFs.Add(DORBEFEN_OBTNBaseEntry);
            ICustomField DORBEFEN_OBTNBaseType = new TableCustomField();
            DORBEFEN_OBTNBaseType.SetTableName("OBTN"); DORBEFEN_OBTNBaseType.SetName("BaseType"); DORBEFEN_OBTNBaseType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNBaseType_DB_")); DORBEFEN_OBTNBaseType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OBTNBaseType.SetEditSize(50);
            UDFs.Add(DORBEFEN_OBTNBaseType);
            ICustomField DORBEFEN_OBTNConsDate = new TableCustomField();
            DORBEFEN_OBTNConsDate.SetTableName("OBTN"); DORBEFEN_OBTNConsDate.SetName("ConsDate"); DORBEFEN_OBTNConsDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNConsDate_DB_")); DORBEFEN_OBTNConsDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNConsDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNConsDate);
            ICustomField DORBEFEN_OBTNInDate = new TableCustomField();
            DORBEFEN_OBTNInDate.SetTableName("OBTN"); DORBEFEN_OBTNInDate.SetName("InDate"); DORBEFEN_OBTNInDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNInDate_DB_")); DORBEFEN_OBTNInDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNInDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNInDate);
            ICustomField DORBEFEN_OBTNLstInDate = new TableCustomField();
            DORBEFEN_OBTNLstInDate.SetTableName("OBTN"); DORBEFEN_OBTNLstInDate.SetName("LstInDate"); DORBEFEN_OBTNLstInDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNLstInDate_DB_")); DORBEFEN_OBTNLstInDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNLstInDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNLstInDate);
            ICustomField DORBEFEN_OBTNNxtInDate = new TableCustomField();
            DORBEFEN_OBTNNxtInDate.SetTableName("OBTN"); DORBEFEN_OBTNNxtInDate.SetName("NxtInDate"); DORBEFEN_OBTNNxtInDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNNxtInDate_DB_")); DORBEFEN_OBTNNxtInDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNNxtInDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNNxtInDate);
            ICustomField DORBEFEN_OBTNMnfDocEntry = new TableCustomField();
            // MnfDocEntry is a numeric field of size 11, the same width as OWOR MnfOrdDocEntry.
            DORBEFEN_OBTNMnfDocEntry.SetTableName("OBTN"); DORBEFEN_OBTNMnfDocEntry.SetName("MnfDocEntry"); DORBEFEN_OBTNMnfDocEntry.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNMnfDocEntry_DB_")); DORBEFEN_OBTNMnfDocEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); DORBEFEN_OBTNMnfDocEntry.SetEditSize(11);
            UDFs.Add(DORBEFEN_OBTNMnfDocEntry);
            ICustomField DORBEFEN_OBTNWCoDate = new TableCustomField();
            DORBEFEN_OBTNWCoDate.SetTableName("OBTN"); DORBEFEN_OBTNWCoDate.SetName("WCoDate"); DORBEFEN_OBTNWCoDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNWCoDate_DB_")); DORBEFEN_OBTNWCoDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNWCoDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNWCoDate);
            ICustomField DORBEFEN_OBTNWExDate = new TableCustomField();
            DORBEFEN_OBTNWExDate.SetTableName("OBTN"); DORBEFEN_OBTNWExDate.SetName("WExDate"); DORBEFEN_OBTNWExDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNWExDate_DB_")); DORBEFEN_OBTNWExDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNWExDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNWExDate);
            ICustomField DORBEFEN_OBTNRevision = new TableCustomField();
            // On OBTN, Revision is 50 characters and RevisionDesc is 100. The OSRN pair below
            // copies both sizes and both description keys.
            DORBEFEN_OBTNRevision.SetTableName("OBTN"); DORBEFEN_OBTNRevision.SetName("Revision"); DORBEFEN_OBTNRevision.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNRevision_DB_")); DORBEFEN_OBTNRevision.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OBTNRevision.SetEditSize(50);
            UDFs.Add(DORBEFEN_OBTNRevision);
            ICustomField DORBEFEN_OBTNRevisionDesc = new TableCustomField();
            DORBEFEN_OBTNRevisionDesc.SetTableName("OBTN"); DORBEFEN_OBTNRevisionDesc.SetName("RevisionDesc"); DORBEFEN_OBTNRevisionDesc.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNRevisionDesc_DB_")); DORBEFEN_OBTNRevisionDesc.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OBTNRevisionDesc.SetEditSize(100);
            UDFs.Add(DORBEFEN_OBTNRevisionDesc);
            // A serial's revision, as a batch's: the serial number details screen's matrix 43 and its QC tests read them.
            ICustomField DORBEFEN_OSRNRevision = new TableCustomField();
            DORBEFEN_OSRNRevision.SetTableName("OSRN"); DORBEFEN_OSRNRevision.SetName("Revision"); DORBEFEN_OSRNRevision.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNRevision_DB_")); DORBEFEN_OSRNRevision.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OSRNRevision.SetEditSize(50);
            UDFs.Add(DORBEFEN_OSRNRevision);
            ICustomField DORBEFEN_OSRNRevisionDesc = new TableCustomField();
            DORBEFEN_OSRNRevisionDesc.SetTableName("OSRN"); DORBEFEN_OSRNRevisionDesc.SetName("RevisionDesc"); DORBEFEN_OSRNRevisionDesc.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNRevisionDesc_DB_")); DORBEFEN_OSRNRevisionDesc.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OSRNRevisionDesc.SetEditSize(100);
            UDFs.Add(DORBEFEN_OSRNRevisionDesc);

            #region QC Fileds

            ICustomField DORBEFEN_ColumnQcs = new TableCustomField();
            // QCStatus is a one-character field with six single-letter keys: F, H, I, P, T and D,
            // each with a translated label. There is no DefaultValue, unlike the Y/N lists, so
            // this definition does not place a new row on any of these keys.
            DORBEFEN_ColumnQcs.SetTableName("OBTN"); DORBEFEN_ColumnQcs.SetName("QCStatus"); DORBEFEN_ColumnQcs.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnQcs_DB_")); DORBEFEN_ColumnQcs.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_ColumnQcs.SetEditSize(1);
            DORBEFEN_ColumnQcs.ValidValuesMD.Add("F", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCStatusFailed"));
            DORBEFEN_ColumnQcs.ValidValuesMD.Add("H", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCStatusOnHold"));
            DORBEFEN_ColumnQcs.ValidValuesMD.Add("I", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCStatusInspection"));
            DORBEFEN_ColumnQcs.ValidValuesMD.Add("P", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCStatusPassed"));
            DORBEFEN_ColumnQcs.ValidValuesMD.Add("T", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCStatusQCTesting"));
            DORBEFEN_ColumnQcs.ValidValuesMD.Add("D", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCStatusToBeDetermined"));
            UDFs.Add(DORBEFEN_ColumnQcs);
            ICustomField DORBEFEN_OBTNQCAction = new TableCustomField();
            // QCAction gets seven single-letter keys: R, D, S, W, B, N and G. Its value list is
            // filled before Remarks is created, but the field itself is added only after Remarks.
            // In the returned list, Remarks therefore comes before QCAction.
            DORBEFEN_OBTNQCAction.SetTableName("OBTN"); DORBEFEN_OBTNQCAction.SetName("QCAction"); DORBEFEN_OBTNQCAction.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnQCAction_DB_")); DORBEFEN_OBTNQCAction.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OBTNQCAction.SetEditSize(1);
            DORBEFEN_OBTNQCAction.ValidValuesMD.Add("R", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCSActionRework"));
            DORBEFEN_OBTNQCAction.ValidValuesMD.Add("D", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCSActionDowngrade"));
            DORBEFEN_OBTNQCAction.ValidValuesMD.Add("S", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCSActionScrap"));
            DORBEFEN_OBTNQCAction.ValidValuesMD.Add("W", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCSActionWriteOff"));
            DORBEFEN_OBTNQCAction.ValidValuesMD.Add("B", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCSActionbatchRecall"));
            DORBEFEN_OBTNQCAction.ValidValuesMD.Add("N", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCSActionbatchNone"));
            DORBEFEN_OBTNQCAction.ValidValuesMD.Add("G", MenuTranslator.GetTranslatedMessage("DORBEFEN_QCActionGoodsReturn"));
            ICustomField DORBEFEN_OBTNRemarks = new TableCustomField();
            // Remarks is a memo field, so it has no edit size.
            DORBEFEN_OBTNRemarks.SetTableName("OBTN"); DORBEFEN_OBTNRemarks.SetName("Remarks"); DORBEFEN_OBTNRemarks.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnRemarks_DB_")); DORBEFEN_OBTNRemarks.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            UDFs.Add(DORBEFEN_OBTNRemarks);
            // QCAction is appended here, after Remarks, even though it was fully configured
            // earlier.
            UDFs.Add(DORBEFEN_OBTNQCAction);
            ICustomField DORBEFEN_OBTNQCADate = new TableCustomField();
            // QCADate calls SetName before SetTableName and makes no SetEditSize call. QCSDate,
            // next, sets size 10 like the other OBTN dates.
            DORBEFEN_OBTNQCADate.SetName("QCADate"); DORBEFEN_OBTNQCADate.SetTableName("OBTN"); DORBEFEN_OBTNQCADate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnQCADate_DB_")); DORBEFEN_OBTNQCADate.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            UDFs.Add(DORBEFEN_OBTNQCADate);
            ICustomField DORBEFEN_OBTNQCSDate = new TableCustomField();
            DORBEFEN_OBTNQCSDate.SetName("QCSDate"); DORBEFEN_OBTNQCSDate.SetTableName("OBTN"); DORBEFEN_OBTNQCSDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_ColumnQCSDate_DB_")); DORBEFEN_OBTNQCSDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNQCSDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNQCSDate);
            #endregion
            ICustomField DORBEFEN_OBTNSupNumber = new TableCustomField();
            // SupNumber is alpha 36, BestBefDate is a date with size 10, and Origin is alpha 30.
            // These three follow the QC region but still target OBTN.
            DORBEFEN_OBTNSupNumber.SetName("SupNumber"); DORBEFEN_OBTNSupNumber.SetTableName("OBTN"); DORBEFEN_OBTNSupNumber.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNSupNumber_DB_")); DORBEFEN_OBTNSupNumber.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OBTNSupNumber.SetEditSize(36);
            UDFs.Add(DORBEFEN_OBTNSupNumber);
            ICustomField DORBEFEN_OBTNBestBefDate = new TableCustomField();
            DORBEFEN_OBTNBestBefDate.SetName("BestBefDate"); DORBEFEN_OBTNBestBefDate.SetTableName("OBTN"); DORBEFEN_OBTNBestBefDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNBestBefDate_DB_")); DORBEFEN_OBTNBestBefDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_OBTNBestBefDate.SetEditSize(10);
            UDFs.Add(DORBEFEN_OBTNBestBefDate);
            ICustomField DORBEFEN_OBTNOrigin = new TableCustomField();
            DORBEFEN_OBTNOrigin.SetName("Origin"); DORBEFEN_OBTNOrigin.SetTableName("OBTN"); DORBEFEN_OBTNOrigin.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OBTNOrigin_DB_")); DORBEFEN_OBTNOrigin.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_OBTNOrigin.SetEditSize(30);
            UDFs.Add(DORBEFEN_OBTNOrigin);
            #endregion
            #region Activities (OCLG)
            ICustomField Oclg_DocType = new TableCustomField();
            // On OCLG, DocType and DocKey are alpha 50 and DocNum is alpha 20. All three hold
            // document references as text, while RscLineNum and OprLineNum below are numeric 11.
            Oclg_DocType.SetTableName("OCLG"); Oclg_DocType.SetName("DocType"); Oclg_DocType.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OclgDocType")); Oclg_DocType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); Oclg_DocType.SetEditSize(50);
            UDFs.Add(Oclg_DocType);
            ICustomField Oclg_DocKey = new TableCustomField();
            Oclg_DocKey.SetTableName("OCLG"); Oclg_DocKey.SetName("DocKey"); Oclg_DocKey.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OclgDocKey")); Oclg_DocKey.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); Oclg_DocKey.SetEditSize(50);
            UDFs.Add(Oclg_DocKey);
            ICustomField Oclg_DocNum = new TableCustomField();
            Oclg_DocNum.SetTableName("OCLG"); Oclg_DocNum.SetName("DocNum"); Oclg_DocNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OclgDocNum")); Oclg_DocNum.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); Oclg_DocNum.SetEditSize(20);
            UDFs.Add(Oclg_DocNum);
            ICustomField Oclg_Source = new TableCustomField();
            // Source is a 5-character alpha field. OprCode and RscCode, which follow, are 20
            // characters.
            Oclg_Source.SetTableName("OCLG"); Oclg_Source.SetName("Source"); Oclg_Source.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Source")); Oclg_Source.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); Oclg_Source.SetEditSize(5);
            UDFs.Add(Oclg_Source);
            ICustomField Oclg_OprCode = new TableCustomField();
            Oclg_OprCode.SetTableName("OCLG"); Oclg_OprCode.SetName("OprCode"); Oclg_OprCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OprCode")); Oclg_OprCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); Oclg_OprCode.SetEditSize(20);
            UDFs.Add(Oclg_OprCode);
            ICustomField Oclg_RscCode = new TableCustomField();
            Oclg_RscCode.SetTableName("OCLG"); Oclg_RscCode.SetName("RscCode"); Oclg_RscCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RscCode")); Oclg_RscCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); Oclg_RscCode.SetEditSize(20);
            UDFs.Add(Oclg_RscCode);
            ICustomField Oclg_RscLineNum = new TableCustomField();
            Oclg_RscLineNum.SetTableName("OCLG"); Oclg_RscLineNum.SetName("RscLineNum"); Oclg_RscLineNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_RscLineNum")); Oclg_RscLineNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); Oclg_RscLineNum.SetEditSize(11);
            UDFs.Add(Oclg_RscLineNum);
            ICustomField Oclg_OprLineNum = new TableCustomField();
            Oclg_OprLineNum.SetTableName("OCLG"); Oclg_OprLineNum.SetName("OprLineNum"); Oclg_OprLineNum.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OprLineNum")); Oclg_OprLineNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); Oclg_OprLineNum.SetEditSize(11);
            UDFs.Add(Oclg_OprLineNum);
            ICustomField Oclg_PDCRefC = new TableCustomField();
            // PDCRefC is the last OCLG field, a 50-character alpha field without a default.
            Oclg_PDCRefC.SetTableName("OCLG"); Oclg_PDCRefC.SetName("PDCRefC"); Oclg_PDCRefC.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_PDCRefC")); Oclg_PDCRefC.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); Oclg_PDCRefC.SetEditSize(50);
            UDFs.Add(Oclg_PDCRefC);
            #endregion
            #region BP Master Data (OCRD)
            ICustomField OCRD_DfltPrty = new TableCustomField();
            // OCRD entries are spread over two lines each but follow the same sequence of steps.
            // DfltPrty is numeric with size 2 and default "0".
            OCRD_DfltPrty.SetTableName("OCRD"); OCRD_DfltPrty.SetName("DfltPrty"); OCRD_DfltPrty.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_BP_DfltPrty"));
            OCRD_DfltPrty.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); OCRD_DfltPrty.SetEditSize(2); OCRD_DfltPrty.DefaultValue = "0";
            UDFs.Add(OCRD_DfltPrty);
            ICustomField OCRD_DelTimeSlot = new TableCustomField();
            OCRD_DelTimeSlot.SetTableName("OCRD"); OCRD_DelTimeSlot.SetName("DelTimeSlot"); OCRD_DelTimeSlot.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_BP_DelTimeSlot"));
            // DelTimeSlot is a db_Date with st_Time and size 10. CRD1 DelTimeSlot, ORDR DelTime
            // and RDR1 DelTime use the same type, subtype, size and description key,
            // "DORBEFEN_BP_DelTimeSlot".
            OCRD_DelTimeSlot.SetType(SAPbobsCOM.BoFieldTypes.db_Date); OCRD_DelTimeSlot.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time); OCRD_DelTimeSlot.SetEditSize(10);
            UDFs.Add(OCRD_DelTimeSlot);
            ICustomField OCRD_ILeadTime = new TableCustomField();
            // The OCRD lead-time pair reuses the OWHS description keys and the widths 9 and 6.
            OCRD_ILeadTime.SetTableName("OCRD"); OCRD_ILeadTime.SetName("ILeadTime"); OCRD_ILeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSILeadTime_DB_"));
            OCRD_ILeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OCRD_ILeadTime.SetEditSize(9);
            UDFs.Add(OCRD_ILeadTime);
            ICustomField OCRD_RLeadTime = new TableCustomField();
            OCRD_RLeadTime.SetTableName("OCRD"); OCRD_RLeadTime.SetName("RLeadTime"); OCRD_RLeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSRLeadTime_DB_"));
            OCRD_RLeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OCRD_RLeadTime.SetEditSize(6);
            UDFs.Add(OCRD_RLeadTime);
            ICustomField OCRD_QCQualCode = new TableCustomField();
            // QCQualCode is a 50-character alpha field with no default.
            OCRD_QCQualCode.SetTableName("OCRD"); OCRD_QCQualCode.SetName("QCQualCode"); OCRD_QCQualCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_CRD_QCQualCode"));
            OCRD_QCQualCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OCRD_QCQualCode.SetEditSize(50);
            UDFs.Add(OCRD_QCQualCode);
            #endregion
            #region BP Master Data Delivery Tab(CRD1)
            ICustomField CRD1_DelTimeSlot = new TableCustomField();
            // CRD1 repeats the OCRD DelTimeSlot, ILeadTime and RLeadTime definitions, but not
            // DfltPrty or QCQualCode.
            CRD1_DelTimeSlot.SetTableName("CRD1"); CRD1_DelTimeSlot.SetName("DelTimeSlot"); CRD1_DelTimeSlot.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_BP_DelTimeSlot"));
            CRD1_DelTimeSlot.SetType(SAPbobsCOM.BoFieldTypes.db_Date); CRD1_DelTimeSlot.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time); CRD1_DelTimeSlot.SetEditSize(10);
            UDFs.Add(CRD1_DelTimeSlot);
            ICustomField CRD1_ILeadTime = new TableCustomField();
            CRD1_ILeadTime.SetTableName("CRD1"); CRD1_ILeadTime.SetName("ILeadTime"); CRD1_ILeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSILeadTime_DB_"));
            CRD1_ILeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); CRD1_ILeadTime.SetEditSize(9);
            UDFs.Add(CRD1_ILeadTime);
            ICustomField CRD1_RLeadTime = new TableCustomField();
            CRD1_RLeadTime.SetTableName("CRD1"); CRD1_RLeadTime.SetName("RLeadTime"); CRD1_RLeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSRLeadTime_DB_"));
            CRD1_RLeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); CRD1_RLeadTime.SetEditSize(6);
            UDFs.Add(CRD1_RLeadTime);
            #endregion
            #region ORCM - ReservationCancelationMessages
            // The fields for "@DORBEFEN_ORCM" are not listed here. They come from the comparer, which
            // reports the columns it finds still to be added.
            SettingsControl ORCM = new SettingsControl("", "ORCM", "@DORBEFEN_ORCM");
            // Compare runs once per GetUDFs call. This is the only part of the returned list whose
            // length and contents depend on what the comparer reports at that moment. An empty
            // result adds nothing and leaves the rest unchanged.
            List<CylaLia.ProcessForce.Database.Tools.Comparsion.UserDataField> columnsToBeAdded = ORCM.Compare();
            // The loop enumerates the returned list directly, so a null result from Compare would
            // throw a NullReferenceException here.
            foreach (CylaLia.ProcessForce.Database.Tools.Comparsion.UserDataField c in columnsToBeAdded)
            {
                // Each result is converted with the target table name, so the fields land on
                // "@DORBEFEN_ORCM".
                UDFs.Add(c.Convert("@DORBEFEN_ORCM"));
            }
            #endregion

            #region MRP additional parameters OADP
            ICustomField OADP_ILeadTime = new TableCustomField();
            // OADP receives the same lead-time pair as OWHS, OCRD and CRD1, with the same widths
            // and description keys.
            OADP_ILeadTime.SetTableName("OADP"); OADP_ILeadTime.SetName("ILeadTime"); OADP_ILeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSILeadTime_DB_")); OADP_ILeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OADP_ILeadTime.SetEditSize(9);
            UDFs.Add(OADP_ILeadTime);
            ICustomField OADP_RLeadTime = new TableCustomField();
            OADP_RLeadTime.SetTableName("OADP"); OADP_RLeadTime.SetName("RLeadTime"); OADP_RLeadTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OWHSRLeadTime_DB_")); OADP_RLeadTime.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OADP_RLeadTime.SetEditSize(6);
            UDFs.Add(OADP_RLeadTime);

            TableCustomField OADP_ValRevRDR = new TableCustomField();
            // ValRevRDR, AprRDRMO and MatPhMO are declared as TableCustomField. All three are
            // one-character fields that default to "N", with no value lists.
            OADP_ValRevRDR.SetTableName("OADP"); OADP_ValRevRDR.SetName("ValRevRDR"); OADP_ValRevRDR.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_MRP_ValRevRDR"));
            OADP_ValRevRDR.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OADP_ValRevRDR.SetEditSize(1); OADP_ValRevRDR.DefaultValue = "N";
            UDFs.Add(OADP_ValRevRDR);
            TableCustomField OADP_AprRDRMO = new TableCustomField();
            OADP_AprRDRMO.SetTableName("OADP"); OADP_AprRDRMO.SetName("AprRDRMO"); OADP_AprRDRMO.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_MRP_AprRDRMO"));
            OADP_AprRDRMO.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OADP_AprRDRMO.SetEditSize(1); OADP_AprRDRMO.DefaultValue = "N";
            UDFs.Add(OADP_AprRDRMO);
            TableCustomField OADP_MatPhMO = new TableCustomField();
            OADP_MatPhMO.SetTableName("OADP"); OADP_MatPhMO.SetName("MatPhMO"); OADP_MatPhMO.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_MRP_MatPhMO"));
            OADP_MatPhMO.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OADP_MatPhMO.SetEditSize(1); OADP_MatPhMO.DefaultValue = "N";
            UDFs.Add(OADP_MatPhMO);

            #endregion

            #region Order Delivery time
            ICustomField DORBEFEN_ORDR_DelTime = new TableCustomField();
            // ORDR DelTime has the same date-with-time definition as OCRD DelTimeSlot, including
            // the shared description key.
            DORBEFEN_ORDR_DelTime.SetTableName("ORDR"); DORBEFEN_ORDR_DelTime.SetName("DelTime"); DORBEFEN_ORDR_DelTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_BP_DelTimeSlot"));
            DORBEFEN_ORDR_DelTime.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_ORDR_DelTime.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time); DORBEFEN_ORDR_DelTime.SetEditSize(10);
            UDFs.Add(DORBEFEN_ORDR_DelTime);
            #endregion

            #region Item Order Receive Lead time

            ICustomField DORBEFEN_ORDR_RecDate = new TableCustomField();
            // On ORDR, RecDate is a plain date and RecTime is a date with st_Time, both with edit
            // size 20. Most other date fields in this list use 10.
            DORBEFEN_ORDR_RecDate.SetTableName("ORDR"); DORBEFEN_ORDR_RecDate.SetName("RecDate"); DORBEFEN_ORDR_RecDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1RecDate"));
            DORBEFEN_ORDR_RecDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_ORDR_RecDate.SetEditSize(20);
            UDFs.Add(DORBEFEN_ORDR_RecDate);

            ICustomField DORBEFEN_ORDR_RecTime = new TableCustomField();
            DORBEFEN_ORDR_RecTime.SetTableName("ORDR"); DORBEFEN_ORDR_RecTime.SetName("RecTime"); DORBEFEN_ORDR_RecTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1RecTime"));
            DORBEFEN_ORDR_RecTime.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_ORDR_RecTime.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time); DORBEFEN_ORDR_RecTime.SetEditSize(20);
            UDFs.Add(DORBEFEN_ORDR_RecTime);

            ICustomField DORBEFEN_RDR1_DelTime = new TableCustomField();
            // RDR1 DelTime mirrors ORDR DelTime, so the header and its lines carry identically
            // defined delivery-time fields.
            DORBEFEN_RDR1_DelTime.SetTableName("RDR1"); DORBEFEN_RDR1_DelTime.SetName("DelTime"); DORBEFEN_RDR1_DelTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_BP_DelTimeSlot"));
            DORBEFEN_RDR1_DelTime.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_RDR1_DelTime.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time); DORBEFEN_RDR1_DelTime.SetEditSize(10);
            UDFs.Add(DORBEFEN_RDR1_DelTime);

            ICustomField DORBEFEN_RDR1_RecDate = new TableCustomField();
            // RDR1 RecDate and RecTime mirror their ORDR counterparts, including the size of 20
            // and the description keys.
            DORBEFEN_RDR1_RecDate.SetTableName("RDR1"); DORBEFEN_RDR1_RecDate.SetName("RecDate"); DORBEFEN_RDR1_RecDate.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1RecDate"));
            DORBEFEN_RDR1_RecDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_RDR1_RecDate.SetEditSize(20);
            UDFs.Add(DORBEFEN_RDR1_RecDate);

            ICustomField DORBEFEN_RDR1_RecTime = new TableCustomField();
            DORBEFEN_RDR1_RecTime.SetTableName("RDR1"); DORBEFEN_RDR1_RecTime.SetName("RecTime"); DORBEFEN_RDR1_RecTime.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_Rdr1RecTime"));
            DORBEFEN_RDR1_RecTime.SetType(SAPbobsCOM.BoFieldTypes.db_Date); DORBEFEN_RDR1_RecTime.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time); DORBEFEN_RDR1_RecTime.SetEditSize(20);
            UDFs.Add(DORBEFEN_RDR1_RecTime);

            #endregion

            #region Warehous
            ICustomField DORBEFEN_WAREHOUSE_OcrCode = new TableCustomField();
            // OcrCode through OcrCode5 on OITW are 8-character alpha fields that set st_None
            // explicitly. ProjectCode, at the end of this group, is 20 characters.
            DORBEFEN_WAREHOUSE_OcrCode.SetTableName("OITW"); DORBEFEN_WAREHOUSE_OcrCode.SetName("OcrCode"); DORBEFEN_WAREHOUSE_OcrCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_")); DORBEFEN_WAREHOUSE_OcrCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_WAREHOUSE_OcrCode.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); DORBEFEN_WAREHOUSE_OcrCode.SetEditSize(8);
            UDFs.Add(DORBEFEN_WAREHOUSE_OcrCode);
            ICustomField DORBEFEN_WAREHOUSE_OcrCode2 = new TableCustomField();
            // The digit is appended after translation, so it never becomes part of the lookup key.
            // For example, if the key translates to "Rule", OcrCode2 is described as "Rule2", with
            // no space. OcrCode3 to OcrCode5 follow the same rule.
            DORBEFEN_WAREHOUSE_OcrCode2.SetTableName("OITW"); DORBEFEN_WAREHOUSE_OcrCode2.SetName("OcrCode2"); DORBEFEN_WAREHOUSE_OcrCode2.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "2"); DORBEFEN_WAREHOUSE_OcrCode2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_WAREHOUSE_OcrCode2.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); DORBEFEN_WAREHOUSE_OcrCode2.SetEditSize(8);
            UDFs.Add(DORBEFEN_WAREHOUSE_OcrCode2);
            ICustomField DORBEFEN_WAREHOUSE_OcrCode3 = new TableCustomField();
            DORBEFEN_WAREHOUSE_OcrCode3.SetTableName("OITW"); DORBEFEN_WAREHOUSE_OcrCode3.SetName("OcrCode3"); DORBEFEN_WAREHOUSE_OcrCode3.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "3"); DORBEFEN_WAREHOUSE_OcrCode3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_WAREHOUSE_OcrCode3.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); DORBEFEN_WAREHOUSE_OcrCode3.SetEditSize(8);
            UDFs.Add(DORBEFEN_WAREHOUSE_OcrCode3);
            ICustomField DORBEFEN_WAREHOUSE_OcrCode4 = new TableCustomField();
            DORBEFEN_WAREHOUSE_OcrCode4.SetTableName("OITW"); DORBEFEN_WAREHOUSE_OcrCode4.SetName("OcrCode4"); DORBEFEN_WAREHOUSE_OcrCode4.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "4"); DORBEFEN_WAREHOUSE_OcrCode4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_WAREHOUSE_OcrCode4.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); DORBEFEN_WAREHOUSE_OcrCode4.SetEditSize(8);
            UDFs.Add(DORBEFEN_WAREHOUSE_OcrCode4);
            ICustomField DORBEFEN_WAREHOUSE_OcrCode5 = new TableCustomField();
            DORBEFEN_WAREHOUSE_OcrCode5.SetTableName("OITW"); DORBEFEN_WAREHOUSE_OcrCode5.SetName("OcrCode5"); DORBEFEN_WAREHOUSE_OcrCode5.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "5"); DORBEFEN_WAREHOUSE_OcrCode5.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_WAREHOUSE_OcrCode5.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); DORBEFEN_WAREHOUSE_OcrCode5.SetEditSize(8);
            UDFs.Add(DORBEFEN_WAREHOUSE_OcrCode5);
            ICustomField DORBEFEN_WAREHOUSE_ProjectCode = new TableCustomField();
            DORBEFEN_WAREHOUSE_ProjectCode.SetTableName("OITW"); DORBEFEN_WAREHOUSE_ProjectCode.SetName("ProjectCode"); DORBEFEN_WAREHOUSE_ProjectCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_ProjectCode_DB_")); DORBEFEN_WAREHOUSE_ProjectCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); DORBEFEN_WAREHOUSE_ProjectCode.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); DORBEFEN_WAREHOUSE_ProjectCode.SetEditSize(20);
            UDFs.Add(DORBEFEN_WAREHOUSE_ProjectCode);
            #endregion

            #region Item Master additional Dimension fileds
            ICustomField OITM_OcrCode = new TableCustomField();
            // OITM gets the same six dimension fields, with the same keys, suffixes and sizes as
            // OITW. They are added here, well after the Item Master region, so in the returned
            // list they follow the OITW copies.
            OITM_OcrCode.SetTableName("OITM"); OITM_OcrCode.SetName("OcrCode"); OITM_OcrCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_")); OITM_OcrCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OITM_OcrCode.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OITM_OcrCode.SetEditSize(8);
            UDFs.Add(OITM_OcrCode);
            ICustomField OITM_OcrCode2 = new TableCustomField();
            OITM_OcrCode2.SetTableName("OITM"); OITM_OcrCode2.SetName("OcrCode2"); OITM_OcrCode2.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "2"); OITM_OcrCode2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OITM_OcrCode2.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OITM_OcrCode2.SetEditSize(8);
            UDFs.Add(OITM_OcrCode2);
            ICustomField OITM_OcrCode3 = new TableCustomField();
            OITM_OcrCode3.SetTableName("OITM"); OITM_OcrCode3.SetName("OcrCode3"); OITM_OcrCode3.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "3"); OITM_OcrCode3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OITM_OcrCode3.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OITM_OcrCode3.SetEditSize(8);
            UDFs.Add(OITM_OcrCode3);
            ICustomField OITM_OcrCode4 = new TableCustomField();
            OITM_OcrCode4.SetTableName("OITM"); OITM_OcrCode4.SetName("OcrCode4"); OITM_OcrCode4.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "4"); OITM_OcrCode4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OITM_OcrCode4.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OITM_OcrCode4.SetEditSize(8);
            UDFs.Add(OITM_OcrCode4);
            ICustomField OITM_OcrCode5 = new TableCustomField();
            OITM_OcrCode5.SetTableName("OITM"); OITM_OcrCode5.SetName("OcrCode5"); OITM_OcrCode5.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_OcrCode_DB_") + "5"); OITM_OcrCode5.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OITM_OcrCode5.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OITM_OcrCode5.SetEditSize(8);
            UDFs.Add(OITM_OcrCode5);
            ICustomField OITM_ProjectCode = new TableCustomField();
            OITM_ProjectCode.SetTableName("OITM"); OITM_ProjectCode.SetName("ProjectCode"); OITM_ProjectCode.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OITW_ProjectCode_DB_")); OITM_ProjectCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OITM_ProjectCode.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OITM_ProjectCode.SetEditSize(20);
            UDFs.Add(OITM_ProjectCode);
            #endregion

            #region Standard production mode
            ICustomField OUSR_StdProd = new TableCustomField();
            // StdProd on OUSR is a one-character field with default "P", assigned before its edit
            // size is set. The OUDG entry, next, is identical apart from its table.
            OUSR_StdProd.SetTableName("OUSR"); OUSR_StdProd.SetName("StdProd"); OUSR_StdProd.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OUSR_StdProd_DB_")); OUSR_StdProd.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OUSR_StdProd.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OUSR_StdProd.DefaultValue = "P"; OUSR_StdProd.SetEditSize(1);
            UDFs.Add(OUSR_StdProd);

            ICustomField OUDG_StdProd = new TableCustomField();
            OUDG_StdProd.SetTableName("OUDG"); OUDG_StdProd.SetName("StdProd"); OUDG_StdProd.SetDescription(MenuTranslator.GetTranslatedMessage("DORBEFEN_OUSR_StdProd_DB_")); OUDG_StdProd.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OUDG_StdProd.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None); OUDG_StdProd.DefaultValue = "P"; OUDG_StdProd.SetEditSize(1);
            UDFs.Add(OUDG_StdProd);
            #endregion

            #region INC1
            ICustomField INC1_Classification = new TableCustomField();
            // INC1 uses literal descriptions ("Classification", "Revision", "Revision Name")
            // instead of translation keys, so these labels are the same in every language. IQR1
            // repeats them with the same sizes.
            INC1_Classification.SetTableName("INC1"); INC1_Classification.SetName("Classification"); INC1_Classification.SetDescription("Classification"); INC1_Classification.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); INC1_Classification.SetEditSize(10);
            UDFs.Add(INC1_Classification);
            ICustomField INC1_Revision = new TableCustomField();
            INC1_Revision.SetTableName("INC1"); INC1_Revision.SetName("Revision"); INC1_Revision.SetDescription("Revision"); INC1_Revision.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); INC1_Revision.SetEditSize(20);
            UDFs.Add(INC1_Revision);
            ICustomField INC1_RevisionName = new TableCustomField();
            INC1_RevisionName.SetTableName("INC1"); INC1_RevisionName.SetName("RevisionName"); INC1_RevisionName.SetDescription("Revision Name"); INC1_RevisionName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); INC1_RevisionName.SetEditSize(100);
            UDFs.Add(INC1_RevisionName);
            #endregion

            #region IQR1
            ICustomField IQR1_Classification = new TableCustomField();
            // The IQR1 trio matches INC1 exactly: Classification 10, Revision 20 and RevisionName
            // 100.
            IQR1_Classification.SetTableName("IQR1"); IQR1_Classification.SetName("Classification"); IQR1_Classification.SetDescription("Classification"); IQR1_Classification.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IQR1_Classification.SetEditSize(10);
            UDFs.Add(IQR1_Classification);
            ICustomField IQR1_Revision = new TableCustomField();
            IQR1_Revision.SetTableName("IQR1"); IQR1_Revision.SetName("Revision"); IQR1_Revision.SetDescription("Revision"); IQR1_Revision.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IQR1_Revision.SetEditSize(20);
            UDFs.Add(IQR1_Revision);
            ICustomField IQR1_RevisionName = new TableCustomField();
            IQR1_RevisionName.SetTableName("IQR1"); IQR1_RevisionName.SetName("RevisionName"); IQR1_RevisionName.SetDescription("Revision Name"); IQR1_RevisionName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); IQR1_RevisionName.SetEditSize(100);
            UDFs.Add(IQR1_RevisionName);
            #endregion

            #region OBPL
            TableCustomField OBPL_DropShipWHS = new TableCustomField();
            // On OBPL, DropShipWHS is 8 characters and DefaultComp and DefaultFinalComp are 50.
            // All three have literal descriptions and an explicit empty-string default.
            OBPL_DropShipWHS.SetTableName("OBPL"); OBPL_DropShipWHS.SetName("DropShipWHS"); OBPL_DropShipWHS.SetDescription("Default DropShip"); OBPL_DropShipWHS.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OBPL_DropShipWHS.SetEditSize(8); OBPL_DropShipWHS.DefaultValue = "";
            UDFs.Add(OBPL_DropShipWHS);
            TableCustomField OBPL_DefaultComp = new TableCustomField();
            OBPL_DefaultComp.SetTableName("OBPL"); OBPL_DefaultComp.SetName("DefaultComp"); OBPL_DefaultComp.SetDescription("Default Component"); OBPL_DefaultComp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OBPL_DefaultComp.SetEditSize(50); OBPL_DefaultComp.DefaultValue = "";
            UDFs.Add(OBPL_DefaultComp);
            TableCustomField OBPL_DefaultFinalComp = new TableCustomField();
            OBPL_DefaultFinalComp.SetTableName("OBPL"); OBPL_DefaultFinalComp.SetName("DefaultFinalComp"); OBPL_DefaultFinalComp.SetDescription("Default Final Component"); OBPL_DefaultFinalComp.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OBPL_DefaultFinalComp.SetEditSize(50); OBPL_DefaultFinalComp.DefaultValue = "";
            UDFs.Add(OBPL_DefaultFinalComp);
            #endregion

            #region WOR1
            TableCustomField WOR1_LineNum = new TableCustomField();
            // On WOR1, LineNum is numeric 11 and ItemType is alpha 2 with default "". Both have
            // literal descriptions, so they are not translated.
            WOR1_LineNum.SetTableName("WOR1"); WOR1_LineNum.SetName("LineNum"); WOR1_LineNum.SetDescription("MOR Line Num"); WOR1_LineNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric); WOR1_LineNum.SetEditSize(11);
            UDFs.Add(WOR1_LineNum);
            TableCustomField WOR1_ItemType = new TableCustomField();
            WOR1_ItemType.SetTableName("WOR1"); WOR1_ItemType.SetName("ItemType"); WOR1_ItemType.SetDescription("MOR ItemType"); WOR1_ItemType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); WOR1_ItemType.SetEditSize(2); WOR1_ItemType.DefaultValue = "";
            UDFs.Add(WOR1_ItemType);
            #endregion

            #region OMRV
            TableCustomField OMRV_CreatedByPF = new TableCustomField();
            // CreatedByPF on OMRV is a one-character field with default "" and a literal
            // description. It is the last entry added before the method returns.
            OMRV_CreatedByPF.SetTableName("OMRV"); OMRV_CreatedByPF.SetName("CreatedByPF"); OMRV_CreatedByPF.SetDescription("Created By PF"); OMRV_CreatedByPF.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha); OMRV_CreatedByPF.SetEditSize(1); OMRV_CreatedByPF.DefaultValue = "";
            UDFs.Add(OMRV_CreatedByPF);
            #endregion

            // Returns the newly built list to the caller. Each call creates new definition
            // objects, so changing one returned list or its entries does not affect lists returned
            // by later calls.
            return UDFs;
        }
    }
}
