/*
 * Handles events on the pick receipt form and fills a pick receipt from selected manufacturing
 * order lines. After item "1" is pressed successfully, the document is reloaded from the form, and
 * a released one gets its after-load step. A change of the "CpyFrom" combo stores the chosen type
 * and then opens either the MORCFL choose-from-list, through the hidden HidCFLBtn item, or a
 * multi-select data selector. CopyFromOperation reads selected DocEntry and U_LineNum pairs,
 * queries the receipt items for them, and runs the create action on a pick receipt loaded from the
 * form. It then writes the result back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Turns selector rows into pick receipt lines, using the form's current data as the
        /// starting document.
        /// </summary>
        static void CopyFromOperation(string FormUID, DataSelectotEventArgs evargs)
        {
            API.Actions.CreatePickReceiptForProductionReceipt.ICreatePickReceiptForProductionReceiptInternal action = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreatePickReceiptForProductionReceipt);
            var pr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as API.Documents.PickReceipt.IPickReceipt;

            // The form is loaded into pr before the action runs, so DoAction starts from what is
            // on screen, and LoadToForm later writes the merged result back.
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID);
            (pr as UIUDOBean).LoadFromForm(form);
            // Groups selected lines by order; for example rows (5,1), (5,3) and (8,2) give
            // {5:[1,3], 8:[2]}.
            var productionOrders = new Dictionary<int, List<int>>();
            foreach (var item in evargs.Values)
            {
                // Direct casts require DocEntry and U_LineNum to hold int values; any other type
                // throws InvalidCastException.
                var docentry = (int)item.Value["DocEntry"];
                if (!productionOrders.ContainsKey(docentry))
                {
                    productionOrders.Add(docentry, new List<int>());
                }
                productionOrders[docentry].Add((int)item.Value["U_LineNum"]);
            }
            
            var IncomingItemsLineNumbers = new Dictionary<int,List<int>>();
            var pickItemslineNumbers = new Dictionary<int, List<int>>();
            foreach (var item in productionOrders)
            {
                // Each order's recordset is disposed by the using block before the next order is
                // queried.
                using (var rs = Query.PickAndPackQueries.GetReceiptItemsFromOperations("",item.Key, item.Value) as Core.DI.Database.CTRecordset)
                {
                    // An order with no records is skipped entirely: it is not added to the action
                    // and appears in neither dictionary.
                    if (rs.RecordCount == 0) continue;
                    var incItems = new List<int>();
                    var pickItems = new List<int>();
                    // The lists are registered before they are filled, and later adds reach the
                    // dictionaries through the same references.
                    IncomingItemsLineNumbers.Add(item.Key, incItems);
                    pickItemslineNumbers.Add(item.Key, pickItems);
                    action.AddManufacturingOrderDocEntry(item.Key);
                    // Reads RecordCount rows, advancing with MoveNext at the end of each pass;
                    // without it the first row would be read every time.
                    for (int i = 0; i < rs.RecordCount; i++)
                    {
                        if (rs.Fields.Item("Type").Value == "SC")
                        {
                            incItems.Add(rs.Fields.Item("U_LineNum").Value);
                        }
                        else
                        {
                            pickItems.Add(rs.Fields.Item("U_LineNum").Value);
                        }
                        rs.MoveNext();
                    }
                }
            }
            // After this loop and the next, every order kept above has a non-empty list in both
            // dictionaries; an empty list gets the single value 99999999.
            foreach (var item in IncomingItemsLineNumbers)
            {
                if(!item.Value.Any())
                {
                    item.Value.Add(99999999);
                }
            }
            foreach (var item in pickItemslineNumbers)
            {
                if (!item.Value.Any())
                {
                    item.Value.Add(99999999);
                }
            }
            // Receipt type and OmmitHeader are set before DoAction, which reads them.
            action.ReceiptType = API.Actions.CreatePickReceiptForProductionReceipt.PickOrderdReceiptType.JusttFinputt;
            action.OmmitHeader = true;
            // pr is passed by ref, so the casts below act on whatever instance the action leaves
            // in it.
            action.DoAction(ref pr, pickItemslineNumbers, IncomingItemsLineNumbers);
            
            (pr as API.Documents.PickReceipt.PickReceipt).FillAllUserDataSource(form);
            (pr as UIUDOBean).LoadToForm(form);
        }
        /// <summary>
        /// After the press, reruns the after-load step for released pick receipts and then switches
        /// the panel.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID =="1" && itemEvent.ActionSuccess)//ok
                {
                    var form = itemEvent.CurrentForm;
                    API.Documents.PickReceipt.IPickReceipt pr = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                    (pr as UIUDOBean).LoadFromForm(form);
                    // Only the Released status triggers AfterLoadToFormAltefDataLoad; other
                    // statuses just reload the bean.
                    if(pr.U_Status == PickStatus.Released)
                    {
                        (pr as UDOBean).AfterLoadToFormAltefDataLoad(form);
                    }
                }
                // SwitchPanel runs for every item press, not only for item "1".
                SwitchPanel(ref itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reacts to the copy-from combo and to the status combo porStCb.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "CpyFrom" && itemEvent.ItemChanged)
                {
                    var form = itemEvent.CurrentForm;
                    ButtonCombo cb = form.Items.Item("CpyFrom").Specific;
                    // The trimmed value is both stored and compared, so surrounding spaces in the
                    // combo value do not affect the branch taken.
                    var queryType = cb.Selected.Value.Trim();

                    EditText pickuBtn = form.Items.Item("HidCFLBtn").Specific;

                    // The type is stored before branching, so it is kept even when no picker
                    // opens.
                    form.DataSources.UserDataSources.Item("CpyFrmTp").Value = queryType;

                    // These three types always go through the MORCFL choose-from-list, which
                    // returns DocEntry.
                    if (queryType == "MOR_CP" || queryType == "MOR_SC" || queryType == "MOR_OPR")
                    {
                        pickuBtn.ChooseFromListUID = "MORCFL";
                        pickuBtn.ChooseFromListAlias = "DocEntry";
                        // The picker is clicked only when menu 15883 is checked; otherwise a
                        // warning is shown and SetBubbleEvent(false) is called.
                        if (CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("15883").Checked)
                        {
                            Tools.FormTools.ClickPicker(form, "HidCFLBtn");
                        }
                        else
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                            this.SetBubbleEvent(false);
                        }
                    }
                    else if (queryType == "MOR_ALL" || queryType == "MOR_FG")
                    {
                        // MOR_ALL and MOR_FG use the data selector only when
                        // CheckIfToUseDataSelectorForMORS returns true, and otherwise take the
                        // same CFL path as above.
                        if(CheckIfToUseDataSelectorForMORS())
                        {
                            OpenDataSelectorForMORS(itemEvent);
                        }
                        else
                        {
                            pickuBtn.ChooseFromListUID = "MORCFL";
                            pickuBtn.ChooseFromListAlias = "DocEntry";
                            if (CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("15883").Checked)
                            {
                                Tools.FormTools.ClickPicker(form, "HidCFLBtn");
                            }
                            else
                            {
                                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("PleaseActivateCFLPickersDisplay"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                                this.SetBubbleEvent(false);
                            }

                        }
                    }
                    // Runs after every CpyFrom change, including values that match no branch.
                    ReloadCopyToButton(cb);

                }
                // Changing porStCb while the form is in view mode puts the form into update mode.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "porStCb")
                {
                    Form form = itemEvent.CurrentForm;
                    if (form.Mode == BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Configures the static DataSelectorForm settings, which must be set before OpenForm is
        /// called.
        /// </summary>
        void OpenDataSelectorForMORS(PItemEvent itemevent)
        {
            DataSelectorForm.MultipleSelection = true;

            // The grid data comes from the GetMORsWithBatchCreateSettings query resource.
            var query = API.Resources.System.QueryResourceManager.GetResurce("GetMORsWithBatchCreateSettings");
            DataSelectorForm.FormUid = itemevent.FormUID;
            DataSelectorForm.DataTable = query;

            DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectionCflTitle");
            DataSelectorForm.InfoMessage = string.Empty;
            // Captions and GridVisibles pair up by position; both have seven entries, and the
            // first column, DocEntry, is hidden.
            DataSelectorForm.GridCaptions = new string[] {
                "DocEntry",
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocNum"),
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorItemCode"),
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorQuantity"),
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocNum"),
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocEntry"),
                CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorStatus")
            };
            DataSelectorForm.GridVisibles = new[]
            {
                false,true,true,true,true,true,true
            };
            // Even a single result waits for the user instead of being returned automatically.
            DataSelectorForm.AutoCallWhenOneResult = false;

            DataSelectorForm.MultipleSelection = true;

            // Opens the selector under the key "MOR_ALL", with multiple selection enabled.
            DataSelectorForm.OpenForm("MOR_ALL", itemevent,true);
        }
    }
}
