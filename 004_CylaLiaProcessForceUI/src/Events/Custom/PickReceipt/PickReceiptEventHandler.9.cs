/*
 * Handles item events for the pick-receipt form and fills the shared DataSelectorForm for two
 * kinds of selection. OpenOperationsSelector builds a query over manufacturing-order operations
 * for a list of document entries, adds translated status labels and opens the selector on it.
 * OpenDataSelectorForm copies substitute items into the form's "Sub" data table and opens the
 * selector on that table. Because DataSelectorForm is set through static properties, each opener
 * sets all of them before calling OpenForm. ValidateInventoryLimits shows each inventory-limit
 * warning to the user in turn and stops at the first one the user refuses.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Converters;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventComparers;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Grid;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.TransactionNotification;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Extensions;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    class PickReceiptEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Lists operations of the given document entries, one row per operation, for multiple
        /// selection. The last column has three outcomes. If summed Result minus summed ActualQty
        /// across the matched component and scrap lines is zero or less, it shows the completed
        /// label. Otherwise it shows {5} when no PRE1 line matched and {6} when any did. For
        /// example, Result 10 and ActualQty 4 with one matching PRE1 line gives 6 left, so {6} is
        /// shown.
        /// </summary>
        private void OpenOperationsSelector(List<int> docentrys, PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;
            // MOR14 is joined only on lines with direction 'O'. Rows with status 'FI' are dropped,
            // and a row is kept only when a joined CP or SC line has issue type 'M'.
            string sql = @"select t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",

case t0.""U_Status""
when 'ST' then '{1}'
when 'NS' then '{2}'
when 'HO' then '{3}'
else '{4}' end
,t0.""U_OprSequence"" ,
case 
 
when (sum(isnull(t4.""U_Result"",0))+sum(isnull(t5.""U_Result"",0))  )-(sum(isnull(t4.""U_ActualQty"",0))+sum(isnull(t5.""U_ActualQty"",0)))<=0 then '{7}' else 
case 
sum(case isnull(t7.""DocEntry"",0)  when 0 then 0 else 1 end)  + sum(case isnull(t6.""DocEntry"",0)  when 0 then 0 else 1 end) when 0 then '{5}'else '{6}' end
end 
from ""@DORBEFEN_MOR12"" T0 
inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
inner join ""@DORBEFEN_OOPR"" t2 on t0.""U_OprCode""=t2.""U_OprCode""
inner join ""@DORBEFEN_MOR14"" t3 on t0.""DocEntry""=t3.""DocEntry"" and t0.""U_OprCode""=t3.""U_OprCode"" and t3.""U_Direction""='O' and t0.""U_RtgOprCode""=t3.""U_RtgOprCode""

left outer join ""@DORBEFEN_MOR1"" t4 on t0.""DocEntry""=t4.""DocEntry"" and t3.""U_ItemType""='CP' and t3.""U_BaseLine""=t4.""U_LineNum"" and t3.""U_ItemCode""=t4.""U_ItemCode""
left outer join ""@DORBEFEN_MOR4"" t5 on t0.""DocEntry""=t5.""DocEntry"" and t3.""U_ItemType""='SC' and t3.""U_BaseLine""=t5.""U_LineNum"" and t3.""U_ItemCode""=t5.""U_ItemCode""
left outer join ""@DORBEFEN_PRE1"" t6 on t6.""U_BaseEntry""=t0.""DocEntry"" and t6.""U_BaseLineNo"" =t4.""U_LineNum"" and t6.""U_BaseRef"" ='CP' and  t4.""U_ItemCode""=t6.""U_ItemCode""
left outer join ""@DORBEFEN_PRE1"" t7 on t7.""U_BaseEntry""=t0.""DocEntry"" and t7.""U_BaseLineNo"" =t5.""U_LineNum"" and t7.""U_BaseRef"" ='SC' and t5.""U_ItemCode""=t7.""U_ItemCode""
where t0.""U_Status""<>'FI' and (t4.""U_IssueType""='M' or t5.""U_IssueType""='M' )   and t0.""DocEntry"" in ({0})
group by t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",t0.""U_Status"",t0.""U_OprSequence""  ";
            // HANA has IFNULL rather than ISNULL, so every occurrence in the query text is
            // rewritten before formatting.
            if (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.HANA)
                sql = sql.Replace("isnull", "ifnull");
            DataSelectorForm.FormUid = itemevent.FormUID;
            // The placeholders follow this argument order. {0} is the in-list of document entries.
            // {1} to {3} are the started, not-started and on-hold labels. {4} is the finished
            // label, used as the fallback status. {5} and {6} are the issue-status labels chosen by
            // whether any pick-receipt line exists, {7} the completed label for operations with
            // nothing left to pick.
            DataSelectorForm.DataTable = string.Format(sql, SqlQueryManager.GenerateSqlInStatment(docentrys), SqlLiteral(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST")), SqlLiteral(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS"))
                , SqlLiteral(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO")), SqlLiteral(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI"))
                , SqlLiteral(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatNP")), SqlLiteral(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatP")), SqlLiteral(Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatC")));
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OperationsTitle");
            DataSelectorForm.InfoMessage = string.Empty;
            // Captions and visibility flags match the eight query columns by position. DocEntry
            // and U_LineNum stay in the result but are hidden, so the caller can still read them.
            DataSelectorForm.GridCaptions = new[] { Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"), "DocEntry", "U_LineNum", Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprCode"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprName"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Status"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"), Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprStatus") };
            DataSelectorForm.GridVisibles = new[] { true, false, false, true, true, true,true,true };
            DataSelectorForm.AutoCallWhenOneResult = false;
            DataSelectorForm.MultipleSelection = true;
            // The selector is opened under the key "MOR_OPR", together with the triggering event.
            DataSelectorForm.OpenForm("MOR_OPR", itemevent);
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside an SQL string literal: "it's"
        /// becomes "it''s". A null label stays null, and string.Format renders null as empty text.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms whose FormTypeEx matches this id are handled.
            return itemEvent.FormTypeEx == "DORBEFEN_PickReceipt";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Fills the form's "Sub" data table with the substitutes and opens the selector on it
        /// under cflId. Item and revision names are looked up on the list first, so the name
        /// columns are filled.
        /// </summary>
        private void OpenDataSelectorForm(SAPbouiCOM.Form form, List<SubstituteTools.Substitute> substitutes, string whsCode, string cflId, PItemEvent itemEvent)
        {
            SubstituteTools.GetItemAndRevisionDescription(String.Empty, substitutes);
            var sourceDt = form.DataSources.DataTables.Item("Sub");
            var rows = sourceDt.Rows;
            // Rows from any earlier opening are removed, so the table holds only this call's
            // substitutes.
            rows.Clear();

            foreach (var substitute in substitutes)
            {
                rows.Add();
                // Add appends at the end, so the new row's index is Count - 1: after the first
                // Add, Count is 1 and the row is 0.
                int rowNo = rows.Count - 1;

                sourceDt.SetValue("SubCode", rowNo, substitute.ItemCode);
                sourceDt.SetValue("SubName", rowNo, substitute.ItemName);
                sourceDt.SetValue("SubRevCode", rowNo, substitute.RevisionCode);
                sourceDt.SetValue("SubRevName", rowNo, substitute.RevisionName);
                sourceDt.SetValue("Type", rowNo, substitute.Type);
                sourceDt.SetValue("Ratio", rowNo, substitute.Ratio);
                sourceDt.SetValue("InStock", rowNo, substitute.InStock);
                sourceDt.SetValue("ReqQty", rowNo, substitute.RequiredQuantity);
            }
            // Here DataSelectorForm.DataTable gets the form's own data table, where
            // OpenOperationsSelector gives it a query string.
            DataSelectorForm.DataTable = sourceDt;
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.InfoMessage = "";
            DataSelectorForm.FormUid = form.UniqueID;
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_Title");
            DataSelectorForm.GridCaptions = new[]
            {
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteName"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevCode"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRevName"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteType"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteRatio"),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteInStock", whsCode),
                Translation.GetTranslatedMessage("DORBEFEN_DataSelectorSubstitutes_SubstituteReqQty")
            };
            DataSelectorForm.OpenForm(cflId, itemEvent);
        }

        /// <summary>
        /// Returns true when there are no warnings or the user accepts all of them. On the first
        /// warning the user declines, it stores that warning's text in message and returns false.
        /// The udo is cast to the concrete PickReceipt to get its limit check.
        /// </summary>
        internal static bool ValidateInventoryLimits(IPickReceipt udo, out string message)
        {
            message = "";

            var warnigs = (udo as global::CylaLia.ProcessForce.API.Documents.PickReceipt.PickReceipt).ValidateInventoryLimit().GetWarnings();
            var yesToAll = false;
            foreach (Error warning in warnigs)
            {
                // After "Yes to all", the remaining warnings are skipped without a prompt or a
                // status-bar entry.
                if (yesToAll) continue;
                string result = "";
                var messageContinueAction = Translation.GetTranslatedMessage("PickQtyLimitWarningContinue");
                string yes = Translation.GetTranslatedMessage("Yes");
                string yesAll = Translation.GetTranslatedMessage("YesToAll");
                string no = Translation.GetTranslatedMessage("No");
                var msg = string.Format("{0} {1}", warning.Message, messageContinueAction);
                // The three buttons are numbered 1 to 3 in the order yes, yes-to-all, no, and the
                // returned number selects the case below.
                var res = ConnectionHolder.Application.MessageBox(msg, 1, yes, yesAll, no);
                // Any return value other than 1 to 3 leaves carryOn false and result empty, so it
                // ends the check as a refusal.
                var carryOn = false;
                switch (res)
                {
                    case 1:
                        result = yes;
                        carryOn = true;
                        break;
                    case 2:
                        result = yesAll;
                        yesToAll = true;
                        carryOn = true;
                        break;
                    case 3:
                        result = no;
                        carryOn = false;
                        break;
                }
                // Each warning and the answer given are echoed to the status bar as a short
                // warning.
                ConnectionHolder.Application.StatusBar.SetText($"{msg} = {result}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                if (!carryOn)
                {
                    message = warning.Message;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Static, so its entries are shared by every instance of this handler; it starts with
        /// capacity one.
        /// </summary>
        private static Dictionary<string, int> SubstituteRowNo = new Dictionary<string, int>(1);
    }
}
