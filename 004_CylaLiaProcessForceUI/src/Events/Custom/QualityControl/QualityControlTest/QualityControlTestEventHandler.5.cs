/*
 * Handles parts of the quality control test form's events: it opens a multi-select data selector
 * for serial and batch numbers, builds choose-from-list conditions for item codes, warehouses and
 * bins, and reacts after item presses. The serial selector builds its query from the test document
 * loaded from the form and the grid column that raised the list. The selector is then configured
 * through the shared DataSelectorForm, DataSelectorType and DataSelectorRowNo members, which are
 * set before the form opens. The condition builders each run their own lookup and return a fresh
 * Conditions object; none of them changes the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlCategory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.API.Generators.DocumentGenerator.DocumentFactory.QualityControl.Test;
using CylaLia.ProcessForce.API.Model.FormularModel.Action;
using CylaLia.ProcessForce.API.Model.FormularModel.Documents.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Custom.MasterData.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using BoFormMode = SAPbouiCOM.BoFormMode;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Uses the choose-from-list UID as the selector type and stores the row one below the
        /// event row, so event row 3 is kept as 2. Multiple selection is switched on, and initValue
        /// fills the search box and narrows the query.
        /// </summary>
        private void OpenDataSelectorForSerials(string FormUID, PItemEvent itemEvent, ChooseFromListEvent cflEvent, IQualityControlTest2 udo, string initValue)
        {
            DataSelectorType = cflEvent.ChooseFromListUID;
            DataSelectorRowNo = itemEvent.Row - 1;

            DataSelectorForm.FormUid = FormUID;
            DataSelectorForm.InitSearchPhrase = initValue;
            DataSelectorForm.MultipleSelection = true;

            // Starts from an empty data object, so when the lookup is skipped or returns no
            // serials, serialIds becomes null and no IN clause is added. The lookup runs only when
            // ArePropertiesEmpty does not report the transaction type and manufacturing order as
            // empty.
            var serialNumbers = new QualityControlTools.QcBatchSerialLotData();
            if(!SBOCommonTools.ArePropertiesEmpty(udo.U_TransType, udo.U_MnfOrder))
                serialNumbers = QualityControlTools.GetBatchLotSerialData("", udo.U_ItemCode, udo.U_MnfOrder, "", QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(udo.U_TransType));

            var serialIds = serialNumbers?.Serials?.Select(x => x.SystemNumber);
            var whereFilter = string.Empty;
            var parametersToAdd = serialIds != null && serialIds.Any() ? " AND \"SysSerial\" IN (@SysSerials)" : string.Empty;

            // Only the clicked column decides which OSRI field the search box binds to and which
            // field the typed prefix is matched on. Any other column leaves FindByColumnName as it
            // was and adds no prefix filter.
            switch (cflEvent.ColUID)
            {
                case UID.TestResultItem.QcbBatchs.QcbSerialNumberCol.Name:
                    DataSelectorForm.FindByColumnName = "SysSerial";
                    if (!string.IsNullOrEmpty(initValue))
                    {
                        whereFilter = " AND \"SysSerial\" LIKE @InitValue";
                    }

                    break;
                case UID.TestResultItem.QcbBatchs.QcbSupplSerialNumberCol.Name:
                    DataSelectorForm.FindByColumnName = "SuppSerial";
                    if (!string.IsNullOrEmpty(initValue))
                    {
                        whereFilter = " AND \"SuppSerial\" LIKE @InitValue";
                    }

                    break;
                case UID.TestResultItem.QcbBatchs.DgpiBatchInternalSerialNumberCol.Name:
                    DataSelectorForm.FindByColumnName = "IntrSerial";
                    if (!string.IsNullOrEmpty(initValue))
                    {
                        whereFilter = " AND \"IntrSerial\" LIKE @InitValue";
                    }

                    break;
                case UID.TestResultItem.QcbBatchs.QcbBatchNumberCol.Name:
                    DataSelectorForm.FindByColumnName = "BatchId";
                    if (!string.IsNullOrEmpty(initValue))
                    {
                        whereFilter = " AND \"BatchId\" LIKE @InitValue";
                    }

                    break;
            }
            // The WHERE clause is built by joining fixed text pieces, while the user's input is
            // passed only through parameters. With a prefix and a serial list it reads: ItemCode =
            // @ItemCode AND <field> LIKE @InitValue AND SysSerial IN (@SysSerials).
            var queryManager = new QueryManager
            {
                CommandText = $"SELECT \"SysSerial\", \"SuppSerial\", \"IntrSerial\", \"BatchId\" FROM \"OSRI\" WHERE \"ItemCode\" = @ItemCode{whereFilter}{parametersToAdd} ORDER BY \"IntrSerial\""
            };
            queryManager.AddParameter("ItemCode", udo.U_ItemCode);
            if (!string.IsNullOrEmpty(whereFilter))
            {
                // Adds a trailing wildcard, so typing "SN1" matches every value that starts with
                // "SN1".
                queryManager.AddParameter("InitValue", initValue + "%");
            }
            if (!string.IsNullOrEmpty(parametersToAdd))
            {
                queryManager.AddParameter("SysSerials", QueryManager.GenerateSqlInStatment(serialIds));
            }
            // The selector receives the prepared SQL text rather than result rows. The four
            // captions follow the SELECT column order, so changing the query means changing this
            // array to match.
            DataSelectorForm.DataTable = queryManager.GetPreparedSQL();
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_SerialNumbers_Title");
            DataSelectorForm.GridCaptions = new[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_SerialNumbers_SysSerial"),
                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_SerialNumbers_SuppSerial"),
                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_SerialNumbers_IntrSerial"),
                Translation.GetTranslatedMessage("DORBEFEN_TestProtocol_DataSelector_SerialNumbers_BatchID")
            };

            DataSelectorForm.OpenForm(DataSelectorType, itemEvent, true);
            // Cancels further handling of the event after the custom selector opens, so it takes
            // the place of the standard list.
            SetBubbleEvent(false);
        }

        /// <summary>
        /// Looks up every item code stored against the given protocol in the OTCL table and turns
        /// each one into its own bracketed ItemCode equality condition, joined to the next by OR.
        /// </summary>
        private static Conditions GetItemCodeConditions(string testProtocolNo)
        {
            var result = new Conditions();
            var itemCodeList = new List<string>();

            var query = new QueryManager
            {
                SimpleTableName = "@DORBEFEN_OTCL"
            };

            query.SetSimpleResultFields(UID.TestDefinitionItem.EformFields.ItemCode);
            query.SetSimpleWhereFields(UID.TestDefinitionItem.EformFields.QCTestProtocolId);
            var queryResult = query.ExecuteSimpleParameters("", testProtocolNo);

            // Copies the field values into a list before CleanMemory releases the recordset,
            // because the conditions are built afterwards from that list.
            for (var i = 0; i < queryResult.RecordCount; i++)
            {
                itemCodeList.Add(queryResult.Fields.Item(UID.TestDefinitionItem.EformFields.ItemCode).Value);
                queryResult.MoveNext();
            }
            queryResult.CleanMemory();

            for (var idx = 0; idx < itemCodeList.Count; idx++)
            {
                var t = itemCodeList[idx];
                var patch = result.Add();
                patch.BracketOpenNum = 1;
                patch.Alias = "ItemCode";
                patch.Operation = BoConditionOperation.co_EQUAL;
                patch.CondVal = t;
                patch.BracketCloseNum = 1;

                // Only the last entry gets no OR, even when its code repeats an earlier one. An
                // empty protocol gives no conditions, which places no limit on the list.
                if (idx != itemCodeList.Count - 1)
                {
                    patch.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an OR chain of WhsCode equality conditions, one for each OITW row of the item.
        /// This limits a warehouse list to the warehouses that have a record for that item.
        /// </summary>
        private static Conditions GetWarehouseConditions(string itemCode)
        {
            var result = new Conditions();
            var warehouseList = new List<string>();

            var query = new QueryManager
            {
                SimpleTableName = "OITW"
            };

            query.SetSimpleResultFields("WhsCode");
            query.SetSimpleWhereFields("ItemCode");
            var queryResult = query.ExecuteSimpleParameters("", itemCode);

            for (var i = 0; i < queryResult.RecordCount; i++)
            {
                warehouseList.Add(queryResult.Fields.Item("WhsCode").Value);
                queryResult.MoveNext();
            }
            queryResult.CleanMemory();

            foreach (var t in warehouseList)
            {
                var patch = result.Add();
                patch.BracketOpenNum = 1;
                patch.Alias = "WhsCode";
                patch.Operation = BoConditionOperation.co_EQUAL;
                patch.CondVal = t;
                patch.BracketCloseNum = 1;

                // Unlike the item-code builder, this decides the end of the chain by value, not by
                // position. Any entry whose code equals the last entry's code also gets no OR.
                if (t != warehouseList[warehouseList.Count - 1])
                {
                    patch.Relationship = BoConditionRelationship.cr_OR; 

                }
            }
            return result;
        }

        /// <summary>
        /// Returns a single bracketed condition that limits bin locations to one warehouse, with no
        /// database lookup.
        /// </summary>
        private static Conditions GetBinLocationConditions(string whsCode)
        {
            var result = new Conditions();

            var patch = result.Add();
            patch.BracketOpenNum = 1;
            patch.Alias = "WhsCode";
            patch.Operation = BoConditionOperation.co_EQUAL;
            patch.CondVal = whsCode;
            patch.BracketCloseNum = 1;

            return result;
        }

        /// <summary>
        /// Folder switching runs first on every item press, before the checks for specific items.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                QualityControlTestTools.SwitchFolder(itemEvent);
                // When the NCMR checkbox is changed, the inspector code field follows its value:
                // it is cleared and disabled unless the flag is Yes, and re-enabled otherwise.
                if (itemEvent.ItemUID == "ncmrCbx")
                {
                    var form = itemEvent.CurrentForm;
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2;
                    (udo as UIUDOBean)?.LoadFromForm(form);
                    if (udo.U_Ncmr != QCDocumentValues.YesNo.Yes)
                    {
                        try
                        {
                            // Freezing keeps the clear, reload and disable steps from redrawing
                            // one by one. The finally block unfreezes the form even if one of
                            // those steps throws.
                            form.Freeze(true);
                            // Both the code and its display value in the data source are cleared,
                            // so the form shows no leftover inspector name.
                            udo.U_NcmrInsCode = string.Empty;
                            udo.DS_NcmrInspectorTableCode = string.Empty;
                            (udo as UIUDOBean)?.LoadToForm(form);
                            form.Items.Item(UID.TestProtocolItem.NcInCdTbx).Enabled = false;
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    else form.Items.Item(UID.TestProtocolItem.NcInCdTbx).Enabled = true;
                }
                else if (itemEvent.ItemUID == "1")
                {
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest) as IQualityControlTest2;
                    (udo as UIUDOBean)?.LoadFromForm(itemEvent.CurrentForm);
                    if (udo.U_Status == QCDocumentStatus.Approved && itemEvent.ActionSuccess)
                    {
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                // Besides reporting the exception, this unfreezes the form if it is still the last
                // active one, so an error cannot leave it frozen.
                FormManager.HandleException(ex);
                if (FormManager.LastForm != null && FormManager.LastForm.UniqueID == FormUID)
                {
                    FormManager.GetFormByUID(FormUID).Freeze(false);
                }
            }
        }
    }
}
