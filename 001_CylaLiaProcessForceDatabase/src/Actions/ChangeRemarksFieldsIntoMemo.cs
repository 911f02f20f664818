/*
 * Converts a fixed list of user-defined fields to memo type, then runs one database update pass.
 * Each entry is a table, alias and UDO code. Run looks up the field's type in CUFD. When the type
 * is not "M", it deletes the UDO's UDO2 rows and changes the column to db_Memo, reconnecting DI
 * and retrying once if the change reports failure. A failed entry becomes an Error in the returned
 * Result and the loop moves on. After the loop, a flag kept through FormDataHolder decides whether
 * a Setup update also runs. That update compares U_DbVer in @DORBEFEN_CONFIG with the required
 * ProcessForce database version.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.2026)]
    internal class ChangeRemarksFieldsIntoMemo : SetupCustomAction
    {
        /// <summary>
        /// Run does not use progressBar. It passes string.Empty as the token for every query and
        /// column change, while ChangeScenarioILeadTimeType passes base.Token. The returned Result
        /// holds only the errors from the field loop. An empty Result means each listed field was
        /// either already memo or converted without error.
        /// </summary>
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Item1 is the table, Item2 the field alias without its prefix, Item3 the UDO code
            // whose registration rows are cleared. One UDO code repeats across several tables, and
            // one table can repeat with different aliases (for example @DORBEFEN_OCVI has twelve
            // entries).
            var tablesToChange = new List<Tuple<string, string, string>>();
            //TableName,Remark Table, udo Table which must be deleted
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OABT", "Remarks", "DORBEFEN_AdditonalBatch"));
            // Each entry is handled on its own, so the order of this list is the order in which
            // tables are checked and altered.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OALG", "Remarks", "DORBEFEN_Allergen"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OBTM", "Remarks", "DORBEFEN_BatchTemplate"));
            // Twelve BOM tables share the UDO code DORBEFEN_OBOMCode. The first of them that is
            // not yet memo deletes that code's UDO2 rows. When a later entry with the same code
            // also needs converting, its DELETE matches no rows and just runs again.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM3", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM5", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM1", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM15", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM13", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM17", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM16", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM12", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM11", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_BOM4", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OBOM", "Remarks", "DORBEFEN_OBOMCode"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_CTL3", "Remarks", "DORBEFEN_CalTemplate"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_CTL2", "Remarks", "DORBEFEN_CalTemplate"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ECL3", "Remarks", "DORBEFEN_EmpCalendar"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ECL2", "Remarks", "DORBEFEN_EmpCalendar"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_RCL3", "Remarks", "DORBEFEN_RscCalendar"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_RCL2", "Remarks", "DORBEFEN_RscCalendar"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_CAL1", "RscRemarks", "DORBEFEN_CapCalendar"));
            // One UDO code can cover fields with different aliases on different tables. Here the
            // alias is RscRemarks on @DORBEFEN_CAL1 but CalRemarks on @DORBEFEN_OCAL, both under
            // DORBEFEN_CapCalendar.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCAL", "CalRemarks", "DORBEFEN_CapCalendar"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OEET", "Remarks", "DORBEFEN_EvalTemplate"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OICS", "Remarks", "DORBEFEN_IgdClass"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OICT", "Remarks", "DORBEFEN_IgdClassType"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_IDV1", "Remarks", "DORBEFEN_IgdDailyValue"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIDV", "Remarks", "DORBEFEN_IgdDailyValue"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIGC", "Remarks", "DORBEFEN_IdgCategory"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_IMD3", "Remarks", "DORBEFEN_IngredientMD"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIMD", "Remarks", "DORBEFEN_IngredientMD"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_IMD4", "Remarks", "DORBEFEN_IngredientMD"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIGT", "Remarks", "DORBEFEN_IgdTemplate"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_IID5", "Remarks", "DORBEFEN_ItmIgdData"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_IID6", "Remarks", "DORBEFEN_ItmIgdData"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIID", "Remarks", "DORBEFEN_ItmIgdData"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_IDT4", "Remarks", "DORBEFEN_ItemDetails"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_IDT1", "Remarks", "DORBEFEN_ItemDetails"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIDT", "Remarks", "DORBEFEN_ItemDetails"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OICH", "Remarks", "DORBEFEN_IPRCheckList"));
            // @DORBEFEN_OICH is listed twice, once for each alias. The CUFD type check runs per
            // alias, so one alias can be converted while the other is skipped as already memo.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OICH", "CurrentRemarks", "DORBEFEN_IPRCheckList"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OLAB", "Remarks", "DORBEFEN_Label"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR1", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR3", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR2", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR15", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR13", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR17", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR16", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR12", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_MOR4", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OMOR", "Remarks", "DORBEFEN_ManufacOrd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ONUT", "Remarks", "DORBEFEN_Nutrient"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OOCH", "Remarks", "DORBEFEN_OprCheckList"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OOCH", "CurrentRemarks", "DORBEFEN_OprCheckList"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIOP", "Remarks", "DORBEFEN_OIOP_CODE"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPRO", "OprPrpRemarks", "DORBEFEN_OperationProp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPR1", "Remarks", "DORBEFEN_Operation"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPR3", "Remarks", "DORBEFEN_Operation"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPR2", "Remarks", "DORBEFEN_Operation"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OOPR", "Remarks", "DORBEFEN_Operation"));
            // DORBEFEN_PickReceipt appears again later, for @DORBEFEN_PRE2. Entries that share a
            // UDO code need not be next to each other, so search the whole list before adding or
            // removing a code.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPRE", "Remarks", "DORBEFEN_PickReceipt"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCPL", "TransRemarks", "DORBEFEN_Complaint"));
            // Both alias columns of @DORBEFEN_OCPL are converted in separate passes. Each pass
            // issues its own UDO2 delete for DORBEFEN_Complaint.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCPL", "ActionRemarks", "DORBEFEN_Complaint"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCGR", "Remarks", "DORBEFEN_ComplaintGrp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCRS", "Remarks", "DORBEFEN_ComplaintRsn"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ODEF", "DefRemarks", "DORBEFEN_Defect"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ODEG", "DefGrpRemarks", "DORBEFEN_DefectGrp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OINS", "InsRemarks", "DORBEFEN_Inspector"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OING", "InsGrpRemarks", "DORBEFEN_InspectorGrp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OINN", "InsRemarks", "DORBEFEN_InsNcmr"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_QCT8", "Remarks", "DORBEFEN_QCTest"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_QCT6", "Remarks", "DORBEFEN_QCTest"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_QCT5", "Remarks", "DORBEFEN_QCTest"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OQCT", "Remarks", "DORBEFEN_QCTest"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_QCT1", "Remarks", "DORBEFEN_QCTest"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORSN", "RsnRemarks", "DORBEFEN_Reason"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORSG", "RsnGrpRemarks", "DORBEFEN_ReasonGrp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORNN", "RsnRemarks", "DORBEFEN_ReasonNcmr"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTPR", "TestPrpRemarks", "DORBEFEN_TestPrp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTPG", "TestPrpGrpRemarks", "DORBEFEN_TestPrpGrp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_TCL6", "Remarks", "DORBEFEN_TestPrcl"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_TCL4", "Remarks", "DORBEFEN_TestPrcl"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_TCL2", "Remarks", "DORBEFEN_TestPrcl"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_TCL3", "Remarks", "DORBEFEN_TestPrcl"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTCL", "FrqRemarks", "DORBEFEN_TestPrcl"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTCG", "GrpRemarks", "DORBEFEN_TestPrclGrp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTPT", "Remarks", "DORBEFEN_TestTempl"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORCH", "Remarks", "DORBEFEN_RscCheckList"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORCH", "CurrentRemarks", "DORBEFEN_RscCheckList"));
            // DORBEFEN_Resource is also used further down, for @DORBEFEN_RSC1.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORSC", "Remarks", "DORBEFEN_Resource"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPRR", "RscPrpRemarks", "DORBEFEN_ResourceProp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ODTRS", "Remarks", "DORBEFEN_DTReasonCodes"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORWRS", "Remarks", "DORBEFEN_RWReasonCodes"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OSCRS", "Remarks", "DORBEFEN_SCReasonCodes"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_RTG2", "Remarks", "DORBEFEN_Routing"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_RTG4", "Remarks", "DORBEFEN_Routing"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_RTG3", "Remarks", "DORBEFEN_Routing"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_RTG1", "Remarks", "DORBEFEN_Routing"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ORTG", "Remarks", "DORBEFEN_Routing"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OSHF", "ShfRemarks", "DORBEFEN_Shift"));
            // DORBEFEN_Substitutes is also used further down, for @DORBEFEN_OSIT.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_SIT1", "Remarks", "DORBEFEN_Substitutes"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_TEM1", "Remarks", "DORBEFEN_Team"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTEM", "Remarks", "DORBEFEN_Team"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OVLPL", "Remarks", "DORBEFEN_VirtLPL"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OWRD", "WordRemarks", "DORBEFEN_Wordbook"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OWRG", "Remarks", "DORBEFEN_WorkReg"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_DTM1", "Remarks", "DORBEFEN_DownTime"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ODTM", "Remarks", "DORBEFEN_DownTime"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OICL", "Remarks", "DORBEFEN_ItemClass"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIGR", "Remarks", "DORBEFEN_OIGroup"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OIPH", "Remarks", "DORBEFEN_OIPhra"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OITX", "Remarks", "DORBEFEN_IText"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTR3", "Remarks", "DORBEFEN_OperTimeRec"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OOTR", "Remarks", "DORBEFEN_OperTimeRec"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTR1", "Remarks", "DORBEFEN_OperTimeRec"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ATR3", "Remarks", "DORBEFEN_OperTRecAdj"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ATR1", "Remarks", "DORBEFEN_OperTRecAdj"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OATR", "Remarks", "DORBEFEN_OperTRecAdj"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPRD", "Remarks", "DORBEFEN_OlProd"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPRT", "Remarks", "DORBEFEN_OlProdTepl"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OPOR", "Remarks", "DORBEFEN_PickOrder"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_PRE2", "Remarks", "DORBEFEN_PickReceipt"));
            // This is the only entry whose table does not start with @DORBEFEN_. Its UDO code is
            // the table name without the leading @.
            tablesToChange.Add(new Tuple<string, string, string>("@CT_PC_OCCT", "Remarks", "CT_PC_OCCT"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_ONTR", "Remarks", "DORBEFEN_NcmrTrans"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVC", "Remarks", "DORBEFEN_VehInspRsn"));
            // The twelve @DORBEFEN_OCVI entries each convert a different alias. Any of them that
            // is not yet memo repeats the DORBEFEN_VehInsp UDO2 delete.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "CoveredR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "ClosedR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "cleanR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "DryR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "ChemSpR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "RubbishR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "SpProdR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "OdorInsR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "PestInsR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "PgInspR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "TempR", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OCVI", "Rmrks", "DORBEFEN_VehInsp"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_RSC1", "Remarks", "DORBEFEN_Resource"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OSIT", "Remarks", "DORBEFEN_Substitutes"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTQY", "Remarks", "DORBEFEN_QtyReg"));
            // This alias is the singular "Remark". It must match the stored AliasID, or the lookup
            // on CUFD will not find this field.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OTRT", "Remark", "DORBEFEN_TimeTempEntr"));
            // These three aliases on @DORBEFEN_OSTM are not remark-named, but they go through
            // exactly the same memo conversion as the others.
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OSTM", "LotTempl", "DORBEFEN_SerialTemplate"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OSTM", "MnfTempl", "DORBEFEN_SerialTemplate"));
            tablesToChange.Add(new Tuple<string, string, string>("@DORBEFEN_OSTM", "DistTempl", "DORBEFEN_SerialTemplate"));
            // One Result is shared by all entries and collects an Error for each entry that fails.
            Result result = new Result();
            // When the data layer reports the Out state, DI is reconnected before the first CUFD
            // query, so the loop starts on a live connection.
            if (DataLayer.GetLayerState() == DataLayerState.Out)
                ConnectionHolder.UIDIConnection.ReconnectDI();

            // Nothing inside the loop stops it early. A failed entry adds an Error and processing
            // continues with the next tuple.
            foreach (var tableToCheck in tablesToChange)
            {
                // Reads TypeID from CUFD for the row whose TableID and AliasID equal Item1 and
                // Item2. This query runs outside the try block, so an exception here is not turned
                // into an Error and leaves Run.
                string typeID = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "CUFD", "TypeID", new string[] { "TableID", "AliasID" }, new string[] { tableToCheck.Item1, tableToCheck.Item2 });
                // A field whose type is already "M" is skipped entirely: no UDO2 delete and no
                // column change. A second run therefore only touches fields that are still not
                // memo.
                if (typeID != "M")
                {
                    // The try covers the delete, both column-change attempts and the explicit
                    // throw. Any exception from them ends up as one Error for this entry.
                    try
                    {
                        var qm = new QueryManager();
                        // The statement is built by joining the UDO code from the list into the
                        // SQL text. It removes that code's UDO2 rows before the column type is
                        // changed, and nothing here restores them if the change later fails.
                        qm.CommandText = "DELETE FROM \"UDO2\" where \"Code\" = '" + tableToCheck.Item3 + "';";
                        qm.Execute(string.Empty);
                        // db_Memo is cast to int because ChangeParameterOfSomeColumn takes the
                        // field type as an int. It returns false rather than throwing when it
                        // reports a failed change.
                        bool changeResult = ColumnOperationsTools.ChangeParameterOfSomeColumn(string.Empty, tableToCheck.Item1, tableToCheck.Item2, (int)CylaLia.Core.DI.SAPbobsCOM.BoFieldTypes.db_Memo);
                        if (!changeResult)
                        {
                            // On a false result, DI is reconnected and the identical call is made
                            // once more. Only the second result decides whether the entry fails.
                            ConnectionHolder.UIDIConnection.ReconnectDI();
                            changeResult = ColumnOperationsTools.ChangeParameterOfSomeColumn(string.Empty, tableToCheck.Item1, tableToCheck.Item2, (int)CylaLia.Core.DI.SAPbobsCOM.BoFieldTypes.db_Memo);
                        }
                        // The error text names the alias and the table and ends with
                        // Environment.NewLine. When several fields fail, their messages therefore
                        // each end with a line break.
                        if (!changeResult)
                            throw new Exception(string.Format("Changing type of field named {0} at table {1} have into memo have failed.", tableToCheck.Item2, tableToCheck.Item1) + Environment.NewLine);
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is kept; the exception's type and stack trace are not
                        // added to result.
                        result.Add(new Error(ex.Message));
                    }
                }
            }

            //Update
            bool setupCalled = FormDataHolder.GetResource("remarksAction", "setupCalled") == null ? false : FormDataHolder.GetResource("remarksAction", "setupCalled");
            // On the previous line, a missing resource for "remarksAction"/"setupCalled" counts as
            // false. The Setup update below therefore runs only while that flag has not been set.
            if (!setupCalled)
            {
                // The flag is set before the Setup is built and run. If Update then throws, the
                // flag stays set, and later runs that read it skip the update.
                FormDataHolder.SetResource("remarksAction", "setupCalled", true);
                // The Setup gets an empty token, the UDF list from UDFInitializer, the flag true
                // and the assembly name. The five namespaces after the assembly name are Tables,
                // Reports, Authorizations, Actions and Alerts of the ProcessForce database
                // assembly.
                var setup = new Setup(string.Empty, UDFInitializer.GetUDFs(), true,
                    "CylaLia.ProcessForce.Database.dll",
                    "CylaLia.ProcessForce.Database.Tables",
                    "CylaLia.ProcessForce.Database.Reports",
                    "CylaLia.ProcessForce.Database.Authorizations",
                    "CylaLia.ProcessForce.Database.Actions",
                    "CylaLia.ProcessForce.Database.Alerts");
                // This callback supplies the installed database number that Setup compares with
                // the required one.
                setup.GetCurrentDbNumber = () =>
                      {
                          // If U_DbVer cannot be parsed, double.TryParse sets currentVersion to 0,
                          // so an unreadable version is returned as 0.
                          double currentVersion = 0;
                          string version = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_DbVer");
                          // The version text is parsed with InvariantCulture, so "3.5" reads as
                          // 3.5 even on a machine whose decimal separator is a comma.
                          double.TryParse(version, NumberStyles.Any, CultureInfo.InvariantCulture, out currentVersion);
                          return currentVersion;
                      };
                // The required number comes from
                // ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion and is read each time
                // Setup invokes this callback.
                setup.GetRequiredDbNumber = () => { return ProcessForceVersionSettings.DatabaseSetup.DatabaseVersion; };
                // No progress bar is created for this nested update, and OmmitActions is set to
                // true before the update is checked and run.
                setup.CreateProgressBar = false;
                setup.OmmitActions = true;
                // IsUpdateRequired(true) is called before Update, and its return value is ignored.
                // Update is called whatever it returns.
                setup.IsUpdateRequired(true);
                setup.Update();
            }
            // The result of the Setup update is not added here, so only errors from the field
            // conversions reach the caller.
            return result;
        }
    }
}
