/*
 * Before a choose-from-list opens on the bill of materials technology form, this handler narrows
 * or replaces what the list offers, choosing a branch by the list's UID. Some branches only set
 * the alias that a grid column's list matches against. Others build SAP Business One Conditions
 * from the form's header data source, grid data tables or database queries and attach them to the
 * list. For the operation overlay list and the distribution rule lists, a separate selection
 * window opens instead, and SetBubbleEvent(false) stops the standard list from opening. Branches
 * that touch many UI objects freeze the form and unfreeze it in a finally block.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.SBO_DI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.System;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.Forms;
using SAPbouiCOM;
using Framework= CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.OperationLinks;
using CylaLia.ProcessForce.UI.Others;
using ProcessForceService=CylaLia.ProcessForce.API.Database;
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the list opens, so any conditions or alias set here apply to this opening. A
        /// UID that matches no branch leaves the list unchanged.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            if (cflEvent.ChooseFromListUID=="OprOvlCflN")
            {
                // The overlay selection window replaces the standard list. Cancelling the bubble
                // right after opening it keeps both windows from appearing.
                OpenOperationOverlayCFL(itemEvent);
                SetBubbleEvent(false);
            }

            else if (cflEvent.ChooseFromListUID=="RscCflN")
            {
                var oForm            =itemEvent.CurrentForm;
                var editTextColumn   =(EditTextColumn)((Grid)oForm.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID);
                // Setting the alias makes a value picked from this list match the resource name
                // column. The next three branches do the same for resource code, operation code
                // and operation name.
                editTextColumn.ChooseFromListAlias="U_RscName";
            }

            else if (cflEvent.ChooseFromListUID=="RscCflC")
            {
                var oForm            =itemEvent.CurrentForm;
                var editTextColumn   =(EditTextColumn)((Grid)oForm.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID);
                editTextColumn.ChooseFromListAlias="U_RscCode";
            }

            else if (cflEvent.ChooseFromListUID=="OprCflC")
            {
                var oForm            =itemEvent.CurrentForm;
                var editTextColumn   =(EditTextColumn)((Grid)oForm.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID);
                editTextColumn.ChooseFromListAlias="U_OprCode";
            }

            else if (cflEvent.ChooseFromListUID=="OprCflN")
            {
                var oForm            =itemEvent.CurrentForm;
                var editTextColumn   =(EditTextColumn)((Grid)oForm.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID);
                editTextColumn.ChooseFromListAlias="U_OprName";
            }
            else
            if (cflEvent.ChooseFromListUID=="OprCflPrcl")
            {
                var oForm            =itemEvent.CurrentForm;
                var editTextColumn   =(EditTextColumn)((Grid)oForm.Items.Item(itemEvent.ItemUID).Specific).Columns.Item(itemEvent.ColUID);
                editTextColumn.ChooseFromListAlias="U_TestPrclCode";
                // The freeze covers the data source reads and condition building below. The
                // matching unfreeze sits in the finally block.
                oForm.Freeze(true);

                
                var cfLEvent = itemEvent.CFL_Event;

                var dataSource        =oForm.DataSources;
                var dataTables        =dataSource.DataTables;
                var DBDataSources     =dataSource.DBDataSources;
                var headerDataSource  =DBDataSources.Item("@DORBEFEN_OBOM");
                var operationDataTable=dataTables.Item("OprGrdDT");

                // GetDataTableRowIndex converts the clicked grid row into its data table row. The
                // operation code is therefore read from the row the user acted on, not from the
                // row at that display position.
                var selectedOperation =(string)operationDataTable.GetValue("U_OprCode",((Grid)oForm.Items.Item(itemEvent.ItemUID).Specific).GetDataTableRowIndex(cfLEvent.Row));
                // Values read from a DBDataSource can carry trailing padding. Trimming keeps the
                // equality condition on U_ItemCode from missing.
                var itemCode          =headerDataSource.GetValue("U_ItemCode",0).Trim();

                try
                {
                    // Builds two bracketed conditions joined by AND. For item A100 and operation
                    // OP10, the list is limited to rows where U_ItemCode = A100 and U_TrsOprCode =
                    // OP10.
                    Conditions conditions=(Conditions)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

                    var condition            =conditions.Add();

                    condition.BracketOpenNum =1;
                    condition.Alias          ="U_ItemCode";
                    condition.Operation      =BoConditionOperation.co_EQUAL;
                    condition.CondVal        =itemCode;
                    condition.BracketCloseNum=1;
                    // The relationship joins this condition to the one added next. The second
                    // condition sets none because nothing follows it.
                    condition.Relationship   =BoConditionRelationship.cr_AND;


                    var condition2            =conditions.Add();

                    condition2.BracketOpenNum =1;
                    condition2.Alias          ="U_TrsOprCode";
                    condition2.Operation      =BoConditionOperation.co_EQUAL;
                    condition2.CondVal        =selectedOperation;
                    condition2.BracketCloseNum=1;

                    oForm.ChooseFromLists.Item(cfLEvent.ChooseFromListUID).SetConditions(conditions);
                }
                finally
                {

                    // Unfreezing in finally keeps the form responsive even if building or applying
                    // the conditions throws.
                    oForm.Freeze(false);
                    // Releases the COM wrappers obtained in this branch, once the conditions are
                    // set.
                    Tools.Memory.ReleaseComObject(operationDataTable,headerDataSource,DBDataSources,dataTables,dataSource);
                }
            }
            else if (cflEvent.ChooseFromListUID=="RscMflC")
            {
                var oForm    =itemEvent.CurrentForm;

                try
                {
                    oForm.Freeze(true);
                    // Collects the codes of rows whose U_RscType is M, skipping empty codes. These
                    // codes feed the IN list of the resource query below.
                    var operationResorcesTable=oForm.DataSources.DataTables.Item("OprRscGrdDT");
                    var manualResourceCodes=new List<string>();

                    for(int i=0;i<operationResorcesTable.Rows.Count;i++)
                    {

                        var resourceType=operationResorcesTable.GetValue("U_RscType",i);
                        if (resourceType=="M")
                        {
                            var resourceCode=operationResorcesTable.GetValue("U_RscCode",i);

                            if (!string.IsNullOrEmpty(resourceCode))
                            {
                                manualResourceCodes.Add(resourceCode);
                            }
                        }
                    }

                    var allManualResourceCodes =new List<string>();
                    var queryManager           =new QueryManager();

                    queryManager.SimpleTableName="@DORBEFEN_ORSC";
                    // The two where fields pair with the values A and the generated IN list. Only
                    // resources from the collected codes whose U_Activity is A are returned.
                    queryManager.SetSimpleWhereFields("U_Activity","U_RscCode");
                    queryManager.SetSimpleResultFields("U_RscCode");

                    using (var selectedSystemResources = queryManager.ExecuteSimpleParameters("","A",QueryManager.GenerateSqlInStatment(manualResourceCodes)))
                    {
                        for(int i=0;i<selectedSystemResources.RecordCount;i++)
                        {
                            // Field 0 is U_RscCode, the only result field requested. MoveNext
                            // advances the recordset, which the loop bounds by RecordCount.
                            allManualResourceCodes.Add(selectedSystemResources.Fields.Item(0).Value.ToString());
                            selectedSystemResources.MoveNext();
                        }
                    }

                    // Joins one equality condition per returned code with OR. The list then shows
                    // exactly those resources, for example codes R1 and R2 give U_RscCode = R1 OR
                    // U_RscCode = R2.
                    oForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(allManualResourceCodes.ToArray(),"U_RscCode",BoConditionOperation.co_EQUAL,BoConditionRelationship.cr_OR));

                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            else if (cflEvent.ChooseFromListUID=="CFLOcrCodeR")
            {
                // When UseMultiDimensions returns 0, a custom distribution rule window opens with
                // the list UID, row and form UID, and the standard list is cancelled. Any other
                // result lets the standard list open unchanged.
                if ( Framework.DistributionRules.DistributionRules.UseMultiDimensions() == 0 )
                {
                    OpenSelectDistributionRuleForm(cflEvent.ChooseFromListUID,
                                                itemEvent.Row,
                                                itemEvent.FormUID);

                    SetBubbleEvent(false,"");

                }
            }

            else if (cflEvent.ChooseFromListUID=="RscPrpCflWordCode")
            {
                var oForm               =itemEvent.CurrentForm;
                var headerDataTable     =oForm.DataSources.DataTables.Item("ResPropDT");
                // The property code is read from the data table row that matches the clicked grid
                // row, using the same conversion as the test protocol branch.
                var resourcePropertyCode=(string)headerDataTable.GetValue("U_PrpCode",((Grid)oForm.Items.Item(cflEvent.ItemUID).Specific).GetDataTableRowIndex(cflEvent.Row));
                
                var allWorsCodes        =new List<string>();

                using(var recordSet=TechnologyQueries.GetResourcePropertyWordsCodes("",resourcePropertyCode))
                {
                    for(int i=0;i<recordSet.RecordCount;i++)
                    {
                        // Gathers every word code that the query returns for the selected resource
                        // property.
                        allWorsCodes.Add(recordSet.Fields.Item("U_WordCode").Value);
                        recordSet.MoveNext();
                    }
                }
                // With no word codes the list is cancelled. Execution still continues, so
                // conditions are set on the list afterwards.
                if (allWorsCodes.Count==0  )
                {
                    SetBubbleEvent(false);
                }
                oForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(allWorsCodes.ToArray(),"U_WordCode",BoConditionOperation.co_EQUAL,BoConditionRelationship.cr_OR));
            }
            else if (cflEvent.ChooseFromListUID=="OprPrpCflWordCode")
            {
                var oForm               =itemEvent.CurrentForm;
                var headerDataTable     =oForm.DataSources.DataTables.Item("OperPrpDT");
                // Here the list event's row is used directly as the data table row, with no
                // GetDataTableRowIndex conversion. Rows line up only while grid and table order
                // match.
                var operationPropertyCode     =(string)headerDataTable.GetValue("U_PrpCode",cflEvent.Row);

                var allWorsCodes=new List<string>();

                // The same word code filtering as the resource property branch, but for operation
                // properties.
                using(var recordSet=TechnologyQueries.GetOperationPropertyWordsCodes("",operationPropertyCode))
                {
                    for(int i=0;i<recordSet.RecordCount;i++)
                    {
                        allWorsCodes.Add(recordSet.Fields.Item("U_WordCode").Value);
                        recordSet.MoveNext();
                    }
                }
                if (allWorsCodes.Count==0)
                {
                    SetBubbleEvent(false);
                }
                oForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(allWorsCodes.ToArray(),"U_WordCode",BoConditionOperation.co_EQUAL,BoConditionRelationship.cr_OR));
            }
            else if (cflEvent.ChooseFromListUID=="IOPrpCflWrC")
            {
                var oForm               =itemEvent.CurrentForm;
                var headerDataTable     =oForm.DataSources.DataTables.Item("OBPprpDT");
                var grd                 =(oForm.Items.Item(cflEvent.ItemUID).Specific as Grid);
                // Converts the grid row before reading the property code, as in the resource
                // property branch.
                var operationPropertyCode     =(string)headerDataTable.GetValue("U_PrpCode",grd.GetDataTableRowIndex(cflEvent.Row));

                var allWorsCodes=new List<string>();

                // Word codes come from the operation input/output property query for the selected
                // code.
                using(var recordSet=TechnologyQueries.GetOperationIOPropertyWordsCodes("",operationPropertyCode))
                {
                    for(int i=0;i<recordSet.RecordCount;i++)
                    {
                        allWorsCodes.Add(recordSet.Fields.Item("U_WordCode").Value);
                        recordSet.MoveNext();
                    }
                }
                // An empty result cancels the list opening. The conditions line below still runs.
                if (allWorsCodes.Count==0)
                {
                    SetBubbleEvent(false);
                }
                oForm.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddConditions(allWorsCodes.ToArray(),"U_WordCode",BoConditionOperation.co_EQUAL,BoConditionRelationship.cr_OR));
            }
            else if (cflEvent.ChooseFromListUID=="CFL_Dim6")
            {
                var oForm=itemEvent.CurrentForm;

                // CFL_Dim6 follows the same rule as CFLOcrCodeR. The custom window replaces the
                // standard list only when UseMultiDimensions returns 0.
                if ( Framework.DistributionRules.DistributionRules.UseMultiDimensions() == 0 )
                {
                    OpenSelectDistributionRuleForm( cflEvent.ChooseFromListUID,
                                                 itemEvent.Row,
                                                 itemEvent.FormUID);

                    SetBubbleEvent(false,"");
                }
                else
                {
                    Framework.DistributionRules.DistributionRules.UseMultiDimensions();
                }
            }
        }
    }
}
