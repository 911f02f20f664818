/*
 * Handles combo box selections on the manufacturing order form before the change is applied. A
 * selection in combo "9" records the document status in previousStatus. An issueType selection in
 * the CoProducts or Scraps matrix stores the chosen cell value in comboValue; the changed flag
 * gates this and is cleared when the row or matrix differs from the last one seen. A pick in combo
 * "29" replaces the order's BOM code with the one for the chosen version, keeps the quantity,
 * reschedules released orders that aren't frozen and writes the result back to the form. These
 * fields are shared with the other parts of this partial class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Items;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using System.Data;
using CylaLia.Core.Authorization;
using CylaLia.Core.Authorization.AuthorizableObjects;
using CylaLia.Core.CrystalReports.DI;
using CylaLia.Core.DI.Database.UdoObjects;
using CylaLia.Core.Helpers;
using CylaLia.Core.SystemCore.SystemObjects;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Helpers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Actions;
using CylaLia.ProcessForce.API.Core.Connection;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Common;
using CylaLia.ProcessForce.API.Receipts;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Documents.ProgressReporting;
using CylaLia.ProcessForce.UI.Helpers.DI;
using CylaLia.ProcessForce.UI.Items;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.Connection;
using CylaLia.Core.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.FilterQueries.Fields;
using CylaLia.Core.UI.FilterQueries.Operators;
using CylaLia.Core.UI.FilterQueries.Value;
using CylaLia.ProcessForce.API.Core.Extensions;
using CylaLia.ProcessForce.API.SupportItems;
using CylaLia.ProcessForce.UI.Events.Items.Choosefromlist;
using CylaLia.ProcessForce.UI.Events.Items.Menu;
using CylaLia.ProcessForce.UI.Events.Items.ProgressReport;
using CylaLia.ProcessForce.UI.Events.ModalForms.PlannerMO;
using CylaLia.ProcessForce.UI.Events.UIEventHandler;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.MaxOutput;
using CylaLia.ProcessForce.UI.Forms.ModalForms;
using CylaLia.ProcessForce.UI.Helpers.NumberingSeries;
using CylaLia.ProcessForce.UI.Helpers.Reports;
using DataTable = System.Data.DataTable;
using CylaLia.Core.UI.FilterQueries;
using CylaLia.ProcessForce.API.Documents.Common.Extensions;
using CylaLia.ProcessForce.API.Documents.WODocument;
using CylaLia.ProcessForce.API.Enumerators.ForecastMaterial;
using CylaLia.ProcessForce.API.Enumerators.Report;
using CylaLia.ProcessForce.Infrastructure.Dependencies;
using CylaLia.ProcessForce.UI.Helpers.ChooseFromList;
using CylaLia.ProcessForce.UI.Helpers.Documents;
using CylaLia.Core.UI.ChoosefromList;
using CylaLia.ProcessForce.API.Core.BusinessObjects;
using CylaLia.ProcessForce.UI.Forms.Reporting.Planning.MOIssueSimulation;
using CylaLia.Core.CrystalReports;
using CylaLia.Core.DI.CrystalReports;
using CylaLia.Core.DocumentDesigner.FormControl;
using CylaLia.Core.UDO;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.CrossCutting.Solvers;
using CylaLia.ProcessForce.CapacityCalendarWPFIntegration;
using CylaLia.ProcessForce.ChooseLookUpDs;
using CylaLia.ProcessForce.UI.Events.FormsHandling.CostingForecast;
using CylaLia.ProcessForce.CrystalReports;
using CylaLia.Core.AddOns.ActionPanel;
using CylaLia.ProcessForce.API.CrossCutting.DelegateLogic;
using CylaLia.ProcessForce.API.CrossCutting.Managers;
using CylaLia.ProcessForce.API.Documents.DeliveryOrder;
using CylaLia.ProcessForce.API.Documents.WODocument.Common;
using CylaLia.ProcessForce.UI.Forms.ManufacturingOrders;
using CylaLia.ProcessForce.UI.Forms.PlannerMO;
using Menu = CylaLia.ProcessForce.UI.Items.Menu;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Extensions;
using System.ComponentModel;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs as a before-event, so the SetBubbleEvent(false) call in the catch block rejects the
        /// combo selection.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("9"))
            {
                SAPbouiCOM.Form f = itemEvent.CurrentForm;
                // A blank document is created through the factory and filled from the form, so the
                // captured status is what the form currently holds.
                IManufacturingOrder Documento = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                (Documento as UIUDOBean).LoadFromForm(f);
                // previousStatus keeps the status as it was before the new selection takes effect.
                previousStatus = Documento.U_Status;
            }
            
            // An event on any row other than rowNumber clears changed, so the value capture below
            // runs again for that row; rowNumber itself is not assigned in this method.
            if (rowNumber != itemEvent.Row)
            {
                changed = false;
            }
            if (itemEvent.ItemUID.Equals("CoProducts") || itemEvent.ItemUID.Equals("Scraps"))
            {
                if (itemEvent.ColUID.Equals("issueType"))
                {
                    var currentitemUID = itemEvent.ItemUID;
                    // On the first issueType selection previousItemUID is empty, so it only
                    // records the matrix and does not reset changed.
                    if (string.IsNullOrEmpty(previousItemUID))
                    {
                        previousItemUID = currentitemUID;
                    }
                    // Moving between the two matrices clears changed. For example, a selection in
                    // Scraps that follows one in CoProducts re-enables the capture.
                    if (!previousItemUID.Equals(currentitemUID))
                    {
                        previousItemUID = currentitemUID;
                        changed = false;
                    }

                    if (!changed)
                    {
                        var matrix = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;

                        // Selected is null when the cell has no value yet, and comboValue then
                        // keeps whatever it held before.
                        if (((SAPbouiCOM.ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Selected != null)
                        {
                            var comboValue = ((SAPbouiCOM.ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Selected.Value;
                            var comboDescription = ((SAPbouiCOM.ComboBox)GetMatrixCell(matrix, itemEvent.ColUID, itemEvent.Row)).Selected.Description;

                            // Because this runs on the before-event, the stored value is the
                            // cell's selection before the new choice is applied.
                            this.comboValue = comboValue;
                        }
                    }
                }
            }

            if (itemEvent.ItemUID.Equals("29")) // PF version
            {

                var Documento = CylaLia.ProcessForce.API.Core.Factory
                    .UdoFactoryClass.CreateDocument(String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                string currentBomCode = String.Empty;
                IManufacturingOrder previousDocument = null;
                bool formChanged = false;
                try
                {

                    // Item "11" holds the item code. The new version is read from the valid values
                    // at PopUpIndicator, the index of the entry being picked, because the combo's
                    // own selection has not changed yet.
                    var itemcode = ((SAPbouiCOM.EditText)this.form.Items.Item("11").Specific).Value;
                    var version= ((SAPbouiCOM.ComboBox)this.form.Items.Item("29").Specific).ValidValues.Item(itemEvent.PopUpIndicator).Value;
                    var bomCode = ItemUtils.Technology.GetBomCode(String.Empty, itemcode, version);
                    // Row 0 of the header data source holds the BOM code currently on the order.
                    // It is trimmed so that padding doesn't make equal codes compare as different.
                    currentBomCode = this.form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").GetValue("U_BOMCode", 0).Trim();
                    // Break if bom remains the same
                    if (bomCode == currentBomCode)
                        return;
                    (Documento as UIUDOBean).LoadFromForm(this.form);
                    // A second copy loaded from the same form is the snapshot used to restore the
                    // form if a later step throws.
                    previousDocument = CylaLia.ProcessForce.API.Core.Factory
                        .UdoFactoryClass.CreateDocument(String.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
                    (previousDocument as UIUDOBean).LoadFromForm(this.form);
                    // Status and quantity are read before U_BOMCode is assigned, and the check
                    // below compares against this saved quantity.
                    var wasReleased = Documento.U_Status == ManufacturingOrderStatus.Released;
                    var quantity = Documento.U_Quantity;
                    Documento.U_BOMCode = bomCode;
                    // If assigning the BOM code changed the quantity, the saved quantity is put
                    // back and the formulas are recalculated. For example, an order of 50 stays at
                    // 50 under the new BOM. The header and the four line sections are then pushed
                    // to the form.
                    if (Documento.U_Quantity != quantity)
                    {
                        Documento.U_Quantity = quantity;
                        Documento.RecalcFormulasNew();
                        formChanged = true;
                        (Documento as global::CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).LoadToFormWithoutUIOperations(this.form, new string[] { "header", "Items", "CoProducts", "Scraps", "Phantoms" });
                    }
                    // Only orders that were released get rescheduled; orders in other statuses
                    // take the new BOM without scheduling.
                    if (wasReleased)
                    {
                        // A frozen order is not rescheduled and an error is shown on the status
                        // bar, but the BOM change is still loaded to the form below.
                        if (Documento.U_Freeze == YesNoType.Yes)
                        {
                            global::CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("MOR_CantRescheduleForFreezedMOR"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        else
                        {
                            new ScheduleManager(String.Empty).Schedule(Documento, true, true);
                        }                            
                    }

                    // formChanged is set before LoadToForm, so a failure partway through that
                    // write still triggers the restore in the catch block.
                    formChanged = true;
                    (Documento as UIUDOBean).LoadToForm(this.form);
                    Documento.U_Quantity = quantity;
                }
                catch (Exception e)
                {
                    // Cancelling the bubble event rejects the version selection.
                    this.SetBubbleEvent(false);
                    // The snapshot is written back only when the form was already modified; a
                    // failure before any write leaves the form as it was.
                    if (formChanged && previousDocument != null)
                    {
                        (previousDocument as UIUDOBean).LoadToForm(this.form);
                    }
                    global::CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
        }
    }
}
