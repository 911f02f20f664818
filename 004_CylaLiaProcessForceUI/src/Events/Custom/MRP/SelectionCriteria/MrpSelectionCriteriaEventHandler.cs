/*
 * Drives a selection-criteria form in the SAP Business One UI API (SAPbouiCOM). The form's user
 * data sources act as shared state between the handlers. Picking an order type shows or hides the
 * vendor filter controls. Choose-from-list picks write item or vendor codes into the data sources.
 * Pressing item "1" reads all eight criteria into a dictionary and hands them to
 * OrderRecommendationDataTransferer, which either yields no rows, so a status message is shown and
 * the press is cancelled, or fills a newly loaded recommendation form. Every COM object fetched is
 * released in its own finally block, innermost first, so an exception midway still frees
 * everything obtained so far.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.SelectionCriteria
{
   [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MrpSelCrt")]
    class MrpSelectionCriteriaEventHandler:CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public MrpSelectionCriteriaEventHandler() : base()
        {
        }


        /// <summary>
        /// Reacts only to the "OrdTypeCmb" combo. It reads the bound "OrderType" user data source
        /// rather than the combo itself, so the choice has already been written there by the time
        /// this after-event runs.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "OrdTypeCmb")
            {
                var Form = itemEvent.CurrentForm;
                try
                {
                    var dSource = Form.DataSources;
                    try
                    {
                        var userDatasources = dSource.UserDataSources;
                        try
                        {
                            var oType = userDatasources.Item("OrderType");
                            try
                            {
                                // Vendor controls are visible for every order type except the two
                                // listed. For example, "DORBEFEN_ManufacOrd" gives false and hides
                                // them, while any other value, including an empty one, gives true.
                                var visible = oType.ValueEx != "DORBEFEN_ManufacOrd" && oType.ValueEx != "1250000001";
                                SetControls(Form,visible);
                            }
                            finally
                            {
                                // Releases happen in reverse order of acquisition: the data
                                // source, then the collection, then DataSources, then the form.
                                Memory.ReleaseComObject(oType);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDatasources);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dSource);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(Form);
                }
            }
        }

        /// <summary>
        /// Applies one visibility flag to the eight vendor-filter items: labels, the from/to text
        /// boxes and the group combo. All eight are looked up before any is changed. If a lookup
        /// throws, no visibility changes at all, and the items already fetched are still released.
        /// </summary>
        private void SetControls(SAPbouiCOM.Form form, bool visible)
        {
            var items = form.Items;
            try
            {
                var lbl1 = items.Item("VendorsLbl");
                try
                {
                    var lbl2 = items.Item("VenCodeLbl");
                    try
                    {
                        var lbl3 = items.Item("VenFromLbl");
                        try
                        {
                            var tbx1 = items.Item("VenFromTbx");
                            try
                            {
                                var lbl4 = items.Item("VenToLbl");
                                try
                                {
                                    var tbx2 = items.Item("VenToTbx");
                                    try
                                    {
                                        var lbl5 = items.Item("VenGrpLbl");
                                        try
                                        {
                                            var cmb = items.Item("VenGrpCmb");
                                            try
                                            {
                                                // The assignments run only in the innermost block,
                                                // after every lookup has succeeded, which keeps the
                                                // group all-or-nothing.
                                                lbl1.Visible = visible;
                                                lbl2.Visible = visible;
                                                lbl3.Visible = visible;
                                                tbx1.Visible = visible;
                                                lbl4.Visible = visible;
                                                tbx2.Visible = visible;
                                                lbl5.Visible = visible;
                                                cmb.Visible = visible;
                                            }
                                            finally
                                            {
                                                Memory.ReleaseComObject(cmb);
                                            }
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(lbl5);
                                        }
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(tbx2);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(lbl4);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(tbx1);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(lbl3);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(lbl2);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(lbl1);
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Copies the code picked in a choose-from-list into the matching user data source. It does
        /// not check ItemUID; the ChooseFromListUID alone decides which of the four targets is
        /// written.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                try
                {
                    var cflDataTable = cflEvent.SelectedObjects;
                    try
                    {
                        // SelectedObjects can be null, for example when the list closes without a
                        // pick; in that case nothing is written.
                        if (cflDataTable != null)
                        {
                            var selectedRows = cflDataTable.Rows;
                            try
                            {
                                // Only row 0 is read, so if several rows were selected, only the
                                // first code is kept.
                                if (selectedRows.Count > 0)
                                {
                                    var result = "";
                                    // An unknown list UID matches no case and leaves every data
                                    // source unchanged.
                                    switch (cflEvent.ChooseFromListUID)
                                    {
                                        case "CFL_ItemFrom":
                                            // TrimEnd strips trailing whitespace from the returned
                                            // value, so a code like "A100  " is stored as "A100".
                                            result = cflDataTable.GetValue("ItemCode", 0).ToString().TrimEnd();
                                            SetUserDataSource(Form, "ItemFrom", result);
                                            break;
                                        case "CFL_ItemTo":
                                            result = cflDataTable.GetValue("ItemCode", 0).ToString().TrimEnd();
                                            SetUserDataSource(Form, "ItemTo", result);
                                            break;
                                        case "CFL_VendorFrom":
                                            // Vendor lists return business partners, so the
                                            // "CardCode" column is read instead of "ItemCode".
                                            result = cflDataTable.GetValue("CardCode", 0).ToString().TrimEnd();
                                            SetUserDataSource(Form, "VendorFrom", result);
                                            break;
                                        case "CFL_VendorTo":
                                            result = cflDataTable.GetValue("CardCode", 0).ToString().TrimEnd();
                                            SetUserDataSource(Form, "VendorTo", result);
                                            break;
                                    }
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(selectedRows);
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cflDataTable);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(cflEvent);
                }
            }
            finally
            {
                Memory.ReleaseComObject(Form);
            }
        }

        /// <summary>
        /// Before-event for the press of item "1". Because it runs before the default action, it
        /// can still stop the press through SetBubbleEvent(false).
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.ItemUID == "1")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The criteria are copied into plain strings here, so the rest of the method
                    // does not hold any user data source objects.
                    var conditions = GetConditions(form);
                    // An empty Scenario returns at once. No recommendations are fetched and
                    // SetBubbleEvent is not called.
                    if (string.IsNullOrEmpty(conditions["Scenario"]))
                        return;
                    var generator = new OrderRecommendationDataTransferer();
                    // The whole dictionary is passed, so the transferer receives all eight
                    // criteria, including those of hidden vendor controls.
                    var recommendations = generator.GetRecommendations(conditions);
                    // Only an empty result cancels the press; when there are recommendations, the
                    // event is left to continue.
                    if (recommendations.Count == 0)
                    {
                        this.SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_Mrp25_ThereAreNoRecommendationsThatMatchesGivenCriteria");
                        return;
                    }
                    // The target form is loaded only after recommendations exist. The same
                    // generator instance then fills it with both the criteria and the rows it
                    // returned.
                    var targetForm = FormDispatcher.Dispatch("OrderRecommendationFormInitValue").LoadForm();
                    generator.TransferData(targetForm, conditions, recommendations);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Returns true only when the event's form type is "DORBEFEN_MrpSelCrt"; events from every
        /// other form give false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MrpSelCrt";
        }

        /// <summary>
        /// Writes one string into the user data source named udsId through ValueEx. It is shared by
        /// the four choose-from-list cases, and each call fetches and releases its own three COM
        /// objects.
        /// </summary>
        private void SetUserDataSource(SAPbouiCOM.Form form, string udsId, string value)
        {
            var dSource = form.DataSources;
            try
            {
                var userDatasources = dSource.UserDataSources;
                try
                {
                    var userDatasource = userDatasources.Item(udsId);
                    try
                    {
                        userDatasource.ValueEx = value;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDatasource);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDatasources);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dSource);
            }
        }

        /// <summary>
        /// Reads the eight criteria data sources and returns them keyed by their own IDs, which are
        /// the keys OnItemPressedBefore and the transferer use. If any ID is missing and the lookup
        /// throws, the objects already fetched are still released.
        /// </summary>
        private Dictionary<string, string> GetConditions(SAPbouiCOM.Form form)
        {
            var dSource = form.DataSources;
            try
            {
                var userDatasources = dSource.UserDataSources;
                try
                {
                    var orderType = userDatasources.Item("OrderType");
                    try
                    {
                        var scenario = userDatasources.Item("Scenario");
                        try
                        {
                            var itemFrom = userDatasources.Item("ItemFrom");
                            try
                            {
                                var itemTo = userDatasources.Item("ItemTo");
                                try
                                {
                                    var itemGrp = userDatasources.Item("ItemGrp");
                                    try
                                    {
                                        var vendorFrom = userDatasources.Item("VendorFrom");
                                        try
                                        {
                                            var vendorTo = userDatasources.Item("VendorTo");
                                            try
                                            {
                                                var vendorGrp = userDatasources.Item("VendorGrp");
                                                try
                                                {
                                                    // The return expression, including every ValueEx
                                                    // read, is evaluated before the finally blocks run,
                                                    // so the values are captured before any data source
                                                    // is released. The constructor argument is only an
                                                    // initial capacity, and the dictionary grows to hold
                                                    // all eight entries.
                                                    return new Dictionary<string, string>(1) {
                                                                    {"OrderType", orderType.ValueEx},
                                                                    {"Scenario", scenario.ValueEx},
                                                                    {"ItemFrom", itemFrom.ValueEx},
                                                                    {"ItemTo", itemTo.ValueEx},
                                                                    {"ItemGrp", itemGrp.ValueEx},
                                                                    {"VendorFrom", vendorFrom.ValueEx},
                                                                    {"VendorTo", vendorTo.ValueEx},
                                                                    {"VendorGrp", vendorGrp.ValueEx}
                                                                };
                                                }
                                                finally
                                                {
                                                    Memory.ReleaseComObject(vendorGrp);
                                                }
                                            }
                                            finally
                                            {
                                                Memory.ReleaseComObject(vendorTo);
                                            }
                                        }
                                        finally
                                        {
                                            Memory.ReleaseComObject(vendorFrom);
                                        }
                                    }
                                    finally
                                    {
                                        Memory.ReleaseComObject(itemGrp);
                                    }
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(itemTo);
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(itemFrom);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(scenario);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(orderType);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDatasources);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dSource);
            }
        }
    }
}
