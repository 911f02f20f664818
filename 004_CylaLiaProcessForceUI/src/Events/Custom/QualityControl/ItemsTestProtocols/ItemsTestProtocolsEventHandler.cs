/*
 * Drives the items test protocols form. The item choose-from-list is limited to item codes found
 * in the "@DORBEFEN_OTCL" table. After an item is picked, its code and name are stored, the
 * revision combo is rebuilt with a default revision, and the test protocols matrix is refilled.
 * Revision, checkbox and link events either refill the matrix or open master data forms. The
 * handlers share state through the form's user data sources (ItmCodeDsc, ItmNameDsc, RevCodeDsc
 * and the checkbox sources), which FillTestProtocolsMatrix and SetRevisionCodeComboBox read back.
 * So the item code must be stored before either of them runs.
 */
using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ItemsTestProtocolsForm;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ItemsTestProtocols
{
    /// <summary>
    /// The attribute and HandleEvent use the same form type string, so only events from this one
    /// form reach the overrides below.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmsTestPrtls")]
    public class ItemsTestProtocolsEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItmsTestPrtls";
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // Only the item choose-from-list gets new conditions. Any other list on the form
                // opens unchanged, and the outer catch swallows errors so the list still opens.
                if (oCFLEvento.ChooseFromListUID == "CFL_ItemCode") // Choose from list Action
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // The form is frozen while the conditions are replaced. The finally block
                    // unfreezes it even if SetConditions throws.
                    form.Freeze(true);
                    try
                    {
                        form.ChooseFromLists.Item(oCFLEvento.ChooseFromListUID)
                            .SetConditions(GetItemsWithTestProtocols());
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds one OR chain of ItemCode equality conditions. For table rows A and B the chain is
        /// (ItemCode = A) OR (ItemCode = B) OR (ItemCode = ""). With no rows it holds only the
        /// empty-code condition. If the query throws, whatever conditions were added by then are
        /// returned.
        /// </summary>
        private SAPbouiCOM.Conditions GetItemsWithTestProtocols()
        {
            var conditions = new SAPbouiCOM.Conditions();
            try
            {
                QueryManager qm = new QueryManager();
                // DISTINCT adds each item code once, even when an item has several protocol rows.
                qm.CommandText = "select distinct \"U_ItemCode\" from \"@DORBEFEN_OTCL\"";
                using (CTRecordset rs = qm.Execute())
                {
                    // Loops by RecordCount and reads the current row before MoveNext advances the
                    // cursor.
                    for (int index = 0; index < rs.RecordCount; index++)
                    {
                        AddItemConition(conditions, rs.Fields.Item("U_ItemCode").Value);
                        rs.MoveNext();
                    }
                }

                // The final empty-code condition has no relationship set. It closes the OR chain
                // left open by the previous condition.
                AddItemConition(conditions, "", true);
            }
            catch (Exception)
            {
            }

            return conditions;
        }

        /// <summary>
        /// Each condition sits in its own bracket pair, and any condition not flagged as last links
        /// to the next one with OR.
        /// </summary>
        private static void AddItemConition(SAPbouiCOM.Conditions conditions, string item, bool lastItem = false)
        {
            SAPbouiCOM.Condition condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "ItemCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = item;
            if (lastItem == false)
                condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
            condition.BracketCloseNum = 1;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // A choose-from-list that returns nothing, or is closed without a choice, leaves
                // the form untouched.
                if (oCFLEvento.SelectedObjects != null && oCFLEvento.SelectedObjects.Rows.Count > 0)
                {
                    if (oCFLEvento.ChooseFromListUID == "CFL_ItemCode") // Choose from list Action
                    {
                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        form.Freeze(true);
                        SAPbouiCOM.UserDataSources userDataSources = form.DataSources.UserDataSources;
                        try
                        {
                            // Only the first selected row (index 0) is used, even if several were
                            // selected.
                            userDataSources.Item("ItmCodeDsc").ValueEx =
                                oCFLEvento.SelectedObjects.GetValue("ItemCode", 0);
                            userDataSources.Item("ItmNameDsc").ValueEx =
                                oCFLEvento.SelectedObjects.GetValue("ItemName", 0);

                            // Order matters. SetRevisionCodeComboBox reads ItmCodeDsc set just
                            // above, and the matrix is filled after RevCodeDsc has received the
                            // item's default revision.
                            SetRevisionCodeComboBox(form);
                            ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
                        }
                        catch (System.Exception)
                        {
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSources);
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception messageEx)
            {
                ExceptionHandler.RegisterError(messageEx.Message, true, messageEx);
            }
        }
        /// <summary>
        /// Clears the revision combo, adds a blank entry, then adds one entry per revision of the
        /// stored item code. It then sets RevCodeDsc to the item's default revision. Errors are
        /// swallowed, so the combo may be left partly filled. Its Freeze calls nest inside the
        /// caller's frozen state.
        /// </summary>
        private void SetRevisionCodeComboBox(SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            SAPbouiCOM.UserDataSources userDataSources = form.DataSources.UserDataSources;

            try
            {
                string itemCode = userDataSources.Item("ItmCodeDsc").ValueEx;
                ComboBox revisionCodeComboBox = form.Items.Item("RevCodeCmb").Specific as ComboBox;
                UITools.ClearComboBox(revisionCodeComboBox);
                // The blank first entry lets the user choose no revision.
                revisionCodeComboBox.ValidValues.Add("", "");
                foreach (var item in API.Tools.ItemUtils.ItemDetails.GetListOfRevisonsForItem("", itemCode))
                {
                    revisionCodeComboBox.ValidValues.Add(item.Key, item.Value);
                }

                string description = "";
                userDataSources.Item("RevCodeDsc").ValueEx =
                    API.Tools.ItemUtils.ItemDetails.GetDefaultRevisionForItem("", itemCode, out description);
            }
            catch (Exception)
            {
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                form.Freeze(false);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Only a selection in the revision combo refreshes the matrix; other combos on the
                // form are ignored.
                if (itemEvent.ItemUID == "RevCodeCmb")
                {
                    ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The revision link button opens the item master data form for the stored item code.
            // It does nothing when no item has been chosen yet.
            if (itemEvent.ItemUID == "RevCodeLnk")
            {
                SAPbouiCOM.UserDataSources userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                try
                {
                    var itemCode = userDataSources.Item("ItmCodeDsc").ValueEx;
                    if (string.IsNullOrEmpty(itemCode) == false)
                    {
                        IItemDetails itemDetails =
                            UdoFactoryClass.CreateDocument("", ObjectTypes.ItemMasterData);
                        // The form opens only when the lookup succeeds and returns a non-empty
                        // Code.
                        if (itemDetails.GetByItemCode(itemCode) && string.IsNullOrEmpty(itemDetails.Code) == false)
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1",
                                itemDetails.Code, ObjectTypes.ItemMasterData);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                }
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // Clicking any of the form's checkboxes refills the matrix with the new filter
                // values. The form COM object is released in the finally block whichever item was
                // pressed.
                if (ItemsTestProtocolsForm.Controls.CheckBoxes.ToList().Contains(itemEvent.ItemUID))
                {
                    ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // A double-click on a checkbox copies its value to every checkbox (see
                // SetCheckTransactionBoxes). Double-clicks elsewhere only release the form object.
                if (ItemsTestProtocolsForm.Controls.CheckBoxes.ToList().Contains(itemEvent.ItemUID))
                {
                    SetCheckTransactionBoxes(form, itemEvent.ItemUID);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Link arrows in the test protocols matrix are handled per column, and only the two
            // columns below react.
            if (itemEvent.ItemUID.Equals("TstProtMtx"))
            {
                switch (itemEvent.ColUID)
                {
                    case "U_RevCode":
                        try
                        {
                            // Bubbling is turned off before the lookup, so the default link
                            // handling stays suppressed even if the lookup throws.
                            SetBubbleEvent(false);
                            var currentRow = itemEvent.Row;
                            var dt = itemEvent.CurrentForm.DataSources.DataTables.Item("TestProtocolsDataTable");
                            var columnName = "U_ItemCode";
                            // The item code is read from the same data table row as the clicked
                            // link, not from the item chosen in the header.
                            var itemCode = dt.GetValue(columnName, currentRow);
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                IItemDetails itemDetails =
                                    UdoFactoryClass.CreateDocument("", ObjectTypes.ItemMasterData);
                                if (itemDetails.GetByItemCode(itemCode) && string.IsNullOrEmpty(itemDetails.Code) == false)
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_1",
                                        itemDetails.Code, ObjectTypes.ItemMasterData);
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        break;
                    // For the protocol column, the clicked value is matched against U_TestPrclCode
                    // in "@DORBEFEN_OTCL". The Code of that record opens the "DORBEFEN_51" master
                    // data form.
                    case "U_TestPrclCode":
                        try
                        {
                            SetBubbleEvent(false);
                            var columnName = itemEvent.ColUID;
                            var currentRow = itemEvent.Row;
                            var dataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("TestProtocolsDataTable");
                            var selectedValue = dataTable.GetValue(columnName, currentRow);
                            var testProtocolCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL",
                                "Code", "U_TestPrclCode", selectedValue);
                            // No form opens when the query finds no matching record.
                            if (!string.IsNullOrEmpty(testProtocolCode))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_51", testProtocolCode,
                                    ObjectTypes.ItemTestProtocols);
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Copies the double-clicked checkbox's value to every checkbox data source, including its
        /// own, and then refills the matrix. For example, double-clicking a checkbox whose source
        /// holds "Y" sets all checkbox sources to "Y". Errors are swallowed, and the form is
        /// unfrozen in the finally block.
        /// </summary>
        private void SetCheckTransactionBoxes(SAPbouiCOM.Form form, string itemUID)
        {
            form.Freeze(true);
            SAPbouiCOM.UserDataSources userDataSources = form.DataSources.UserDataSources;

            try
            {
                // The data source is found through the checkbox's DataBind alias, because values
                // are read and written through the user data sources rather than the control.
                string selectedDataBindAlias = (form.Items.Item(itemUID).Specific as CheckBox).DataBind.Alias;
                var checkBoxes = ItemsTestProtocolsForm.DataSources.CheckBoxes.ToList();
                var selectedValue = userDataSources.Item(selectedDataBindAlias).ValueEx;
                foreach (var item in checkBoxes)
                {
                    userDataSources.Item(item).ValueEx = selectedValue;
                }

                ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
            }
            catch (Exception)
            {
            }
            finally
            {
                Memory.ReleaseComObject(userDataSources);
                form.Freeze(false);
            }
        }
    }
}
