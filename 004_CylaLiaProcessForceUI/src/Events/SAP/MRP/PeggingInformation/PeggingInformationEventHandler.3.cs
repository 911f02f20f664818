/*
 * Redirects two actions on form type 65204 to the add-on's own forms. Pressing item 15 opens the
 * default bill of materials for the item held in user data source SYS_62. Pressing the link in
 * column 5 of matrix 14 opens the manufacturing order behind a production order row. Each handler
 * looks its value up through a private query helper and opens the form through FormOpener. It
 * cancels the platform's default action with SetBubbleEvent(false) only when it takes the action
 * over. Production order rows are recognised by comparing the row's type cell with a static list
 * of localised captions filled in the constructor.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.UI;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.PeggingInformation
{
    [EnableEvent("65204")]
    internal class PeggingInformationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Static, so one list is shared by every instance of the handler. It is compared with the
        /// text of matrix column 2 to pick out production order rows in any of the listed UI
        /// languages.
        /// </summary>
        private static List<string> productionOrderNames = new List<string>();

        public PeggingInformationEventHandler()

        {
            productionOrderNames.Add("Production Order");
            productionOrderNames.Add("Zlecenie produkcyjne");
            productionOrderNames.Add("Montážní zakázka");
            productionOrderNames.Add("Produktionsordre");
            productionOrderNames.Add("Productieorder");
            productionOrderNames.Add("Tuotantotilaus");
            productionOrderNames.Add("Ordre de production");
            productionOrderNames.Add("Produktionsauftrag");
            productionOrderNames.Add("Εντολή Παραγωγής");
            productionOrderNames.Add("הזמנת ייצור");
            productionOrderNames.Add("Gyártási utasítás");
            productionOrderNames.Add("Ordine di produzione");
            productionOrderNames.Add("Produksjonsordre");
            productionOrderNames.Add("Ordem de produção");
            productionOrderNames.Add("Производственный заказ");
            productionOrderNames.Add("Výrobná zákazka");
            productionOrderNames.Add("Orden de fabricación");
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "15")
            {
                try
                {
                    // The item code comes from the form's user data source, not from a control. An
                    // empty value gives an empty BOM code, and the default press then goes ahead.
                    var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SYS_62").ValueEx;
                    var bomCode = GetBomCode(itemCode);
                    if (!string.IsNullOrEmpty(bomCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.BillOfMaterials, false);
                        // Cancelling only after a form was opened lets the platform's own action
                        // run when no BOM code is found.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }


        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "14" && itemEvent.ColUID == "5")
            {
                try
                {
                    var matrix = (SAPbouiCOM.Matrix)itemEvent.CurrentForm.Items.Item("14").Specific;
                    // Column index 2 holds the document type caption. Only rows whose caption
                    // matches an entry in productionOrderNames are handled.
                    var editTextStatus = (SAPbouiCOM.EditText)matrix.GetCellSpecific(2, itemEvent.Row);
                    if (editTextStatus != null && productionOrderNames.Contains(editTextStatus.Value)) //production order
                    {
                        var editTextRequirmentNo = (SAPbouiCOM.EditText)matrix.GetCellSpecific(1, itemEvent.Row);
                        // lineNo stays 0 when the cell is empty or not a number, because the
                        // conversion error is swallowed; GetMorDocEntry then returns 0 and no form
                        // opens. Example: a cell value of "1234" gives lineNo 1234, which is
                        // looked up as a production order DocNum.
                        var lineNo = 0;
                        try
                        {
                            if (editTextRequirmentNo != null && !string.IsNullOrEmpty(editTextRequirmentNo.Value))
                                lineNo = Convert.ToInt32(editTextRequirmentNo.Value);
                        }
                        catch
                        {
                        }


                        try
                        {
                            var morDocEntry = GetMorDocEntry(lineNo);
                            if (morDocEntry > 0)
                                FormOpener.OpenDocumentForm("DORBEFEN_6", morDocEntry.ToString(), ObjectTypes.ManufacturingOrder);
                        }
                        finally
                        {
                            // Runs in finally, so for a production order row the default link is
                            // cancelled even when nothing opens or the lookup throws.
                            SetBubbleEvent(false);
                        }
                    }


                }
                catch (Exception ex)
                {
                    // Errors are registered with the exception handler rather than rethrown.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

            }
        }


        /// <summary>
        /// Returns the default MRP bill of materials code for the item. It returns an empty string
        /// when the item code is empty, when no row is found, or when the query fails; a failure is
        /// also registered.
        /// </summary>
        private string GetBomCode(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode)) return "";
            try
            {
                // The using block disposes the recordset on every return path.
                using (var recordSet = new MRPBaseQueries().GetDefaultForMrpBillOfMaterialsCode(string.Empty, itemCode))
                {
                    if (recordSet.RecordCount == 0) return "";
                    return (string)recordSet.Fields.Item("BomCode").Value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            return "";
        }

        /// <summary>
        /// Maps a production order document number to the manufacturing order DocEntry stored in
        /// its U_MnfOrdDocEntry field. It returns 0 for a non-positive number, no match, or any
        /// failure, and callers treat 0 as nothing to open. Unlike GetBomCode, failures here are
        /// not registered.
        /// </summary>
        private int GetMorDocEntry(int docNo)
        {
            if (docNo <= 0) return 0;
            var qry = new QueryManager();
            // Sets up a query on table OWOR that returns U_MnfOrdDocEntry and filters on DocNum.
            // The one-element parameter array below supplies the DocNum value.
            qry.SimpleTableName = "OWOR";
            qry.SetSimpleResultFields("U_MnfOrdDocEntry");
            qry.SetSimpleWhereFields("DocNum");

            try
            {

                using (var recordSet = qry.ExecuteSimpleParameters(string.Empty, new object[] { docNo }))
                {
                    if (recordSet.RecordCount == 0) return 0;
                    // The direct int cast throws if the field value is not a boxed int, and the
                    // catch below then returns 0.
                    return (int)recordSet.Fields.Item("U_MnfOrdDocEntry").Value;
                }
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Limits handling to form type 65204, the same type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "65204";
    }
}
