/*
 * Handles link-arrow clicks in two matrices and one grid on the Operation form by opening the
 * linked master data record. For each handled column it first reads the clicked row's value. In
 * the matrices it does this by loading an Operation document from the form and moving its line
 * cursor; in the grid it maps the visual row to its data table row. It then resolves the record's
 * Code through GetCodeFor and opens the matching form by that Code, and the distribution-rule
 * column is handed to the distribution-rule handler instead. Each handled column then calls
 * SetBubbleEvent(false), while other columns leave the event untouched.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The class is not partial, so isFormResizedForInitialization, ItemsToValidate,
        /// formresizer and formRestoreAdjHelper are inherited state that this constructor fills in
        /// for the Operation form.
        /// </summary>
        public OperationEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<String>();
            InitializeFormResizeInfo();
            formRestoreAdjHelper = new FormRestoreAdjustHelper();
        }

        /// <summary>
        /// Builds the resize information from the Operation form's XML definition; being public, it
        /// can be called again to replace formresizer.
        /// </summary>
        public void InitializeFormResizeInfo() { formresizer = new FormResizeInfo("UI/Forms/Custom/Operation/DORBEFEN_OperationForm.xml"); }


        private string GetCodeFor(string tableName, string Field, string Value)
        {
            QueryManager query = new QueryManager();
            query.SimpleTableName = tableName;
            query.SetSimpleResultFields("Code");
            query.SetSimpleWhereFields(Field);
            using (var recordSet = query.ExecuteSimpleParameters("", Value))
            {
                if (recordSet.RecordCount == 0)
                    return "";
                return recordSet.Fields.Item("Code").Value;
            }
        }


        /// <summary>
        /// Runs before the default link handling, choosing by item UID and then by column UID;
        /// matrix rows arrive 1-based.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            switch (itemEvent.ItemUID)
            {
                case "Parameters":
                    if (itemEvent.ColUID == "ResCodCol")
                    {
                        // An empty Operation document is filled from the form so that the clicked
                        // row can be read through the document's line collections.
                        API.Documents.Operation.IOperation oper = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Operation) as API.Documents.Operation.IOperation;
                        (oper as UIUDOBean).LoadFromForm(form);
                        oper.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                        // The row holds the property code, not the record key; the form is opened
                        // by Code, so it is looked up from @DORBEFEN_OPRO first.
                        string prpCode = GetCodeFor("@DORBEFEN_OPRO", "U_OprPrpCode", oper.OperationProperties.U_PrpCode);
                        // Opens the property model form by the resolved Code and disables its
                        // oprCodBox item on the form this call returns.
                        FormOpener.OpenMasterDataForm("DORBEFEN_16",
                                        prpCode,
                                        ObjectTypes.DORBEFEN_OperationResourcePropertyModel, false).Items.Item("oprCodBox").Enabled = false;
                        // Stops the event here, so default link handling does not also run for
                        // this click.
                        SetBubbleEvent(false);
                        break;
                    }

                    if (itemEvent.ColUID == "WordCodCol")
                    {
                        API.Documents.Operation.IOperation oper = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Operation) as API.Documents.Operation.IOperation;
                        (oper as UIUDOBean).LoadFromForm(form);
                        oper.OperationProperties.SetCurrentLine(itemEvent.Row - 1);
                        // The word value is looked up in @DORBEFEN_OWRD under the same field name
                        // it has on the line; the work center form is opened without disabling any
                        // item.
                        string wordCode = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", oper.OperationProperties.U_WordCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_34",
                                   wordCode,
                                   ObjectTypes.DORBEFEN_OperationWorkCenter, false);
                        SetBubbleEvent(false);
                        break;
                    }

                    // Any other Parameters column falls through with bubbling left as it was.
                    break;

                case "Resources":
                    if (itemEvent.ColUID == "ResCodCol")
                    {
                        API.Documents.Operation.IOperation oper = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Operation) as API.Documents.Operation.IOperation;
                        (oper as UIUDOBean).LoadFromForm(form);
                        oper.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        // Both resource columns open the same resource form by the Code found in
                        // @DORBEFEN_ORSC; they differ only in which line field is looked up.
                        string rscCode = GetCodeFor("@DORBEFEN_ORSC", "U_RscCode", oper.OperationResources.U_RscCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_12",
                                                      rscCode,
                                                      ObjectTypes.DORBEFEN_OperationResource, false).Items.Item("rscCodBox").Enabled = false;

                        SetBubbleEvent(false);
                        break;
                    }
                    if (itemEvent.ColUID == "MacCodCol")
                    {
                        API.Documents.Operation.IOperation oper = Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_Operation) as API.Documents.Operation.IOperation;
                        (oper as UIUDOBean).LoadFromForm(form);
                        oper.OperationResources.SetCurrentLine(itemEvent.Row - 1);
                        // The machine code is matched against U_RscCode, so a machine is resolved
                        // as a record of the resource table.
                        string rscCode = GetCodeFor("@DORBEFEN_ORSC", "U_RscCode", oper.OperationResources.U_MachineCode);
                        FormOpener.OpenMasterDataForm("DORBEFEN_12",
                                                      rscCode,
                                                      ObjectTypes.DORBEFEN_OperationResource, false).Items.Item("rscCodBox").Enabled = false;
                        SetBubbleEvent(false);
                        break;
                    }
                    if (itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        // The form is fetched again by FormUID from the application's forms
                        // collection, while CurrentForm's UniqueID is passed separately below.
                        Form oForm = application.Forms.Item(itemEvent.FormUID);

                        // Unlike the matrix cases above, the row is passed on still 1-based, so
                        // any adjustment is left to the distribution-rule handler.
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(ObjectTypes.DORBEFEN_Operation,
                                                                                                 "Resources",
                                                                                                 itemEvent.Row,
                                                                                                 oForm,
                                                                                                 itemEvent.CurrentForm.UniqueID,
                                                                                                 Objects.Operation.ToString());
                        SetBubbleEvent(false, "");
                        break;
                    }
                    break;

                case "respeopGrd":
                    if (itemEvent.ColUID == "U_PrpCode")
                    {
                        SAPbouiCOM.Grid grid = form.Items.Item("respeopGrd").Specific as SAPbouiCOM.Grid;
                        // Grid rows on screen need not match data table rows, so the visual row is
                        // mapped to its DataTable index before values are read.
                        int row = grid.GetDataTableRowIndex(itemEvent.Row);
                        // Resolves the resource property Code from @DORBEFEN_OPRR and opens the
                        // resource model form with its rscCodBox disabled.
                        string resPropCode = GetCodeFor("@DORBEFEN_OPRR", "U_RscPrpCode", grid.DataTable.GetValue("U_PrpCode", row));
                        FormOpener.OpenMasterDataForm("DORBEFEN_17",
                                                      resPropCode,
                                                      ObjectTypes.DORBEFEN_OperationResourceModel, false).Items.Item("rscCodBox").Enabled = false;
                        SetBubbleEvent(false);
                        break;
                    }
                    if (itemEvent.ColUID == "U_WordCode")
                    {
                        SAPbouiCOM.Grid grid = form.Items.Item("respeopGrd").Specific as SAPbouiCOM.Grid;
                        int row = grid.GetDataTableRowIndex(itemEvent.Row);
                        // Same lookup and work center form as the Parameters word column, but the
                        // value is read from the grid's DataTable rather than through a document
                        // line.
                        string wordCode = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", row));
                        FormOpener.OpenMasterDataForm("DORBEFEN_34",
                                                                wordCode,
                                                                ObjectTypes.DORBEFEN_OperationWorkCenter, false);
                        SetBubbleEvent(false);
                        break;
                    }
                    // Unhandled grid columns fall through, and any other item UID matches no case,
                    // so neither changes the event.
                    break;
            }
        }
    }
}
