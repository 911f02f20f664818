/*
 * Narrows the choose-from-list dialogs on an operation form just before they open, so each dialog
 * offers only values that fit the form's current data. The override switches on the list's UID
 * and, for each handled list, gathers allowed or excluded codes from the form's data sources, a
 * temporary operation document or database queries. It then turns them into SAP Business One
 * conditions on that list. Some cases cancel the event with SetBubbleEvent(false), and the
 * distribution-rule case replaces the dialog with a custom selection form. A UID that matches no
 * case leaves the list untouched, because the switch has no default branch.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Exceptions.UDT;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.ChooseFromList;
using CylaLia.ProcessForce.UI.Events.Custom.DocumentType.Activity;
using CylaLia.ProcessForce.UI.Events.Custom.DocumentType.ActivityRoute;
using CylaLia.ProcessForce.UI.Events.Custom.DocumentType.ActivityRouteResource;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Enums.Resource;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.Logging.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Conditions set here apply to the dialog that is about to open. Cancelling the bubble
        /// event stops SAP from showing the standard list.
        /// </summary>
        public override void OnChooseFromListBefore(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                var cfl_Event = itemEvent.CFL_Event;


                switch (cfl_Event.ChooseFromListUID)
                {
                    case "CFL_WordCode":
                        // Builds a throwaway operation document and loads it from the form, so the
                        // current property line's code can be read through the document API.
                        var operationTemp = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.pf_Operation) as IOperation;
                        (operationTemp as UIUDOBean).LoadFromForm(form);
                        // The line index is one less than the event row, so row 3 selects property
                        // line index 2.
                        operationTemp.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                        var prpCode = operationTemp.OperationProperties.U_PrpCode;
                        var availableWordCodes = new List<String>();
                        // Each pass reads the current record and then advances, so RecordCount
                        // passes visit every returned word code once.
                        using (var recordSet = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetOperationPropertyWordsCodes(prpCode: prpCode))
                            for (int i = 0; i < recordSet.RecordCount; i++)
                            {
                                availableWordCodes.Add(recordSet.Fields.Item("U_WordCode").Value);
                                recordSet.MoveNext();
                            }
                        // With no allowed word codes the dialog is cancelled. The conditions below
                        // are still built from the empty array and set on the list.
                        if (availableWordCodes.Count == 0)
                        {
                            SetBubbleEvent(false);
                        }
                        // Equality conditions joined with OR, so the list shows only rows whose
                        // U_WordCode matches one of the collected codes.
                        form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(availableWordCodes.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                        break;

                    case "CFL_ResourcePropertiesWordCode":
                        DataTable Processing = form.DataSources.DataTables.Item("PerRes");
                        // Reads the property code from the PerRes table at the event's row as
                        // given, with no minus-one adjustment as in the word-code case above.
                        string prpCode2 = Processing.GetValue("U_PrpCode", cfl_Event.Row);
                        var availableWordCodes1 = new List<String>();
                        using (var recordSet = CylaLia.ProcessForce.API.Queries.Query.TechnologyQueries.GetResourcePropertyWordsCodes(prpCode: prpCode2))
                            for (int i = 0; i < recordSet.RecordCount; i++)
                            {
                                availableWordCodes1.Add(recordSet.Fields.Item("U_WordCode").Value);
                                recordSet.MoveNext();
                            }

                        if (availableWordCodes1.Count == 0)
                        {
                            SetBubbleEvent(false);
                        }
                        form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(availableWordCodes1.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                        break;

                    // Both lists hide property codes already entered in PerRes.
                    case "CFL_5":
                    case "CFL_4":
                        var cfl = form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID);
                        DataTable Properties = form.DataSources.DataTables.Item("PerRes");
                        var NewResourceProperties = new List<String>();
                        for (Int32 i = 0; i < Properties.Rows.Count; i++)
                        {
                            string sNewCode = Properties.GetValue("U_PrpCode", i).Trim();
                            // Blank rows are skipped, so no condition is built against an empty
                            // code.
                            if (!String.IsNullOrEmpty(sNewCode))
                            {
                                NewResourceProperties.Add(sNewCode);
                            }
                        }
                        // NOT_EQUAL conditions joined with AND exclude a code if it matches any
                        // entered value. For example, entries P1 and P2 hide both of them and
                        // leave the rest visible.
                        cfl.SetConditions(ChooseFromListConditionTools.AddConditions(NewResourceProperties.ToArray(), "U_RscPrpCode", BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND));
                        break;

                    // Both resource lists are limited to resource codes from @DORBEFEN_ORSC, with
                    // "A" passed as the U_Activity filter value.
                    case "CFL_ResName":
                    case "CFL_ResCode":
                        var cfl1 = form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID);
                        var availableResources = new List<String>();
                        var resourceQuery = new QueryManager { SimpleTableName = "@DORBEFEN_ORSC" };
                        resourceQuery.SetSimpleWhereFields("U_Activity");
                        resourceQuery.SetSimpleResultFields("U_RscCode");
                        using (var record = resourceQuery.ExecuteSimpleParameters("", "A"))
                            for (int i = 0; i < record.RecordCount; i++)
                            {
                                // Field index 0 is the single result column, U_RscCode.
                                availableResources.Add(record.Fields.Item(0).Value.ToString());
                                record.MoveNext();
                            }


                        cfl1.SetConditions(ChooseFromListConditionTools.AddConditions(availableResources.ToArray(), "U_RscCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                        break;

                    // Operation-property lists exclude codes already on the property lines of
                    // @DORBEFEN_OPR1, using the same AND-joined NOT_EQUAL pattern as the
                    // resource-property case.
                    case "CFL_PropName":
                    case "CFL_PropCode":


                        var cfl2 = form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID);
                        var DBSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OPR1");
                        var NewOperationProperties = new List<String>();
                        // DBSource.Size is the number of rows in the data source, and GetValue
                        // reads each row by explicit index.
                        for (Int32 i = 0; i < DBSource.Size; i++)
                        {
                            String sNewCode = DBSource.GetValue("U_PrpCode", i).Trim();
                            if (!String.IsNullOrEmpty(sNewCode))
                            {
                                NewOperationProperties.Add(sNewCode);
                            }
                        }

                        cfl2.SetConditions(ChooseFromListConditionTools.AddConditions(NewOperationProperties.ToArray(), "U_OprPrpCode", BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND));
                        break;

                    // The machine list shows only codes that are both entered on the operation's
                    // resource lines with type "M" and found in @DORBEFEN_ORSC with U_Activity
                    // "A".
                    case "CFL_MacCode":
                        var cfl3 = form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID);
                        var DBSource2 = form.DataSources.DBDataSources.Item("@DORBEFEN_OPR2");
                        DBSource2.Offset = 0;
                        var machineList = new List<String>();
                        for (Int32 i = 0; i < DBSource2.Size; i++)
                        {
                            if (DBSource2.GetValue("U_RscType", i).Trim() == "M")
                            {
                                machineList.Add(DBSource2.GetValue("U_RscCode", i).Trim());
                            }
                        }

                        var activityList = new List<String>();
                        var machineQuery = new QueryManager { SimpleTableName = "@DORBEFEN_ORSC" };
                        machineQuery.SetSimpleWhereFields("U_Activity", "U_RscCode");
                        machineQuery.SetSimpleResultFields("U_RscCode");

                        // The collected machine codes are turned into an IN statement that fills
                        // the U_RscCode where field, after the U_Activity value.
                        using (var record = machineQuery.ExecuteSimpleParameters("", "A", QueryManager.GenerateSqlInStatment(machineList)))
                            for (int i = 0; i < record.RecordCount; i++)
                            {
                                activityList.Add(record.Fields.Item(0).Value.ToString());
                                record.MoveNext();
                            }

                        // Only codes returned by the query become OR-joined equality conditions.
                        // Machines missing from @DORBEFEN_ORSC are therefore left out even if they
                        // are on the form.
                        cfl3.SetConditions(ChooseFromListConditionTools.AddConditions(activityList.ToArray(), "U_RscCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
                        break;

                    case "CFLOcrCodeI":
                        // When UseMultiDimensions returns 0, a separate distribution-rule
                        // selection form opens for this row instead of the standard list. The
                        // event is then cancelled and the method returns at once.
                        if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
                        {
                            OpenSelectDistributionRuleForm(cfl_Event.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
                            SetBubbleEvent(false, "");
                            return;
                        }
                        else
                        {
                            API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
                        }
                        break;
                    // Limits the test protocol list to protocols whose U_TrsOprCode equals the
                    // operation code in the header data source.
                    case "CFL_TestProtocolNo":
                        var DIApplication = form.DataSources;
                        var dbDataSources = DIApplication.DBDataSources;
                        var testProtocol = dbDataSources.Item("@DORBEFEN_OOPR");
                        // Row 0 of @DORBEFEN_OOPR holds the header values of the operation.
                        var oprCode = testProtocol.GetValue("U_OprCode", 0).Trim();
                        try
                        {
                            // The conditions object comes from the UI application, not from the
                            // data sources. It holds one condition wrapped in a single pair of
                            // brackets.
                            Conditions conditions = global::CylaLia.Core.Connection.ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                            Condition tempCondition = conditions.Add();
                            tempCondition.BracketOpenNum = 1;
                            tempCondition.Alias = "U_TrsOprCode";
                            tempCondition.Operation = BoConditionOperation.co_EQUAL;
                            tempCondition.CondVal = oprCode;
                            tempCondition.BracketCloseNum = 1;
                            form.ChooseFromLists.Item(cfl_Event.ChooseFromListUID).SetConditions(conditions);
                        }
                        finally
                        {
                            // Runs even if setting the conditions throws, so the COM wrappers of
                            // the data source objects are released on both the normal and the
                            // failure path.
                            Core.DI.Tools.Memory.ReleaseComObject(testProtocol, dbDataSources, DIApplication);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // The bare throw passes every exception to the caller with its original stack
                // trace and adds no handling.
                throw;
            }
        }
    }
}
