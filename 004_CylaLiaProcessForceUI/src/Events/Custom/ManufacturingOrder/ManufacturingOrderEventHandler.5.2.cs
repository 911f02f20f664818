/*
 * Handles two tasks on the manufacturing order form: picking distribution rule codes for the
 * header or a line, and switching which scheduling date fields can be edited.
 * OpenSelectDistributionRuleForm first tries to apply codes typed straight into the header box or
 * a matrix row. It opens the select distribution rule form only when nothing was typed or applying
 * the typed codes did not succeed. In that case it fills the new form's base form, row and object
 * data sources and hands it the five current codes of the header, input item, co-product, scrap or
 * routing operation resource line. SetSchedulingDateControls is static, works on whatever form it
 * is given and leaves released or closed orders untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls.Formatted;
using CylaLia.Core.UI.Controls.Formatted.Enumerators;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Loaders.Xml.FormXmls;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.SBOForms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfOperations;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.Database;
using CylaLia.ProcessForce.Gantt.Schedulings;
using CylaLia.ProcessForce.Models.Prediction;
using CylaLia.ProcessForce.Reporting;
using CylaLia.ProcessForce.Reporting.Constructor;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.UI.Events.Custom.AdditionalExpenses;
using CylaLia.ProcessForce.UI.Events.Custom.Bom;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder.Distribution;
using CylaLia.ProcessForce.UI.Events.Custom.OperationList;
using CylaLia.ProcessForce.UI.Events.Custom.ProdOrd;
using CylaLia.ProcessForce.UI.Events.Custom.Rtg;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.UI.Events.Custom.Settings;
using CylaLia.ProcessForce.UI.Events.Custom.StagesRouting;
using CylaLia.ProcessForce.UI.Menus;
using CylaLia.ProcessForce.UI.SBOForms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
    {
        private void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            // This lookup by the ParentForm UID is used only by the direct-entry path below; the
            // dialog path looks the parent form up again through ConnectionHolder.
            Form parentForm = application.Forms.Item(ParentForm);

            string insertedOcrCodes = "";
            // The header distribution rule box reads typed codes from the header. Every other
            // item, including any UID outside the four handled below, reads from the matrix.
            if (itemEvent.ItemUID.Equals(ItemUID.BoxDistributionRule))
            {
                insertedOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromHeader(itemEvent);
            }
            else
            {
                insertedOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            }

            // This stays false when no codes were typed or the item UID matches none of the four
            // branches, so either case falls through to opening the selection form.
            bool setOcrCodes = false;
            if (!string.IsNullOrEmpty(insertedOcrCodes))
            {
                if (itemEvent.ItemUID.Equals(ItemUID.BoxDistributionRule))
                {
                    setOcrCodes = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnHeader(ObjectTypes.ManufacturingOrder, itemEvent.Row, parentForm, insertedOcrCodes);
                }
                else if (itemEvent.ItemUID.Equals(ItemUID.ItemsItems))
                {
                    setOcrCodes = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.ManufacturingOrder, ItemUID.ItemsItems, itemEvent.Row, parentForm, insertedOcrCodes);
                }
                else if (itemEvent.ItemUID.Equals(ItemUID.ItemsCoProducts))
                {
                    setOcrCodes = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.ManufacturingOrder, ItemUID.ItemsCoProducts, itemEvent.Row, parentForm, insertedOcrCodes);
                }
                else if (itemEvent.ItemUID.Equals(ItemUID.ItemsScraps))
                {
                    setOcrCodes = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.ManufacturingOrder, ItemUID.ItemsScraps, itemEvent.Row, parentForm, insertedOcrCodes);
                }
            }

            // The dialog path runs when nothing was typed, when setting the typed codes returned
            // false, or when the item matched no branch. When the typed codes were applied, the
            // method returns without opening a form or touching the bubble flag.
            if (string.IsNullOrEmpty(insertedOcrCodes) || !setOcrCodes)
            {
                FormDispatcher.Dispatch(UDOName.SelectDistributionRule).LoadForm();

                // The form taken as ActiveForm right after LoadForm is treated as the newly opened
                // selection form, so no other form may become active between these two calls.
                Form fillingFormScr = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    Form parentFormScr = ConnectionHolder.Application.Forms.Item(ParentForm);
                    fillingFormScr.Freeze(true);
                    // These data sources record which form and which one-based row the selection
                    // is for. For the resource grid, BaseRowDS is overwritten later with a bean
                    // position.
                    fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseFormDS).ValueEx = form.UniqueID;
                    fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseRowDS).ValueEx = row.ToString();
                    var ocrCodes = new List<string>();
                    // The bean starts empty and is filled from the parent form just before the
                    // switch, so the codes read below come from the form rather than from a stored
                    // document.
                    IManufacturingOrder mo = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                    // For the resource grid, the grid's data table is copied into the routing
                    // operation resources DB data source before LoadFromForm. This lets the bean
                    // include the grid rows, with the routing, operation and routing-operation
                    // code fields passed as ones to skip.
                    if (cflUID == UIDs.cflOcrR)
                    {
                        var dataTable = parentFormScr.DataSources.DataTables.Item(UIDs.OprRscGrdDT);
                        var routingOprResDbDataSource = parentFormScr.DataSources.DBDataSources.Item(UDOTable.RoutingOperationResources);
                        List<string> ignoredUserFields = new List<string>
                            { UDOColumns.RoutingCode, UDOColumns.OperationCode, UDOColumns.RoutingOperationCode };
                        DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dataTable, routingOprResDbDataSource, ignoredUserFields);
                    }

                    (mo as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    // Each case sets BaseObjDS to the line type and collects exactly five codes in
                    // order U_OcrCode to U_OcrCode5. A cflUID matching no case leaves BaseObjDS
                    // unset and passes an empty array.
                    switch (cflUID)
                    {
                        case UIDs.cflOcrH:
                            fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseObjDS).ValueEx = Objects.ManufacturingOrder.ToString();
                            ocrCodes.Add(mo.U_OcrCode);
                            ocrCodes.Add(mo.U_OcrCode2);
                            ocrCodes.Add(mo.U_OcrCode3);
                            ocrCodes.Add(mo.U_OcrCode4);
                            ocrCodes.Add(mo.U_OcrCode5);
                            break;
                        case UIDs.cflOcrI:
                            fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseObjDS).ValueEx = Objects.ManufacturingOrderInputItem.ToString();
                            mo.Items.SetCurrentLine(row - 1);
                            ocrCodes.Add(mo.Items.U_OcrCode);
                            ocrCodes.Add(mo.Items.U_OcrCode2);
                            ocrCodes.Add(mo.Items.U_OcrCode3);
                            ocrCodes.Add(mo.Items.U_OcrCode4);
                            ocrCodes.Add(mo.Items.U_OcrCode5);
                            break;
                        case UIDs.cflOcrC:
                            fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseObjDS).ValueEx = Objects.ManufacturingOrderCoItem.ToString();
                            mo.Coproducts.SetCurrentLine(row - 1);
                            ocrCodes.Add(mo.Coproducts.U_OcrCode);
                            ocrCodes.Add(mo.Coproducts.U_OcrCode2);
                            ocrCodes.Add(mo.Coproducts.U_OcrCode3);
                            ocrCodes.Add(mo.Coproducts.U_OcrCode4);
                            ocrCodes.Add(mo.Coproducts.U_OcrCode5);
                            break;
                        case UIDs.cflOcrR:
                            var grid = parentFormScr.Items.Item(UIDs.OprRscGrd).Specific as Grid;
                            // The visible grid row is first mapped to its data table row, then
                            // that row's LineNum is read. The resource is found by matching
                            // U_LineNum, not by position.
                            int formline = grid.DataTable.GetValue(UserDataSourceColumn.LineNum, grid.GetDataTableRowIndex(row));
                            var oprRes = mo.RoutingOperationResources.FirstOrDefault(p => p.U_LineNum == formline);
                            // The bean position plus one replaces the row written earlier, so a
                            // matching resource at CurrentPos 4 gives BaseRowDS "5".
                            int index = (oprRes as ChildBeans).CurrentPos + 1;
                            fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseRowDS).ValueEx = index.ToString();
                            ocrCodes.Add(oprRes.U_OcrCode);
                            ocrCodes.Add(oprRes.U_OcrCode2);
                            ocrCodes.Add(oprRes.U_OcrCode3);
                            ocrCodes.Add(oprRes.U_OcrCode4);
                            ocrCodes.Add(oprRes.U_OcrCode5);
                            fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseObjDS).ValueEx = Objects.ManufacturingOrderRoutingOprRes.ToString();
                            break;
                        case UIDs.cflOcrS:
                            fillingFormScr.DataSources.UserDataSources.Item(UserDataSource.BaseObjDS).ValueEx = Objects.ManufacturingOrderScrap.ToString();
                            mo.Scraps.SetCurrentLine(row - 1);
                            ocrCodes.Add(mo.Scraps.U_OcrCode);
                            ocrCodes.Add(mo.Scraps.U_OcrCode2);
                            ocrCodes.Add(mo.Scraps.U_OcrCode3);
                            ocrCodes.Add(mo.Scraps.U_OcrCode4);
                            ocrCodes.Add(mo.Scraps.U_OcrCode5);
                            break;
                    }

                    // The selection form is loaded with the collected codes, one per distribution
                    // dimension in the order they were added.
                    SelectDistributionRuleEventHandler.LoadDistributionRules(fillingFormScr, ocrCodes.ToArray());
                }
                finally
                {
                    // The finally block always unfreezes the selection form and sets the bubble
                    // flag to false, whether the filling succeeded or threw. The flag is never set
                    // on the direct-entry path.
                    fillingFormScr.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
        }

        // change editability of Scheduling Date controls according to the scheduling direction
        [Log]
        public static void SetSchedulingDateControls(Form frm, PF_MORSchedulingMthd direction, ManufacturingOrderStatus status)
        {
            // do nothing if document is released or closed
            if (status == ManufacturingOrderStatus.Released || status == ManufacturingOrderStatus.Closed)
                return;

            _ = frm.Items;

            // All four date and time controls are looked up on every call, even though each branch
            // only changes the ones whose state differs.
            Item controlspromdate = frm.Items.Item(UIDs.btnPromptDate);
            Item controlspromtime = frm.Items.Item(UIDs.PromptDateTime);
            Item controlsdelayprom = frm.Items.Item(UIDs.DelayedpromptDate);
            Item controlsdelaypromtime = frm.Items.Item(UIDs.DelayedpromptDateTime);

            // Forward scheduling locks the prompt date and time and unlocks the delayed prompt
            // date and time; backward scheduling does the reverse. Locking passes mode mask 3 and
            // unlocking passes 7.
            if (direction == PF_MORSchedulingMthd.bsmForward)
            {
                // Each attribute call is made only when the control's Enabled state does not
                // already match the wanted one, so a control already in that state is left as it
                // is.
                if (controlspromdate.Enabled)
                    controlspromdate.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

                if (controlspromtime.Enabled)
                    controlspromtime.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, SAPbouiCOM.BoModeVisualBehavior.mvb_False);

                if (!controlsdelayprom.Enabled)
                    controlsdelayprom.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 7, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                if (!controlsdelaypromtime.Enabled)
                    controlsdelaypromtime.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 7, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
            else // backward scheduling
            {
                // This mirrors the forward branch: the delayed fields are locked with mask 3 and
                // the prompt fields unlocked with mask 7, each only when its Enabled state
                // differs.
                if (controlsdelayprom.Enabled)
                    controlsdelayprom.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                if (controlsdelaypromtime.Enabled)
                    controlsdelaypromtime.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 3, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                if (!controlspromdate.Enabled)
                    controlspromdate.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 7, SAPbouiCOM.BoModeVisualBehavior.mvb_True);

                if (!controlspromtime.Enabled)
                    controlspromtime.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 7, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
            }
        }
    }
}
