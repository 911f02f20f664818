/*
 * Sends two link presses on the SAP pegging information form (type 65204) to ProcessForce forms
 * instead of the standard targets. Pressing item 15 opens the bill of materials, at its default
 * revision, for the item code held in user data source SYS_62. Pressing a link in column 5 of
 * matrix 14 checks whether that row's type text is a production order caption. If it is, the row's
 * document number is looked up in OWOR to find the linked manufacturing order DocEntry, and that
 * form opens. Failures are passed to the shared exception handler.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.PeggingInformation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("65204")]
    class PeggingInformationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Static, so every instance shares it. The row text must match an entry exactly, with
        /// case-sensitive equality.
        /// </summary>
        static List<string> productionOrderNames = new List<string>();

        public PeggingInformationEventHandler()
            : base()
        {
            // The same caption in several display languages, so the check works whatever language
            // the client shows the matrix text in.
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

        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "15")//Production Order
            {
                try
                {
                    // The item code comes from the form's user data source, not from a matrix
                    // cell, so it reflects the form's current item.
                    var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SYS_62").ValueEx;
                    FormOpener.OpenBillOfMaterials(itemCode, MaintainableItemTools.GetDefaultRevision("", itemCode), false);
                    // Cancels SAP's own handling so only the bill of materials opens; if opening
                    // throws, control jumps to the catch and the default action still runs.
                    SetBubbleEvent(false);
                }
                catch (Exception e)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "14" && itemEvent.ColUID == "5")
            {
                try
                {
                    var matrix = itemEvent.CurrentForm.Items.Item("14").Specific as SAPbouiCOM.Matrix;
                    // Cells are read by numeric column position: column 2 holds the row type
                    // caption and column 1 the document number.
                    SAPbouiCOM.EditText oEdit = matrix.GetCellSpecific(2, itemEvent.Row);
                    if (oEdit != null && productionOrderNames.Contains(oEdit.Value))
                    {
                        // Stays 0 when the cell is empty or not numeric, for example "abc", whose
                        // conversion error is swallowed; GetMorDocEntry then returns 0 and no form
                        // opens.
                        int docNo = 0;
                        SAPbouiCOM.EditText docEdit = matrix.GetCellSpecific(1, itemEvent.Row);
                        try
                        {
                            if (docEdit != null && !string.IsNullOrEmpty(docEdit.Value))
                            {
                                docNo = Convert.ToInt32(docEdit.Value);
                            }
                        }
                        catch { }

                        try
                        {

                            var docEntry = GetMorDocEntry(docNo);
                            if (docEntry > 0)
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry.ToString(), API.Core.ObjectTypes.WUMF);
                            }
                        }
                        finally
                        {
                            // In a finally block, so the default link is suppressed for any
                            // production order row, even when no linked manufacturing order is
                            // found or the lookup throws.
                            SetBubbleEvent(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Restricts this handler to the pegging information form type, matching the
            // EnableEvent attribute.
            return itemEvent.FormTypeEx == "65204";
        }

        /// <summary>
        /// Returns the default MRP bill of materials code for the item from the first row. It
        /// returns an empty string for an empty item code, for no rows, or after a query error,
        /// which is registered first.
        /// </summary>
        string GetBomCode(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return "";
            }

            try
            {
                using (var rs = new API.Queries.MRP.MRPBaseQueries().GetDefaultForMrpBillOfMaterialsCode("", itemCode))
                {
                    if (rs.RecordCount == 0)
                    {
                        return "";
                    }

                    return rs.Fields.Item("BomCode").Value;
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);

            }
            return "";
        }

        /// <summary>
        /// Maps a production order document number to the DocEntry stored in its U_MnfOrdDocEntry
        /// field. Zero means none was found.
        /// </summary>
        int GetMorDocEntry(int docNo)
        {
            if (docNo <= 0)
            {
                return 0;
            }

            // Builds a lookup of U_MnfOrdDocEntry in OWOR filtered by DocNum, which is bound to
            // docNo when the query runs.
            var qm = new Core.DI.Database.QueryManager();

            qm.SimpleTableName = "OWOR";
            qm.SetSimpleResultFields("U_MnfOrdDocEntry");
            qm.SetSimpleWhereFields("DocNum");

            try
            {
                using (var rs = qm.ExecuteSimpleParameters("", docNo))
                {
                    if (rs.RecordCount == 0)
                    {
                        return 0;
                    }
                    // Takes the first row only; for example, DocNum 1024 with U_MnfOrdDocEntry 57
                    // yields 57.
                    return rs.Fields.Item("U_MnfOrdDocEntry").Value;
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }

            // Reached only when the query threw and the error was registered.
            return 0;
        }
    }
}
