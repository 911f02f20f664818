/*
 * Drives the items test protocols form in the SAP Business One UI. The item choose-from-list is
 * limited to items that have rows in @DORBEFEN_OTCL. Picking an item fills the code and name user
 * data sources, rebuilds the revision combo and refills the protocol matrix. Changing the revision
 * or a filter check box also refills the matrix through
 * ItemsTestProtocolsForm.FillTestProtocolsMatrix. Link buttons and matrix link columns open
 * revision or test protocol master data forms in place of the default navigation. Most handlers
 * freeze the form while they update it, release COM objects in finally blocks and discard errors
 * without a message.
 */
using System;
using System.Linq;
using CylaLia.Core.DI.Base;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ItemsTestProtocolsForm;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ItemsTestProtocols
{
    /// <summary>
    /// Subscribes this handler to events of the DORBEFEN_ItmsTestPrtls form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ItmsTestPrtls")]
    public class ItemsTestProtocolsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for events raised by this form type and false for all other forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItmsTestPrtls";
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                // Only the item code list is restricted; any other choose-from-list on the form
                // keeps its own conditions.
                if (cflEvent.ChooseFromListUID == "CFL_ItemCode")
                {
                    var form = itemEvent.CurrentForm;
                    // The freeze is lifted in the finally block, so the form is unfrozen even if
                    // building or setting the conditions throws.
                    form.Freeze(true);
                    try
                    {
                        // The conditions are rebuilt each time the list opens, so item codes added
                        // to @DORBEFEN_OTCL since the last opening are included.
                        form.ChooseFromLists.Item(cflEvent.ChooseFromListUID).SetConditions(GetItemsWithTestProtocols());
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private Conditions GetItemsWithTestProtocols()
        {
            var conditions = new Conditions();
            try
            {
                var qty = new QueryManager();
                qty.CommandText = "select distinct \"U_ItemCode\" from \"@DORBEFEN_OTCL\"";
                using (var rec = qty.Execute())
                {
                    // RecordCount bounds the loop, and MoveNext moves to the next row after each
                    // read.
                    for (int i = 0; i < rec.RecordCount; i++)
                    {
                        AddItemConition(conditions, rec.Fields.Item("U_ItemCode").Value);
                        rec.MoveNext();
                    }
                }

                // Ends the chain with an empty-value condition that has no relationship, because
                // every earlier condition carries an OR to the next one. When the table has no
                // rows, this is the only condition, so the list can match only an empty item code.
                AddItemConition(conditions, "", true);
            }
            catch (Exception e)
            {
                // ignored
            }

            return conditions;
        }

        /// <summary>
        /// Wraps each condition in its own single pair of brackets and compares the ItemCode alias
        /// to the given value.
        /// </summary>
        private static void AddItemConition(Conditions conditions, string item, bool lastItem = false)
        {
            var condition = conditions.Add();
            condition.BracketOpenNum = 1;
            condition.Alias = "ItemCode";
            condition.Operation = BoConditionOperation.co_EQUAL;
            condition.CondVal = item;
            // The OR relationship joins this condition to the one added after it, so only the
            // final condition omits it.
            if (!lastItem)
            {
                condition.Relationship = BoConditionRelationship.cr_OR;
            }

            condition.BracketCloseNum = 1;
        }


        /// <summary>
        /// Runs after a selection and handles only the item code list, ignoring it when no rows
        /// were chosen. It writes the item's code and name, rebuilds the revision combo for that
        /// item and then refills the matrix.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                if (cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
                    if (cflEvent.ChooseFromListUID == "CFL_ItemCode")
                    {
                        var form = itemEvent.CurrentForm;
                        form.Freeze(true);
                        var userDataSources = form.DataSources.UserDataSources;
                        try
                        {
                            // Only the first selected row is used, even if several rows were
                            // picked.
                            userDataSources.Item("ItmCodeDsc").ValueEx = cflEvent.SelectedObjects.GetValue("ItemCode", 0);
                            userDataSources.Item("ItmNameDsc").ValueEx = cflEvent.SelectedObjects.GetValue("ItemName", 0);
                            // This call must come after ItmCodeDsc is written, because
                            // SetRevisionCodeComboBox reads the item code from that data source.
                            SetRevisionCodeComboBox(form);
                            ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                        finally
                        {
                            // Releases the user data sources COM object and then unfreezes the
                            // form, on both the success and error paths.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            form.Freeze(false);
                        }
                    }
            }
            catch (Exception ex)
            {
                {
                    // Errors raised outside the inner try are registered with the exception
                    // handler; errors inside it are discarded.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        /// <summary>
        /// Reads the item code from ItmCodeDsc and clears the RevCodeCmb combo. It adds a blank
        /// entry, then one entry per revision key and value, and sets RevCodeDsc to the item's
        /// default revision.
        /// </summary>
        private void SetRevisionCodeComboBox(Form form)
        {
            form.Freeze(true);
            var userDataSources = form.DataSources.UserDataSources;
            try
            {
                string itemCode = userDataSources.Item("ItmCodeDsc").ValueEx;
                ComboBox itemTypeComboBox = form.Items.Item("RevCodeCmb").Specific as ComboBox;
                CylaLia.Core.UI.Tools.UITools.ClearComboBox(itemTypeComboBox);
                // The blank entry gives the combo a valid empty choice when the item has no
                // revisions or no revision is wanted.
                itemTypeComboBox.ValidValues.Add("", "");
                var revisions = ItemDetails.GetListOfRevisonsForItem("", itemCode);
                foreach (var item in revisions)
                {
                    itemTypeComboBox.ValidValues.Add(item.Key, item.Value);
                }

                string statusDescription = "";
                userDataSources.Item("RevCodeDsc").ValueEx = ItemDetails.GetDefaultRevisionForItem("", itemCode, out statusDescription);
            }
            catch (Exception)
            {
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Only a selection in the revision combo refills the matrix; other combo selections are
        /// ignored.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "RevCodeCmb")
                {
                    ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens the revision master data form when the revision link button is pressed. The
        /// revision document is looked up by item code only. Nothing opens when no item is chosen,
        /// the lookup fails or the found code is empty.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "RevCodeLnk")
            {
                var userDataSources = itemEvent.CurrentForm.DataSources.UserDataSources;
                try
                {
                    string itemCode = userDataSources.Item("ItmCodeDsc").ValueEx;
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        IItemDetails itemDetails = UdoFactoryClass.CreateDocument("", ObjectTypes.pfURevision);
                        if (itemDetails.GetByItemCode(itemCode))
                        {
                            if (!string.IsNullOrEmpty(itemDetails.Code))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code,
                                    ObjectTypes.pfURevision);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                }
            }
        }

        /// <summary>
        /// Pressing any filter check box refills the matrix; the form COM object is released
        /// afterwards whatever happened.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (ItemsTestProtocolsForm.Controls.CheckBoxes.ToList().Contains(itemEvent.ItemUID))
                {
                    ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Double-clicking a filter check box copies its value to all the filter check boxes.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (ItemsTestProtocolsForm.Controls.CheckBoxes.ToList().Contains(itemEvent.ItemUID))
                {
                    SetCheckTransactionBoxes(form, itemEvent.ItemUID);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles link columns of the TstProtMtx matrix only, one case for the revision column and
        /// one for the test protocol column.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("TstProtMtx"))
            {
                var colUID = itemEvent.ColUID;
                switch (colUID)
                {
                    case "U_RevCode":
                        try
                        {
                            // Stops the default link navigation before the lookup, so no default
                            // form opens even when the lookup fails.
                            SetBubbleEvent(false);
                            int row = itemEvent.Row;
                            DataTable DataTable = itemEvent.CurrentForm.DataSources.DataTables.Item(
                                "TestProtocolsDataTable");
                            string colName = "U_ItemCode";
                            // Reads the item code from the clicked row of the data table, not the
                            // revision value shown in the link column.
                            object itemCode = DataTable.GetValue(colName, row);
                            if (!string.IsNullOrEmpty(itemCode.ToString()))
                            {
                                IItemDetails itemDetails =
                                    UdoFactoryClass.CreateDocument("", ObjectTypes.pfURevision);
                                if (itemDetails.GetByItemCode(itemCode.ToString()))
                                {
                                    if (!string.IsNullOrEmpty(itemDetails.Code))
                                    {
                                        FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetails.Code,
                                            ObjectTypes.pfURevision);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }

                        break;
                    case "U_TestPrclCode":
                        try
                        {
                            SetBubbleEvent(false);
                            colUID = itemEvent.ColUID;
                            int row = itemEvent.Row;
                            var testProtocolCode = itemEvent.CurrentForm.DataSources.DataTables
                                .Item("TestProtocolsDataTable").GetValue(colUID, row);
                            // Finds the Code of the @DORBEFEN_OTCL row whose U_TestPrclCode equals
                            // the clicked value. The test protocol form opens only when a code is
                            // found.
                            var id = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code",
                                "U_TestPrclCode",
                                testProtocolCode);
                            if (!string.IsNullOrEmpty(id))
                                FormOpener.OpenMasterDataForm("DORBEFEN_51", id,
                                    ObjectTypes.pfUTestProtocol);
                        }
                        catch (Exception)
                        {
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Reads the value held by the double-clicked check box and writes it into every check box
        /// data source. It then refills the matrix once. For example, double-clicking a box whose
        /// source holds "Y" sets all the boxes to "Y".
        /// </summary>
        private void SetCheckTransactionBoxes(Form form, string itemUID)
        {
            form.Freeze(true);
            var userDataSources = form.DataSources.UserDataSources;
            try
            {
                // DataBind.Alias names the user data source bound to the clicked check box, so the
                // value is read from the data source and not from the control.
                string value = userDataSources.Item((form.Items.Item(itemUID).Specific as CheckBox).DataBind.Alias).ValueEx;
                foreach (string checkBoxId in ItemsTestProtocolsForm.DataSources.CheckBoxes.ToList())
                {
                    userDataSources.Item(checkBoxId).ValueEx = value;
                }

                ItemsTestProtocolsForm.FillTestProtocolsMatrix(form);
            }
            catch (Exception)
            {
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                form.Freeze(false);
            }
        }
    }
}
