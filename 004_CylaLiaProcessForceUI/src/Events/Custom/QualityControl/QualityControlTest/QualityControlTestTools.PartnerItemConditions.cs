/*
 * Builds SAPbouiCOM condition sets for QC test lookups and loads QC group settings per form.
 * GetQcItemCodeGroupAndResourceGroup reads the resource and item group codes from a configuration
 * table and stores them in FormDataHolder under the form's unique ID. GetQcItemConditions reads
 * the item group code back from there, so the loader must run first for the same form.
 * GetBusinessPartnerConditions maps a transaction type code to a header and line table pair and
 * turns the partners found into an OR chain of CardCode conditions.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    partial class QualityControlTestTools
    {
        internal static Conditions GetBusinessPartnerConditions(string series, string transType, string itemCode)
        {
            try
            {
                List<string> bps = new List<string>();
                // Each known code selects one header/line table pair for
                // GetTransactionBusinessPartners; BT, ST and IT share the same pair.
                switch (transType)
                {
                    case "PG":
                        bps = GetTransactionBusinessPartners(itemCode, "OPDN", "PDN1");
                        break;
                    case "GR":
                        bps = GetTransactionBusinessPartners(itemCode, "OIGN", "IGN1");
                        break;
                    case "PP":
                        bps = GetTransactionBusinessPartners(itemCode, "OPOR", "POR1");
                        break;
                    case "PI":
                        bps = GetTransactionBusinessPartners(itemCode, "OPCH", "PCH1");
                        break;
                    case "SS":
                        bps = GetTransactionBusinessPartners(itemCode, "ORDR", "RDR1");
                        break;
                    case "SD":
                        bps = GetTransactionBusinessPartners(itemCode, "ODLN", "DLN1");
                        break;
                    case "SI":
                        bps = GetTransactionBusinessPartners(itemCode, "OINV", "INV1");
                        break;
                    case "BT":
                    case "ST":
                    case "IT":
                        bps = GetTransactionBusinessPartners(itemCode, "OWTR", "WTR1");
                        break;
                    default:
                        // An unrecognised type returns a set with no conditions at all, unlike the
                        // no-partner case below.
                        return (Conditions)new SAPbouiCOM.Conditions();
                }

                Conditions conditions = (Conditions)new SAPbouiCOM.Conditions();
                // With no partners, one CardCode equality condition is still added, so the
                // returned set is never empty on this path.
                if (bps.Count == 0)
                {
                    Condition c1 = conditions.Add();
                    c1.Alias = "CardCode";
                    c1.Operation = BoConditionOperation.co_EQUAL;
                    c1.CondVal = "";
                    return conditions;
                }

                // Brackets wrap each partner and the whole chain. For partners A and B: A gets 2
                // opens, 1 close and OR; B gets 1 open, 2 closes, giving ((A) OR (B)). A single
                // partner gets 2 opens and 2 closes.
                for (int i = 0; i < bps.Count; i++)
                {
                    Condition c1 = conditions.Add();
                    c1.BracketOpenNum = 1;
                    if (i == 0)
                        c1.BracketOpenNum += 1;

                    c1.Alias = "CardCode";
                    c1.Operation = BoConditionOperation.co_EQUAL;
                    c1.CondVal = bps[i].ToString();
                    c1.BracketCloseNum = 1;
                    if (i == (bps.Count - 1))
                        c1.BracketCloseNum += 1;
                    else
                        c1.Relationship = BoConditionRelationship.cr_OR;
                }
                return conditions;
            }
            catch (Exception e)
            {
                // Rethrows with the same message and keeps the original as the inner exception.
                throw new Exception(e.Message, e);
            }
        }

        internal static Conditions GetQcItemConditions(string formUniqueID)
        {
            try
            {
                Conditions conditions = (Conditions)new SAPbouiCOM.Conditions();
                Condition c1 = conditions.Add();
                // Same bracket scheme as above, giving ((ItmsGrpCod = group) AND (PrchseItem =
                // Y)).
                c1.BracketOpenNum = 2;
                c1.Alias = "ItmsGrpCod";
                c1.Operation = BoConditionOperation.co_EQUAL;
                // Set by GetQcItemCodeGroupAndResourceGroup; that method must have run for this
                // form ID.
                c1.CondVal = FormDataHolder.GetResource(formUniqueID, "qcItemGroupCode");
                c1.BracketCloseNum = 1;
                c1.Relationship = BoConditionRelationship.cr_AND;
                Condition c2 = conditions.Add();
                c2.BracketOpenNum = 1;
                c2.Alias = "PrchseItem";
                c2.Operation = BoConditionOperation.co_EQUAL;
                c2.CondVal = "Y";
                c2.BracketCloseNum = 2;
                return conditions;
            }
            catch (Exception e)
            {
                throw new Exception("Creation of CFL conditions for QC Item has failed.", e);
            }
        }

        internal static void GetQcItemCodeGroupAndResourceGroup(string formUniqueID)
        {
            // These defaults are stored as "0" when the query returns no rows.
            int resGroup = 0, itmGroup = 0;
            CylaLia.Core.DI.Database.QueryManager qm;
            qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.CommandText = "select \"U_QcRscGrp\", \"U_QcItmGrp\" from \"@DORBEFEN_CONFIG\"";
            using (var rs = qm.Execute())
            {
                // Each row overwrites both values, so the last row read wins.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    resGroup = rs.Fields.Item("U_QcRscGrp").Value;
                    itmGroup = rs.Fields.Item("U_QcItmGrp").Value;
                    rs.MoveNext();
                }
            }
            FormDataHolder.SetResource(formUniqueID, "qcResourceGroupCode", resGroup.ToString());
            FormDataHolder.SetResource(formUniqueID, "qcItemGroupCode", itmGroup.ToString());
        }
        /// <summary>
        /// Changes only position; width and height are left as they are.
        /// </summary>
        internal static void SetItemCoordinates(Form form, string itemUid, int left, int top)
        {
            Item item = form.Items.Item(itemUid);
            item.Left = left;
            item.Top = top;
        }
    }

}
