/*
 * Handles form load for form type "63", extending the form once and then setting up its controls
 * on every load. On load the form is frozen and probed for the "U_InspDays" user data source. If
 * that lookup fails, the form is treated as not yet extended: items are added and the batch
 * traceability and item group fields are bound. SetControls and SetCostingControls then run, and
 * any error is reported to the user.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.BOM;
using CylaLia.ProcessForce.API.Core.Locks;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.Tools.FormUpdater;
using CylaLia.ProcessForce.UI.Events.SAP.ItemGroup;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = itemEvent.CurrentForm;
            if (frm == null)
                return;
            try
            {
                // Redraw stays suspended during the bulk changes; the finally block unfreezes the
                // form even when setup throws.
                frm.Freeze(true);
                try
                {
                    // Item throws when the data source is absent, so the catch branch runs only
                    // when the form lacks this field; otherwise extension and binding are skipped.
                    UserDataSource uds = frm.DataSources.UserDataSources.Item("U_InspDays");
                }
                catch
                {
                    // The updater runs before any binding so that the controls the bindings attach
                    // to exist first.
                    new ItemGroupFormUpdater().UpdateForm(frm, "63");

                    // The pane is set to 1 before binding the batch traceability header fields to
                    // table OITB.
                    frm.PaneLevel = 1;
                    BatchTreacebilityBindingHelper.InitUDS(frm);
                    BatchTreacebilityBindingHelper.Bind(BatchTreacebilityBindingHelper.BindingType.Header, "OITB", frm);
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.Header, "OITB", frm);
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.Header, "OITB", frm);
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.Header, "OITB", frm);
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.Header, "OITB", frm);

                    ItemGroupTools.InitUDS(frm);
                    ItemGroupTools.BindUDS("", frm);
                }
                // These calls run on every load, whether or not the form was just extended.
                SetControls(frm);
                SetCostingControls(frm);
            }
            catch (Exception ex)
            {
                // Any failure is registered and shown to the user rather than propagated out of
                // the event.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(
                         ex.Message
                        , true, ex);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        private void SetCostingControls(Form frm)
        {
            Items items = frm.Items;
            Item comboTypeCtrl = items.Item("DCDTypeCmb");
            Item comboPriceListCtrl = items.Item("DCDPLIdCmb");
            ComboBox comboType = comboTypeCtrl.Specific as ComboBox;
            ComboBox comboPriceList = comboPriceListCtrl.Specific as ComboBox;
            // Kept in a local variable so the finally block can release this COM object.
            ValidValues validValues = comboPriceList.ValidValues;
            try
            {
                comboType.ExpandType = BoExpandType.et_DescriptionOnly;
                comboPriceList.ExpandType = BoExpandType.et_DescriptionOnly;
                // Removing index 0 until Count reaches 0 empties the list, so repeated loads do
                // not stack entries; three existing values take three removals.
                while (validValues.Count != 0)
                    validValues.Remove(0, BoSearchKey.psk_Index);

                List<PriceList> priceLists = ItemCostingTools.GetPriceList();
                // The list is built in a fixed order: a not-selected placeholder, one entry per
                // price list keyed by its Id as text (Id 2 becomes "2"), then "PP" and "EP".
                validValues.Add("", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_PriceListNotSelected"));
                foreach(PriceList priceList in priceLists)
                {
                    validValues.Add(priceList.Id.ToString(), priceList.Name);
                }
                validValues.Add("PP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastPurchasePrice"));
                validValues.Add("EP", Translation.GetTranslatedMessage("DORBEFEN_ItemCosting_LastEvaluatedPrice"));
            }
            finally
            {
                // Each COM object obtained in this method is released here, even if filling the
                // list fails.
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(comboTypeCtrl);
                Memory.ReleaseComObject(comboType);
                Memory.ReleaseComObject(comboPriceListCtrl);
                Memory.ReleaseComObject(comboPriceList);
                Memory.ReleaseComObject(validValues);
            }
        }
    }
}
