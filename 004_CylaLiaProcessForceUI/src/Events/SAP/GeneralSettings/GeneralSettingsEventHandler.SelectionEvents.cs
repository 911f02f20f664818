/*
 * Fills and configures controls of the general settings form and reacts to the user's choices on
 * it. Setup methods load the price list and activity type combo boxes from OPLN and OCLT, place
 * the cost accounting dimension controls below the scrap warehouse controls, and make the batch
 * and expiry template fields editable or read only. The event overrides toggle dependent fields
 * when certain combo values change and write the query picked in the custom data selector back
 * into user data sources. They also either replace the "IC" choose-from-list with that selector or
 * narrow the item list for "CFL_MrpDumbHItemCode". Most methods release the COM objects they take
 * from the form through Memory.ReleaseComObject, mostly inside finally blocks.
 */
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events_Common;
using CylaLia.ProcessForce.UI.Events_SAP;
using CylaLia.ProcessForce.UI.Forms_Ctrl;
using CylaLia.ProcessForce.UI.Forms_Ctrl.Custom;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Recordsets;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.SAP.Managers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Extensions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Models.GeneralSettings;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    internal partial class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Loads the price list combo: a first entry with key "0" and an empty description, then
        /// one entry per OPLN row keyed by ListNum and described by ListName.
        /// </summary>
        private void FillPriceLists(SAPbouiCOM.Form form)
        {
            ComboBox cmbPriceList = (ComboBox)form.Items.Item("IPRcC").Specific;

            var qm = new QueryManager();
            qm.SimpleTableName = "OPLN";
            qm.SetSimpleResultFields(new string[] { "ListNum", "ListName" });
            cmbPriceList.ValidValues.Add("0", "");
            // The empty parameter string runs the simple query built from SimpleTableName and the
            // result fields set above; Fields.Item(0) and Item(1) below follow that field order.
            using (var rs = qm.ExecuteSimpleParameters(""))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    cmbPriceList.ValidValues.Add(rs.Fields.Item(0).Value.ToString(), rs.Fields.Item(1).Value);
                    // Without MoveNext every pass would read the first row again, filling the
                    // combo with RecordCount copies of it.
                    rs.MoveNext();
                }
            }
        }

        /// <summary>
        /// Loads the activity type combo from OCLT, keyed by Code and showing Name; unlike the
        /// price list combo it gets no blank first entry.
        /// </summary>
        private void SetActivityTypes(SAPbouiCOM.Form form)
        {
            var frmItems = form.Items;
            var productionDocumentActivityTypeItem = frmItems.Item("PDCacT");
            var productionDocumentActivityTypeComboBox = productionDocumentActivityTypeItem.Specific as SAPbouiCOM.ComboBox;
            
            var qm = new QueryManager();
            qm.SimpleTableName = "OCLT";
            qm.SetSimpleResultFields(new string[] { "Code", "Name" });
            using (var rs = qm.ExecuteSimpleParameters(string.Empty)) {
                for (int i = 0; i < rs.RecordCount; i++) {
                    productionDocumentActivityTypeComboBox.ValidValues.Add(rs.Fields.Item("Code").Value.ToString(), rs.Fields.Item("Name").Value);
                    rs.MoveNext();
                }
            }

            Memory.ReleaseComObject(productionDocumentActivityTypeComboBox, productionDocumentActivityTypeItem, frmItems);
        }

        /// <summary>
        /// Places the cost accounting dimension label and combo relative to the scrap warehouse
        /// controls. For example, a scrap warehouse label with Top 100 and Height 14 gives a top of
        /// 100 + 14 × 4 = 156 for both new controls.
        /// </summary>
        private void SetCostAccountingControls(SAPbouiCOM.Form form)
        {
            #region UI Elements
            var frmItems = form.Items;
            Item caDimIDLabelItem = frmItems.Item("CADimIdLbl");
            Item caDimIdComboBoxItem = frmItems.Item("CADimIdCmb");
            SAPbouiCOM.ComboBox caDimIdComboBoxSpecific = caDimIdComboBoxItem.Specific as SAPbouiCOM.ComboBox;

            Item scrapWarehouseCodeItem = frmItems.Item("540002047");
            Item scrapWarehouseCmbItem = frmItems.Item("540002049");
            #endregion

            try {
                int scrapWarehouseCodeItemHeight = scrapWarehouseCodeItem.Height;
                int topToSet = scrapWarehouseCodeItem.Top + scrapWarehouseCodeItemHeight * 4;
                int leftToSet = scrapWarehouseCodeItem.Left;
                caDimIDLabelItem.Top = topToSet;
                caDimIDLabelItem.Height = scrapWarehouseCodeItemHeight;
                caDimIDLabelItem.Left = leftToSet;
                caDimIdComboBoxItem.Top = topToSet;
                caDimIdComboBoxItem.Height = scrapWarehouseCmbItem.Height;
                // The combo starts 100 units right of the label's right edge, e.g. label Left 10
                // and Width 120 give 230.
                caDimIdComboBoxItem.Left = caDimIDLabelItem.Left + caDimIDLabelItem.Width + 100;
                caDimIdComboBoxSpecific.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

            }
            finally {
                Memory.ReleaseComObject(scrapWarehouseCmbItem);
                Memory.ReleaseComObject(scrapWarehouseCodeItem);
                Memory.ReleaseComObject(caDimIdComboBoxSpecific);
                Memory.ReleaseComObject(caDimIdComboBoxItem);
                Memory.ReleaseComObject(caDimIDLabelItem);
                Memory.ReleaseComObject(frmItems);
            }
        }

        /// <summary>
        /// The batch creation combo is editable in all form modes (-1) only when settings["BCStat"]
        /// equals "Y"; a missing key throws when the dictionary is read.
        /// </summary>
        private void CreateBatchOnMorCloseVisibility(SAPbouiCOM.Form form, Dictionary<string, dynamic> settings)
        {
            var createBatchOnCloseItem = form.Items.Item("BCrtecom");
            createBatchOnCloseItem.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, settings["BCStat"] == "Y" ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
            (createBatchOnCloseItem.Specific as SAPbouiCOM.ComboBox).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
        }

        /// <summary>
        /// Sets the expiry template field's editability from the current U_ExpTyp value: editable
        /// only when the trimmed value is "Q", ignoring case. Unlike the combo handler below, it
        /// leaves U_ExpTmpl unchanged.
        /// </summary>
        private void ExpiryTemplateTextVisibility(SAPbouiCOM.Form form)
        {

            var datasource = form.DataSources;
            var userDs = datasource.UserDataSources;
            string queryParam = userDs.Item("U_ExpTyp").Value.Trim();
            try {
                (form.Items.Item("ExpEval").Specific as SAPbouiCOM.ComboBox).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                if (!queryParam.Equals("Q", StringComparison.InvariantCultureIgnoreCase))
                {
                    form.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);

                }
                else
                {
                    form.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                }
            }
            finally {
                Memory.ReleaseComObject(userDs);
                Memory.ReleaseComObject(datasource);
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Dispatches on the combo's item UID; any other item is ignored.
            if (itemEvent.ItemUID == "ExpEval")
            {
                // Only a real change of the expiry evaluation value updates the template field.
                if (itemEvent.ItemChanged)
                {

                    var datasource = itemEvent.CurrentForm.DataSources;
                    var userDs = datasource.UserDataSources;
                    string queryParam = userDs.Item("U_ExpTyp").Value.Trim();
                    try {
                        // Freeze is undone in the finally block, so the early return below still
                        // unfreezes the form.
                        itemEvent.CurrentForm.Freeze(true);
                        if (!queryParam.Equals("Q", StringComparison.InvariantCultureIgnoreCase)) {
                            // When the type is not "Q" the stored template is cleared before the
                            // field is locked, so no stale template is kept.
                            userDs.Item("U_ExpTmpl").Value = String.Empty;
                            itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                            return;
                        }
                        itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    }
                    finally {
                        itemEvent.CurrentForm.Freeze(false);
                        Memory.ReleaseComObject(userDs);
                        Memory.ReleaseComObject(datasource);
                    }
                }
            }
            else if (itemEvent.ItemUID == "DCDTypeCmb")
            {
                // Unlike the expiry branch, this runs on every selection, whether or not the value
                // changed. The list combo is editable only when the DCDType value is "PL" or "PN";
                // for any other value its selection is cleared with Select("") before it is
                // locked.
                var openForm = itemEvent.CurrentForm;
                var datasource = openForm.DataSources;
                var userDs = datasource.UserDataSources;
                var dcdValueDS = userDs.Item("DCDType");
                var frms = openForm.Items;
                var defaultConsumptioProcessForceListItem = frms.Item("DCDPLCmb");
                var defaultConsumptioProcessForceListComboBox = defaultConsumptioProcessForceListItem.Specific as SAPbouiCOM.ComboBox;
                try
                {
                    openForm.Freeze(true);
                    string valueEx = dcdValueDS.ValueEx;
                    if (valueEx == "PL" || valueEx == "PN")
                    {
                        defaultConsumptioProcessForceListItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    }
                    else
                    {
                        defaultConsumptioProcessForceListComboBox.Select("");
                        defaultConsumptioProcessForceListItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    }
                }
                finally
                {
                    openForm.Freeze(false);
                    Memory.ReleaseComObject(defaultConsumptioProcessForceListComboBox);
                    Memory.ReleaseComObject(defaultConsumptioProcessForceListItem);
                    Memory.ReleaseComObject(frms);
                    Memory.ReleaseComObject(dcdValueDS);
                    Memory.ReleaseComObject(userDs);
                    Memory.ReleaseComObject(datasource);
                    // The form object itself is released here too, after all objects taken from
                    // it.
                    Memory.ReleaseComObject(openForm);
                }
            }
        }

        /// <summary>
        /// Handles the result of the custom query selector only when the master form type is "138".
        /// A null Values collection is ignored. An empty one means the selection was cleared:
        /// U_TlstId becomes "-1" and TlstId becomes "". Otherwise the first entry's IntrnalKey and
        /// QName are used, which are columns of the query set up for the "IC" list.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs.MasterFormTypeEx == "138")
            {
                if (evargs.Values != null)
                {
                    bool empty = false;
                    if (evargs.Values.Count == 0)
                    {
                        empty = true;
                    }
                    try
                    {
                        var frm = ConnectionHolder.Application.Forms.Item(evargs.MasterFormUID);
                        string value;
                        string qName;
                        // Moving from OK mode to update mode lets the new query choice be saved;
                        // other modes are kept.
                        if (frm.Mode == BoFormMode.fm_OK_MODE)
                            frm.Mode = BoFormMode.fm_UPDATE_MODE;
                        if (empty)
                        {
                            value = "-1";
                            qName = "";
                        }
                        else
                        {
                            value = evargs.Values.First().Value["IntrnalKey"].ToString();
                            qName = (string)evargs.Values.First().Value["QName"];
                        }
                        var datasource = frm.DataSources;
                        var userDs = datasource.UserDataSources;
                        var tStId = userDs.Item("U_TlstId");
                        var tStName = userDs.Item("TlstId");
                        tStId.Value = value;
                        tStName.Value = qName;
                        // The form object fetched above is not released here, only the data source
                        // objects.
                        Memory.ReleaseComObject(tStId, tStName, userDs, datasource);
                    }
                    catch (Exception e)
                    {
                        // The rethrown exception keeps the original as its inner exception.
                        throw new Exception(e.Message, e);
                    }
                }
            }
        }

        /// <summary>
        /// Runs before a choose-from-list opens and handles two list UIDs; any other list opens
        /// without changes.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cfl = itemEvent.CFL_Event;
            if (cfl.ChooseFromListUID == "IC")
            {
                // The "IC" list is replaced by the shared DataSelectorForm, set up with a query
                // joining user queries (OUQR) to their categories (OQCN) and returning category,
                // query name and internal key.
                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_QueryList");
                DataSelectorForm.DataTable = "select \"CatName\",\"QName\", t0.\"IntrnalKey\" \r\n            " +
                    "from ouqr t0\r\n            inner\r\n            join OQCN t1 on t0.\"QCategory\" = t1.\"CategoryId\"";
                DataSelectorForm.MultipleSelection = false;
                DataSelectorForm.InfoMessage = string.Empty;
                DataSelectorForm.FormUid = FormUID;
                String[] captions = new String[] {Translation.GetTranslatedMessage("DORBEFEN_QRY_Categoty"),
                    Translation.GetTranslatedMessage("DORBEFEN_QRY_Name")};
                DataSelectorForm.GridCaptions = captions;
                // Only two captions are given because the third column, IntrnalKey, is hidden; its
                // value still reaches OnDataSelectionAfter.
                bool[] SortVisibles = new bool[] { true, true, false };
                DataSelectorForm.GridVisibles = SortVisibles;
                DataSelectorForm.OpenForm(cfl.ChooseFromListUID, itemEvent, true);
                // Cancelling the standard list leaves only the custom selector opened above on
                // screen.
                SetBubbleEvent(false);
            }
            else if (cfl.ChooseFromListUID == "CFL_MrpDumbHItemCode")
            {
                // For the item code list, builds a new condition set that replaces the list's
                // conditions each time it opens.
                var cflObj = itemEvent.CurrentForm.ChooseFromLists.Item(itemEvent.CFL_Event.ChooseFromListUID);
                var cflConditions = (Conditions)ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);
                // With continuous inventory ("ContInvnt" = "Y" in OADM), items are also limited to
                // EvalSystem "S".
                if (QueryManager.ExecuteSimpleQuery<string>("", "OADM", "ContInvnt") == "Y")
                {
                    SAPbouiCOM.Condition cond = cflConditions.Add();
                    cond.BracketOpenNum = 1;
                    cond.BracketCloseNum = 1;
                    cond.CompareFields = false;
                    cond.ComparedAlias = "";
                    cond.CondEndVal = "";
                    cond.CondVal = "S";
                    cond.Operation = BoConditionOperation.co_EQUAL;
                    cond.Alias = "EvalSystem";
                    cond.Relationship = BoConditionRelationship.cr_AND;
                }
                // Only InvntItem must be "Y"; every other flag in this list must be "N". So only
                // inventory items that are not sales, purchase, asset, batch, serial or phantom
                // items remain.
                var flags = new List<string> { "InvntItem", "SellItem", "PrchseItem", "AssetItem", "ManBtchNum", "ManSerNum", "Phantom" };
                foreach (var flag in flags)
                {
                    SAPbouiCOM.Condition cond = cflConditions.Add();
                    cond.BracketOpenNum = 1;
                    cond.BracketCloseNum = 1;
                    cond.CompareFields = false;
                    cond.ComparedAlias = "";
                    cond.CondEndVal = "";
                    cond.CondVal = flag == "InvntItem" ? "Y" : "N";
                    cond.Operation = BoConditionOperation.co_EQUAL;
                    cond.Alias = flag;
                    cond.Relationship = BoConditionRelationship.cr_AND;
                }
                // The last condition requires a default warehouse (DfltWH not null). It uses
                // cr_NONE because nothing follows it, while every earlier condition uses cr_AND to
                // join the next one.
                Condition conditionNoDefaultWarehouse = cflConditions.Add();
                conditionNoDefaultWarehouse.BracketOpenNum = 1;
                conditionNoDefaultWarehouse.BracketCloseNum = 1;
                conditionNoDefaultWarehouse.CompareFields = false;
                conditionNoDefaultWarehouse.ComparedAlias = "";
                conditionNoDefaultWarehouse.CondEndVal = "";
                conditionNoDefaultWarehouse.CondVal = "";
                conditionNoDefaultWarehouse.Operation = BoConditionOperation.co_NOT_NULL;
                conditionNoDefaultWarehouse.Alias = "DfltWH";
                conditionNoDefaultWarehouse.Relationship = BoConditionRelationship.cr_NONE;
                cflObj.SetConditions(cflConditions);
            }
        }
    }
}
