/*
 * Provides helpers for the quality control test form: switching its tabs, building
 * choose-from-list conditions for batches, serial numbers and QC resources, and mapping two-letter
 * transaction codes to type strings. Tab switching sets the form's pane level and the matrix that
 * its settings target. It reports errors through the exception handler instead of throwing. The
 * condition builders wrap any failure in a new exception whose message names the list. Batch
 * conditions can first look up the batch numbers tied to a given document, then add the item code
 * filter.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Generators;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Maps the clicked tab's item UID to a pane level and matrix UID; any UID not listed
        /// leaves the form unchanged.
        /// </summary>
        internal static void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    case "TstRstTab":
                        // Freezing suspends redraw while settings and pane level change, so the
                        // form repaints once after Freeze(false).
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "QctTsRMtx";
                        form.PaneLevel = 1;
                        form.Freeze(false);
                        break;

                    case "ItmPrpTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "QctIPrMtx";
                        form.PaneLevel = 8;
                        form.Freeze(false);
                        break;

                    case "DefTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "QctDefMtx";
                        form.PaneLevel = 2;
                        form.Freeze(false);
                        break;

                    case "TransTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "QctBnMtx";
                        form.PaneLevel = 3;
                        form.Freeze(false);
                        break;

                    case "RscTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "QctRscMtx";
                        form.PaneLevel = 4;
                        form.Freeze(false);
                        break;

                    case "ItemsTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "QctItmMtx";
                        form.PaneLevel = 5;
                        form.Freeze(false);
                        break;

                    case "InstrTab":
                        form.Freeze(true);
                        // The instructions tab has no matrix, so settings are disabled and
                        // MatrixUID keeps whatever value the previous tab set.
                        form.Settings.Enabled = false;
                        form.PaneLevel = 6;
                        form.Freeze(false);
                        break;

                    case "AttTab":
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "QctAttMtx";
                        form.PaneLevel = 7;
                        form.Freeze(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The error is registered rather than rethrown, so the item event's caller never
                // sees an exception from here.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Without a document type and a positive entry, the result is only ItemCode = itemCode.
        /// With batches B1 and B2 found, it becomes BatchNum = B1 OR BatchNum = B2 AND ItemCode =
        /// itemCode, the last condition in brackets.
        /// </summary>
        internal static SAPbouiCOM.Conditions GetBatchConditions(string itemCode, string documentType = "", int documentEntry = 0)
        {
            try
            {
                QualityControlTools.QcBatchSerialLotData qcBatchSerialLotData = null;
                if (!String.IsNullOrEmpty(documentType) && documentEntry > 0)
                {
                    // The document's properties come from its transaction type string; the first
                    // and fourth arguments are passed as empty strings.
                    qcBatchSerialLotData = QualityControlTools.GetBatchLotSerialData("", itemCode, documentEntry, "", QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(documentType));
                }

                // This is false when no lookup ran or the lookup found no batches, and then only
                // the item code condition is built.
                bool isValid = qcBatchSerialLotData != null && qcBatchSerialLotData.Batches.Any();
                SAPbouiCOM.Conditions oCons = null;
                if (isValid)
                {
                    oCons = ChooseFromListConditionTools.AddConditions(qcBatchSerialLotData.Batches.ToArray(), "BatchNum", SAPbouiCOM.BoConditionOperation.co_EQUAL, SAPbouiCOM.BoConditionRelationship.cr_OR);
                    // The last batch condition's relationship joins it to the item code condition
                    // added below, so switching it from OR to AND makes the item code part of the
                    // chain.
                    oCons.Item(oCons.Count - 1).Relationship = SAPbouiCOM.BoConditionRelationship.cr_AND;
                }
                // This creates a fresh collection when no batch conditions were built.
                if (oCons == null)
                    oCons = new SAPbouiCOM.Conditions();
                var oCon = oCons.Add();
                oCon.BracketOpenNum = 1;
                oCon.Alias = "ItemCode";
                oCon.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                oCon.CondVal = itemCode;
                oCon.BracketCloseNum = 1;
                return oCons;
            }
            catch (Exception ex)
            {
                // Any failure, including one from the batch lookup, is rethrown with this message
                // and the original as inner exception.
                throw new Exception("Creation of CFL conditions for Batches has failed.", ex);
            }
        }

        /// <summary>
        /// Transaction codes BT, ST and IT all yield "67", while PR yields a non-numeric name. Any
        /// other code, including null, yields an empty string.
        /// </summary>
        internal static string GetTransactionType(string transType)
        {
            switch (transType)
            {
                case "PG": return "20";
                case "PR": return "DORBEFEN_PickReceipt";
                case "GR": return "59";
                case "PP": return "22";
                case "PI": return "18";
                case "SS": return "17";
                case "SD": return "15";
                case "SI": return "13";
                case "BT":
                case "ST":
                case "IT": return "67";
                default: return "";
            }
        }

        /// <summary>
        /// This builds a single bracketed condition limiting the list to the given item code, with
        /// no document lookup.
        /// </summary>
        internal static SAPbouiCOM.Conditions GetSerialNumberConditions(string itemCode)
        {
            try
            {
                SAPbouiCOM.Conditions oCons = new SAPbouiCOM.Conditions();
                var oCon = oCons.Add();
                oCon.BracketOpenNum = 1;
                oCon.Alias = "ItemCode";
                oCon.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                oCon.CondVal = itemCode;
                oCon.BracketCloseNum = 1;
                return oCons;
            }
            catch (Exception ex)
            {
                throw new Exception("Creation of CFL conditions for Serial Numbers has failed.", ex);
            }
        }

        /// <summary>
        /// The list is limited to one item group, whose code is read from the data held for this
        /// form's unique ID under "qcResourceGroupCode".
        /// </summary>
        internal static SAPbouiCOM.Conditions GetQcResourceConditions(string formUniqueID)
        {
            try
            {
                SAPbouiCOM.Conditions oCons = new SAPbouiCOM.Conditions();
                var oCon = oCons.Add();
                oCon.BracketOpenNum = 1;
                oCon.Alias = "ItmsGrpCod";
                oCon.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                // The value read here is used as the condition value as returned, with no check
                // for empty.
                oCon.CondVal = FormDataHolder.GetResource(formUniqueID, "qcResourceGroupCode");
                oCon.BracketCloseNum = 1;
                return oCons;
            }
            catch (Exception ex)
            {
                // Any failure while reading the group code or building the condition surfaces as
                // this wrapped exception.
                throw new Exception("Creation of CFL conditions for QC Resource has failed.", ex);
            }
        }
    }
}
