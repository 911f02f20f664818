/*
 * Handles two clicks on forms of type 65204 by opening a related record in place of the default
 * action. Pressing item "15" reads an item code from the "SYS_62" user data source, finds its
 * default MRP bill of materials and opens that bill of materials. Clicking a link in column "5" of
 * matrix "14", on a row marked as a production order, looks up the manufacturing order tied to
 * that order's number and opens it. Errors in either path are passed to
 * ExceptionHandler.RegisterError with the original exception attached.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Queries.MRP;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CylaLia.ProcessForce.UI.Events.SAP.MRP.PeggingInformation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("65204")]
    [PostSharp.Patterns.Diagnostics.Log]
    internal class PeggingInformationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The row's document-type text is matched exactly and case-sensitively against these
        /// localized names, so an interface language or spelling not listed here leaves the default
        /// link behaviour in place.
        /// </summary>
        private static List<string> productionOrderNames = new List<string> { "Production Order", "Zlecenie produkcyjne", "Montážní zakázka", "Produktionsordre", "Productieorder", "Tuotantotilaus", "Ordre de production", "Produktionsauftrag", "Εντολή Παραγωγής", "הזמנת ייצור", "Gyártási utasítás", "Ordine di produzione", "Produksjonsordre", "Ordem de produção", "Производственный заказ", "Výrobná zákazka", "Orden de fabricación" };

        public PeggingInformationEventHandler()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Other items in the form pass through untouched.
                if (itemEvent.ItemUID == "15")
                {
                    try
                    {
                        var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("SYS_62").ValueEx;
                        var bomCode = GetBomCode(itemCode);
                        // If no bill of materials is found, bubbling is left on, so the form's own
                        // handling of item "15" still runs.
                        if (!string.IsNullOrEmpty(bomCode))
                        {
                            API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, API.Core.ObjectTypes.BillOfMaterials, false);
                            SetBubbleEvent(false);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, throwException: true, innerException: ex);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a link in column "5" of matrix "14" is handled here.
                if (itemEvent.ItemUID == "14" && itemEvent.ColUID == "5")
                {
                    try
                    {
                        var matrix = itemEvent.CurrentForm.Items.Item("14").Specific as Matrix;
                        // Column 2 holds the document-type text. Column 1, read below, holds the
                        // document number.
                        EditText doctypeCtrl = matrix.GetCellSpecific(2, itemEvent.Row);
                        // Rows of any other document type fall through with bubbling on, so the
                        // standard link target opens.
                        if (doctypeCtrl != null && productionOrderNames.Contains(doctypeCtrl.Value))
                        {
                            int sourceDocNum = 0;
                            EditText baseDocNo = matrix.GetCellSpecific(1, itemEvent.Row);
                            // A number that cannot be parsed, for example "abc", is swallowed and
                            // leaves sourceDocNum at 0. GetMorDocEntry then returns 0, so no form
                            // opens.
                            try
                            {
                                if (baseDocNo != null && !string.IsNullOrEmpty(baseDocNo.Value))
                                {
                                    sourceDocNum = Convert.ToInt32(baseDocNo.Value);
                                }
                            }
                            catch { }
                            try
                            {
                                int mofDocEntry = GetMorDocEntry(sourceDocNum);
                                if (mofDocEntry > 0)
                                    API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", mofDocEntry.ToString(), API.Core.ObjectTypes.ManufacturingOrder);
                            }
                            finally
                            {
                                SetBubbleEvent(false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, throwException: true, innerException: ex);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This filter uses the same form type as the EnableEvent attribute, so the handlers
            // above only see that form.
            return itemEvent.FormTypeEx == "65204";
        }

        private String GetBomCode(string itemCode)
        {
            // A blank item code skips the query and yields "", so the caller leaves bubbling on.
            if (String.IsNullOrEmpty(itemCode))
                return "";
            try
            {
                // The query gets an empty first argument and the item code. A zero-row result
                // gives "" rather than an error.
                using (CTRecordset rs = new MRPBaseQueries().GetDefaultForMrpBillOfMaterialsCode("", itemCode))
                {
                    if (rs.RecordCount == 0)
                        return "";
                    return rs.Fields.Item("BomCode").Value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, throwException: true, innerException: ex);
            }
            return "";
        }

        /// <summary>
        /// Maps a production order DocNum to the manufacturing order DocEntry stored on OWOR. A
        /// number of zero or less or no matching row yields zero. Query errors are rethrown
        /// through ExceptionHandler.
        /// </summary>
        private Int32 GetMorDocEntry(Int32 docNo)
        {
            if (docNo <= 0)
                return 0;
            QueryManager qm = new QueryManager();
            // Builds a single-table lookup on OWOR that returns U_MnfOrdDocEntry for the row whose
            // DocNum equals the parameter passed to ExecuteSimpleParameters.
            qm.SimpleTableName = "OWOR";
            qm.SetSimpleResultFields(new[] { "U_MnfOrdDocEntry" });
            qm.SetSimpleWhereFields(new[] { "DocNum" });

            try
            {
                using (CTRecordset rs = qm.ExecuteSimpleParameters("", docNo))
                {
                    if (rs.RecordCount == 0)
                        return 0;

                    return rs.Fields.Item("U_MnfOrdDocEntry").Value;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, throwException: true, innerException: ex);
            }
            return 0;
        }
    }
}
