/*
 * Event handling for the manufacturing order form, in three parts. One part gathers the test
 * protocol template codes for an item and revision. Another fills the "OperOverlay" data table
 * with the routing operations that come before the clicked row and opens a shared single-selection
 * data selector on it. The third runs before form data loads and resets cached relation data that
 * is keyed by the order's DocEntry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.ExceptionServices;
using CylaLia.Core;
using CylaLia.Core.ApplicationOptions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Messages;
using CylaLia.Core.Service.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ThreadedEvents;
using CylaLia.Core.UI.ItemCollection;
using CylaLia.Core.UI.Service;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries.MachineRuns;
using CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.UI.FormsData.DataForms.ManufacturingOrder.Operations;
using CylaLia.Core.Logging;
using CylaLia.Core.Logging.Enums;
using CylaLia.Core.Service.Service;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.FormsData.DataForms.ManufacturingOrder.Validators;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrderRelations;
using SAPbouiCOM;
using LogLevel = CylaLia.Core.Logging.Enums.LogLevel;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.ChangeStatus;
using CylaLia.Core.UI.Events.Workaround;
using CylaLia.ProcessForce.UI.Events.Custom.OperationBalance;
using CylaLia.ProcessForce.UI.Forms.Custom.ProcessItemLoadingFromRemark;
using CylaLia.ProcessForce.UI.FormsData.DataForms.ManufacturingOrder.RoutingOperations;
using CylaLia.ProcessForce.UI.Helpers;
using Feature = CylaLia.ProcessForce.API.Core.Feature;
using SystemForms = System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns an empty list when itemCode is empty. When revCode is empty, the item's default
        /// revision is looked up first. The template query is then run for the item and revision at
        /// the company date, and each row's "Code" value is collected in query order.
        /// </summary>
        private List<string> GetTestProtocols(string itemCode, string revCode)
        {
            List<string> retValue = new List<string>();
            if (string.IsNullOrEmpty(itemCode)) return retValue;
            DateTime CompanyDate = ConnectionHolder.GetCompanyDate();
            if (string.IsNullOrEmpty(revCode))
            {
                using (var revDr = ItemDetailsQueries.GetDefaultRevision(string.Empty,itemCode))
                {
                    // The resolved revision replaces the empty argument, so the template query
                    // below always receives a revision value.
                    revCode = revDr.Fields.Item(0).Value;
                }
            }
            using (var dr = QualityControlQueries.GetTestProtocolTemplatesCodesItemCodeForRetestForMOR(string.Empty, CompanyDate, itemCode, revCode))
            {
                // Reads forward until EoF. A query with no rows leaves the list empty.
                while (!dr.EoF)
                {
                    retValue.Add(dr.Fields.Item("Code").Value);
                    dr.MoveNext();
                }
            }
            return retValue;
        }

        /// <summary>
        /// Rebuilds the "OperOverlay" table from the order as currently loaded on the form, then
        /// hands that table to the data selector.
        /// </summary>
        private void OpenOperationOverlayCFL(CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The form stays frozen while the table is rebuilt. The finally block unfreezes it
                // even if loading or a query throws.
                form.Freeze(true);
                var mor =
                    (IManufacturingOrder) UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.ManufacturingOrder);
                (mor as UIUDOBean).LoadFromForm(form, "Operation");
                var cfldataTable = form.DataSources.DataTables.Item("OperOverlay");
                // Clearing first stops rows from an earlier opening of the selector from piling
                // up.
                cfldataTable.Rows.Clear();
                // itemEvent.Row is treated as one-based, so clicking matrix row 3 selects routing
                // line index 2, and its sequence becomes the cutoff.
                mor.RoutingOperations.SetCurrentLine(itemEvent.Row - 1);
                var curseq = mor.RoutingOperations.U_OprSequence;
                cfldataTable.Rows.Add();
                cfldataTable.SetValue("U_LineNum", cfldataTable.Rows.Count - 1, 0);
                cfldataTable.SetValue("U_OprCode", cfldataTable.Rows.Count - 1, "");
                cfldataTable.SetValue("U_OprSequence", cfldataTable.Rows.Count - 1, 0);
                cfldataTable.SetValue("U_OprName", cfldataTable.Rows.Count - 1, "");

                // Only operations with a lower sequence and a non-empty code are listed. With
                // curseq 30 and sequences 10, 20, 30 and 40, only 10 and 20 appear.
                foreach (var oper in mor.RoutingOperations.Where(p =>p.U_OprSequence<curseq && !string.IsNullOrEmpty(p.U_OprCode)))
                {
                    cfldataTable.Rows.Add();
                    cfldataTable.SetValue("U_LineNum", cfldataTable.Rows.Count - 1, oper.U_LineNum);
                    cfldataTable.SetValue("U_OprCode", cfldataTable.Rows.Count - 1, oper.U_OprCode);
                    cfldataTable.SetValue("U_OprSequence", cfldataTable.Rows.Count - 1, oper.U_OprSequence);
                    // Each operation's name is looked up separately in @DORBEFEN_OOPR by its code,
                    // which runs one query per listed operation.
                    cfldataTable.SetValue("U_OprName", cfldataTable.Rows.Count - 1, QueryManager.ExecuteSimpleQuery<string>(string.Empty,"@DORBEFEN_OOPR","U_OprName","U_OprCode",oper.U_OprCode));
                }
                if (cfldataTable.Rows.Count > 0)
                {
                    // The selector is configured through static properties, so all of them must be
                    // set before OpenForm is called. The entries in GridVisibles and GridCaptions
                    // follow the table's column order, which leaves U_LineNum hidden.
                    DataSelectorForm.FormUid = itemEvent.FormUID;
                    DataSelectorForm.DataTable = cfldataTable;
                    DataSelectorForm.MultipleSelection = false;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_CFL_Title");
                    DataSelectorForm.GridVisibles = new bool[]
                    {
                        true,
                        true,
                        true,
                        false
                    };
                    DataSelectorForm.GridCaptions = new string[]
                    {
                        Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRC"),
                        Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRN"),
                        Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAY_OPRS"),
                        "U_LineNum"
                    };
                    DataSelectorForm.OpenForm("OperOverlay",
                        itemEvent, true);
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Loads the order from the form only to read its DocEntry, and acts only when DocEntry is
        /// above zero. The cache key is "MOR" plus the DocEntry, so DocEntry 125 gives "MOR125".
        /// </summary>
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var morElement = (IManufacturingOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
            ((UIUDOBean)morElement).LoadFromForm(itemEvent.CurrentForm);
            // If a "relationModel" resource exists, all data under the order's key is cleared.
            if (morElement.DocEntry > 0 && FormDataHolder.GetResource($"MOR{morElement.DocEntry}", "relationModel") != null) FormDataHolder.Clear($"MOR{morElement.DocEntry}");
            // If a "TempData" resource exists, it is replaced with an empty relation list rather
            // than removed.
            if (morElement.DocEntry > 0 && FormDataHolder.GetResource($"MOR{morElement.DocEntry}", "TempData") != null) FormDataHolder.SetResource($"MOR{morElement.DocEntry}", "TempData", new List<ManufacturingOrderRelationUIModel>());
        }

    }
}
