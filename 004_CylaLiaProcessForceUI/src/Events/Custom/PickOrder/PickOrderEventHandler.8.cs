/*
 * Drives the pick order form in the SAP Business One UI. When menu 1282 fires on a form not yet
 * listed in PickOrderForm.FirstSwitchOfAddModeState, the form's data is passed through a pick
 * order UDO bean and back; a form that is already listed gets its series set instead. Item events
 * are claimed only for the pick order form type. The helpers open the distribution rule picker for
 * a required-item row, rebuild the Copy From combo, align the series combo with a UDO, and load
 * the static DataSelectorForm settings before opening it to pick MOR operations or items.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.MatrixTools;
using CylaLia.Core.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MaterialOrderRequest;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Exceptions.Branches;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Forms.Base.DataBrowser;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrder;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Services = SAPbobsCOM.Services;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    internal partial class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var formUID = menuEvent.CurrentForm.UniqueID;
            // The dictionary lookup splits menu 1282 into two paths: forms without an entry get
            // the bean round trip, and forms with an entry only get SetPickOrderSeries.
            if (menuEvent.MenuUID == "1282"&&!PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(formUID)) 
            {
                var form = menuEvent.CurrentForm;
                try
                {
                    // The form stays frozen while the bean writes its fields, and the finally
                    // block unfreezes it even when loading throws.
                    form.Freeze(true);

                    // An empty pick order UDO is filled from the form and written straight back,
                    // so the form then shows the values as the bean holds them after loading.
                    var porUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Pick_Order) as IPickOrder;
                    (porUDO as UIUDOBean).LoadFromForm(form);
                    (porUDO as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            else if(menuEvent.MenuUID=="1282" && PickOrderForm.FirstSwitchOfAddModeState.ContainsKey(formUID))
            {
                var form = menuEvent.CurrentForm;
                SetPickOrderSeries(form);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Any event from another form type returns false and is left to other handlers.
            var handled = itemEvent.FormTypeEx == "DORBEFEN_PickOrder";

            return handled;
        }

        /// <summary>
        /// The OCR codes already typed into the matrix are tried first. The selection form opens
        /// only when there are none, or when they could not be saved into the UDO. The caller's
        /// matrix row is 1-based.
        /// </summary>
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            try
            {
                var form = this.application.Forms.Item(ParentForm);
                var value = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
                bool dataSaved = false;
                // Saving is attempted only for the required items matrix; codes from any other
                // item leave dataSaved false, so the selection form opens.
                if (!string.IsNullOrEmpty(value) && itemEvent.ItemUID.Equals("porRqIMtx"))
                {
                    dataSaved = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.Pick_Order, "porRqIMtx", itemEvent.Row, form, value);
                }
                if (string.IsNullOrEmpty(value) || !dataSaved)
                {
                    var DistRuleFrm = FormDispatcher.Dispatch("DORBEFEN_SDRF");
                    DistRuleFrm.LoadForm();
                    // The form loaded just before is read back as the active form, so this relies
                    // on LoadForm having activated it.
                    var df = ConnectionHolder.Application.Forms.ActiveForm;
                    try
                    {
                        df.Freeze(true);
                        // The parent form UID, row and object type are stored in the selection
                        // form's user data sources so that its handlers can find the pick order
                        // line to update.
                        df.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = ParentForm;
                        df.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();

                        var ocrCodes = new List<string>();
                        IPickOrder porUDO = UdoFactoryClass.CreateDocument("", ObjectTypes.Pick_Order);
                        (porUDO as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                        df.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.PickOrder.ToString();

                        porUDO.RequiredItems.SetCurrentLine(row - 1);
                        // All five dimension codes are passed in order, empty ones included, so
                        // each array position lines up with its dimension.
                        ocrCodes.Add(porUDO.RequiredItems.U_OcrCode);
                        ocrCodes.Add(porUDO.RequiredItems.U_OcrCode2);
                        ocrCodes.Add(porUDO.RequiredItems.U_OcrCode3);
                        ocrCodes.Add(porUDO.RequiredItems.U_OcrCode4);
                        ocrCodes.Add(porUDO.RequiredItems.U_OcrCode5);
                        SelectDistributionRuleEventHandler.LoadDistributionRules(df, ocrCodes.ToArray());
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        df.Freeze(false);
                        // Because this runs in finally, the triggering event stops bubbling even
                        // when filling the selection form fails.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        private void ReloadCopyToButton(ButtonCombo btn)
        {
            // Removing index 0 again and again empties the list, since each removal shifts the
            // remaining values down.
            while (btn.ValidValues.Count != 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = "Copy From";

            // Each key is the value the combo reports when the user chooses it; the text shown is
            // translated. The first four options copy from manufacturing order data, the last two
            // from PMMO data.
            btn.ValidValues.Add("MOR", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMOR"));
            btn.ValidValues.Add("MORItm", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMORItems"));
            btn.ValidValues.Add("MOROpr", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMOROperation"));
            btn.ValidValues.Add("MORRW", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromMORRework"));

            btn.ValidValues.Add("PMMO", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromPMMO"));
            btn.ValidValues.Add("PMMOMat", Translation.GetTranslatedMessage("DORBEFEN_PickOrderCopyFromPMMOMaterials"));
        }
        /// <summary>
        /// This runs only when branches are enabled. If the series combo has no values, nothing is
        /// changed, not even the document number boxes.
        /// </summary>
        private void UpdateSeries(IPickOrder udo, Form form)
        {
            if (ItemUtils.BrancheEnabled())
            {
                var oItem = form.Items.Item("porDNmBox");

                var porDNmBox = oItem.Specific as EditText;

                var porSrsCbx = form.Items.Item("porSrsCbx").Specific as ComboBox;

                var porDcEBox = form.Items.Item("porDcEBox").Specific as EditText;

                if (porSrsCbx.ValidValues.Count > 0)
                {
                    // If no combo value matches the UDO's series, index 0 stays selected. For
                    // example, with values "10" and "25" and Series 25, index 1 is chosen.
                    int selectIndex = 0;

                    int Series = udo.Series;
                    for (int i = 0; i < porSrsCbx.ValidValues.Count; i++)
                    {
                        if (porSrsCbx.ValidValues.Item(i).Value == Series.ToString())
                        {
                            selectIndex = i;
                            break;
                        }
                    }

                    porSrsCbx.Select(selectIndex, BoSearchKey.psk_Index);
                    // DocNum and DocEntry are written after the series is selected, so the boxes
                    // show the UDO's numbers and not ones the selection might set.
                    porDNmBox.Value = udo.DocNum.ToString();
                    porDcEBox.Value = udo.DocEntry.ToString();
                }
            }
        }

        /// <summary>
        /// Lists the unfinished operations of the given manufacturing orders that have manually
        /// issued input items of type IT, and then opens the multi-select picker.
        /// </summary>
        private void OpenOperationsSelector(List<int> docentrys, PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;
            // In this query, {0} is the IN list of doc entries, {1} to {4} are the operation
            // status labels, and {5} to {7} are the issue status labels. Any status other than ST,
            // NS or HO shows label {4}.
            string query = @"select t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",

case t0.""U_Status""
when 'ST' then '{1}'
when 'NS' then '{2}'
when 'HO' then '{3}'
else '{4}' end,
t0.""U_OprSequence"" ,

case 
 
when sum(t4.""U_Result"") -sum(t4.""U_ActualQty"")<=0 then '{7}' else 
case 
sum(case coalesce(t5.""DocEntry"",0) when  0 then 0 else 1 end ) when 0 then '{5}'else '{6}' end
end 
from ""@DORBEFEN_MOR12"" T0 
inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
inner join ""@DORBEFEN_OOPR"" t2 on t0.""U_OprCode""=t2.""U_OprCode""
inner join ""@DORBEFEN_MOR14"" t3 on t0.""DocEntry""=t3.""DocEntry"" and t0.""U_OprCode""=t3.""U_OprCode"" and t3.""U_Direction""='I' and t0.""U_RtgOprCode""=t3.""U_RtgOprCode""
inner join ""@DORBEFEN_MOR3"" t4 on t0.""DocEntry""=t4.""DocEntry"" and t3.""U_ItemType""='IT' and t3.""U_BaseLine""=t4.""U_LineNum"" and t3.""U_ItemCode""=t4.""U_ItemCode""
left outer join ""@DORBEFEN_POR1"" t5 on t4.""DocEntry""=t5.""U_BaseEntry"" and T5.""U_BaseLineNo""=t4.""U_LineNum"" and t5.""U_BaseRef""='IT'
where t0.""U_Status""<>'FI' and t4.""U_IssueType""='M'  and t0.""DocEntry"" in ({0})
group by t1.""DocNum"",t0.""DocEntry"",t0.""U_LineNum"", t0.""U_OprCode"",t2.""U_OprName"",t0.""U_Status"",t0.""U_OprSequence""";
            // The DataSelectorForm settings are static and shared, so every value is set again
            // here before OpenForm; the last caller's settings are the ones used.
            DataSelectorForm.FormUid = itemevent.FormUID;
            // Each translation has its single quotes doubled because it is placed inside a SQL
            // string literal; an unescaped quote would end the literal early.
            DataSelectorForm.DataTable = string.Format(query,
                                                SqlQueryManager.GenerateSqlInStatment(docentrys),Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusST").Replace("'", "''"), 
                                                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusNS").Replace("'", "''"), 
                                                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusHO").Replace("'", "''"),
                                                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprStatusFI").Replace("'", "''"),
                                                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatNP").Replace("'", "''"),
                                                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatP").Replace("'", "''"),
                                                Translation.GetTranslatedMessage("DORBEFEN_MOR_OprIssStatC").Replace("'", "''"));
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OperationsTitle");
            // InfoMessage is cleared so that no message left by an earlier opening of the shared
            // selector is shown.
            DataSelectorForm.InfoMessage = string.Empty;

            // The captions and visibility flags must line up one to one with the eight query
            // columns.
            DataSelectorForm.GridCaptions = new String[] { Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                                                                    "DocEntry",
                                                                    "U_LineNum",
                                                                    Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprCode"),
                                                                    Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprName"),
                                                                    Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Status"),Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"),Translation.GetTranslatedMessage("DORBEFEN_PORSEL_OprStatus")};
            // DocEntry and LineNum are hidden but still returned, so each selected row carries the
            // keys of its operation line.
            DataSelectorForm.GridVisibles = new bool[] { true,
                                                                    false, //doc entry
                                                                    false, //linenum
                                                                    true,
                                                                    true,
                                                                    true,true,true};
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.AutoCallWhenOneResult = false;
            // "MOROpr" is the same key the Copy From combo uses for copying operations.
            DataSelectorForm.OpenForm("MOROpr", itemevent, true);
        }

        /// <summary>
        /// Lists the manually issued item lines of the given manufacturing orders, with item names
        /// from OITM, and then opens the multi-select picker.
        /// </summary>
        private void OpenItemsSelector(List<int> docentrys, PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;
            string query = @"select t1.""DocNum"",t0.""DocEntry"",T0.""U_LineNum"",t0.""U_ItemCode"", t2.""ItemName"", t0.""U_Result"",t0.""U_ActualQty"", t0.""U_Sequence"" ,t0.""U_WhsCode"" from ""@DORBEFEN_MOR3"" t0
                                inner join ""@DORBEFEN_OMOR"" t1 on t0.""DocEntry""=t1.""DocEntry""
                                inner join OITM  t2 on t0.""U_ItemCode""=t2.""ItemCode""
                                where  t0.""U_IssueType""='M' and t0.""DocEntry"" in ({0})";
            DataSelectorForm.FormUid = itemevent.FormUID;
            // Only the doc entry IN list is put into the query; here {0} is the only placeholder.
            DataSelectorForm.DataTable = string.Format(query, SqlQueryManager.GenerateSqlInStatment(docentrys));
            DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_PORSEL_itemsTitle");
            DataSelectorForm.InfoMessage = string.Empty;

            // There are nine captions and nine visibility flags, matching the nine query columns
            // in order.
            DataSelectorForm.GridCaptions = new String[] { Translation.GetTranslatedMessage("DORBEFEN_PORSEL_DocNum"),
                                                                    "DocEntry",
                                                                    "U_LineNum",
                                                                    Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemCode"),
                                                                    Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ItemName"),
                                                                    Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Qty"),Translation.GetTranslatedMessage("DORBEFEN_PORSEL_ActQty"),Translation.GetTranslatedMessage("DORBEFEN_PORSEL_Squence"),Translation.GetTranslatedMessage("DORBEFEN_PORSEL_WhsCode")};
            DataSelectorForm.GridVisibles = new bool[] { true,
                                                                    false, //doc entry
                                                                    false, //linenum
                                                                    true,
                                                                    true,
                                                                    true,true,true,true};
            DataSelectorForm.MultipleSelection = true;
            DataSelectorForm.AutoCallWhenOneResult = false;
            // "MORItm" matches the items key added to the Copy From combo.
            DataSelectorForm.OpenForm("MORItm", itemevent, true);
        }
    }
}
