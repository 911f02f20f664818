/*
 * Styles the schedule-results grid once the form loads, reads the form's checkbox settings into
 * the model, and changes a manufacturing order's status only along allowed transitions. The
 * styling builds one CommonSetting XML document with a row entry for each result, giving its font
 * colour and which cells can be edited, and sends it to the grid in a single call. Orders without
 * parents are coloured by whether they finish on time, while child orders stay grey and most of
 * their cells are locked. The quantity lock the styling uses is the LocksemiQuantity value that
 * LoadFromFormWithoutRefreshingData last read from the form.
 */
using System;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Helpers;
using CylaLia.Core.Models;
using CylaLia.Core;
using System.Xml.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    internal partial class ScheduleResultModel
    {
        private void ApplyVisualChangeOnFormLoadTo(Form frm)
        {
            // Colours are packed as R | G<<8 | B<<16, so 0x0000FF sets only the low (red) byte.
            // Green works out to 127 + 182*256 + 123*65536 = 8107647, and Grey to 160 + 160*256 +
            // 160*65536 = 10526880.
            const int Red = 0x0000FF;
            const int Green = 127 | (182 << 8) | (123 << 16);
            const int Grey = 160 | (160 << 8) | (160 << 16);

            #region ApplyChanges
            // The results grid is item "9" on this form.
            Grid grd = (Grid)frm.Items.Item("9").Specific;

            // Turns on editing for the whole column; the per-cell "editable" entries built below
            // then lock it again for the rows that need it.
            grd.Columns.Item("Quantity").Editable = true;
            grd.Columns.Item("Warehouse").Editable = true;

            // Column positions are kept per form under its UniqueID, so each colNum written below
            // follows the grid's actual column layout.
            var colIndex = (MORScheduleResultsForm.ColumnIndexes)FormDataHolder.GetResource(frm.UniqueID, "columnIndexes");
            
            XElement commonSetting = new XElement("CommonSetting");
            XElement rows = new XElement("Rows");
            commonSetting.Add(rows);

            // One XML row is built for each result, so the grid is expected to show exactly as
            // many rows as Results holds.
            int rowCount = this.Results.Results.Count;
            
            for (int i = 0; i < rowCount; i++)
            {
                // Maps visible grid row i to its data-table row. That index is used to pick the
                // entry in Results, while the XML targets the visible row, so styling stays
                // correct after the grid is sorted.
                int rowIndex = grd.GetDataTableRowIndex(i);

                // Child orders (with parents) keep this grey colour; only top-level orders get red
                // or green.
                int color = Grey;

                if ((this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null
                   || (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)
                {
                    // Green means the order ends on time. With a required date/time of the 10th at
                    // 12:00, a planned end of the 10th at 08:00 gives green, and a planned end on
                    // the 11th gives red.
                    if (GetDate(this.Results.Results[rowIndex].U_RequiredDate, this.Results.Results[rowIndex].U_RequiredTime) >= this.Results.Results[rowIndex].U_PlannedEndDate)
                    {
                        color = Green;
                    }
                    else
                    {
                        color = Red;
                    }
                }
                // rowNum is 1-based, hence i + 1.
                XElement row = new XElement("Row", new XAttribute("rowNum", i + 1),
                    new XAttribute("fontColor", color));

                var docEntry = (this.Results.Results[rowIndex] as ManufacturingOrder).DocEntry;
                XElement cells = new XElement("Cells");
                row.Add(cells);

                // Series can be changed only while the order is unsaved (DocEntry 0).
                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.series), new XAttribute("editable", docEntry == 0)));

                // Quantity is always editable on top-level orders; on child orders it is editable
                // only when LocksemiQuantity is off.
                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.QtyColumnIndex),
                    new XAttribute("editable",
                       (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0 || !LocksemiQuantity)));

                // The planned date/time, direction, required, delivery and recommended start/end
                // cells below all follow the same rule: editable on top-level orders, locked on
                // child orders.
                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.PlandedDate),
                    new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.PlandedEndTime),
                    new XAttribute("editable",
                       (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.Direction), new XAttribute("editable", (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null || (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));
                // Routing ignores parentage and locks only when the result's attached rescheduled
                // flag is set.
                cells.Add(new XElement("Cell", new object[] { new XAttribute("colNum", colIndex.Routing), new XAttribute("editable", !GetAttachedProperty(this.Results.Results[rowIndex], Reschdeuled)) }));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.RequiredDate), new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                         (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.RequiredTime),
                    new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                         (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.DeliveryDate), new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                         (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.DeliveryTime),
                    new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                         (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.RecommendedStartDate),
                   new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                         (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.RecommendedStartTime),
                    new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                         (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.RecommendedEndDate),
                    new XAttribute("editable",
                       (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));

                cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.RecommendedEndTime),
                    new XAttribute("editable",
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null ||
                        (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)));
                
                // Changed delivery dates are highlighted only on top-level orders.
                if ((this.Results.Results[rowIndex] as ManufacturingOrder).Parents == null
                    || (this.Results.Results[rowIndex] as ManufacturingOrder).Parents.Count == 0)
                {
                    // A null date becomes MinValue, which the next check treats as missing, so no
                    // highlight is added when either date is absent.
                    DateTime deliveryDate = (this.Results.Results[rowIndex] as ManufacturingOrder).DeliveryDateTime ?? DateTime.MinValue;
                    DateTime originalDelDate = (this.Results.Results[rowIndex] as ManufacturingOrder).OriginalDeliveryDateTime ?? DateTime.MinValue;

                    if (deliveryDate != DateTime.MinValue && originalDelDate != DateTime.MinValue && deliveryDate != originalDelDate)
                    {
                        // The same column gets two Cell entries, one for the red font colour and
                        // one for font style 1, so both settings apply.
                        cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.OrgDelDaT), new XAttribute("fontColor", Red)));
                        cells.Add(new XElement("Cell", new XAttribute("colNum", colIndex.OrgDelDaT), new XAttribute("fontStyle", 1))); 
                    }
                }

                rows.Add(row);
            }

            // All row and cell settings reach the grid in this one update; nothing is applied
            // while the loop runs.
            grd.CommonSetting.UpdateFromXML(commonSetting.ToString());
            #endregion
        }
        internal void LoadFromFormWithoutRefreshingData(Form frm)
        {
            try
            {
                // Reads the form's controls into the model without reloading the results.
                // LocksemiQuantity later decides whether child quantities stay editable. Any
                // exception is rethrown unchanged.
                this.LocksemiQuantity = ((CheckBox)frm.Items.Item("LockQty").Specific).Checked;
                this.LinkChilds = ((CheckBox)frm.Items.Item("Link").Specific).Checked;
                this.PlanningDate = GetDate(frm);
            }
            catch (Exception)
            {             
                throw;
            }
        }

        public void UpdateManufacturingOrderStatus(IManufacturingOrder mor, string status, DataTable datatable = null, int pos = -1)
        {
            try
            {
                // The request is ignored if the order's in-memory status already converts to the
                // requested code.
                if (ManufacturingOrderStatusConverter.Convert(mor.U_Status) == status)
                    return;
                
                // For saved orders, the transition is checked against the status stored in the
                // database, not the in-memory value.
                if (mor.DocEntry > 0)
                {
                    var existingStatus = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OMOR", "U_Status", "DocEntry", mor.DocEntry);

                    // Allowed moves: SC to NS/RL/FI, ST to FI/CL, NS to SC/RL/FI, RL to
                    // NS/SC/ST/FI, FI to CL/ST, and any status to itself. CL has no outgoing move,
                    // so a closed order cannot change. For example, SC to RL passes, while ST to
                    // SC is rejected.
                    if (!(existingStatus == status ||
                        (existingStatus == "SC" && (status == "NS" || status == "RL" || status == "FI")) ||
                        (existingStatus == "ST" &&
                         (status == "FI" ||
                          status == "CL")) ||
                        (existingStatus == "NS" &&
                         (status == "SC" ||
                          status == "RL" ||
                          status == "FI")) ||
                        (existingStatus == "RL" &&
                         (status == "NS" ||
                          status == "SC" ||
                          status == "ST" ||
                          status == "FI")) ||
                        (existingStatus == "FI" &&
                         (status == "CL" ||
                          status == "ST"))))
                    {
                        // On rejection, the grid's Status cell at pos is reset to the stored
                        // status so the refused value does not stay on screen. This is skipped
                        // when no datatable is passed.
                        if (datatable != null)
                            datatable.SetValue("Status", pos, existingStatus);

                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORStatusChangesNotAllowed"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        return;
                    }
                }
                else
                {
                    // Unsaved orders cannot start as CL, FI or ST; NS, SC and RL pass through.
                    if (status == "CL" || status == "FI" || status == "ST")
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MORStatusNewMorsRestriction"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                        return;
                    }
                }
                // Each known code is mapped to its enum value. A code outside these six matches no
                // branch, so U_Status stays as it was.
                if (status == "NS")
                {
                    mor.U_Status = ManufacturingOrderStatus.NotStarted;
                }

                if (status == "SC")
                {
                    mor.U_Status = ManufacturingOrderStatus.Scheduled;
                }

                if (status == "ST")
                {
                    mor.U_Status = ManufacturingOrderStatus.Started;
                }

                if (status == "RL")
                {
                    mor.U_Status = ManufacturingOrderStatus.Released;
                }

                if (status == "FI")
                {
                    mor.U_Status = ManufacturingOrderStatus.Finished;
                }

                if (status == "CL")
                {
                    mor.U_Status = ManufacturingOrderStatus.Closed;
                }
            }
            catch (Exception)
            {
                // Exceptions are rethrown with their original stack trace.
                throw;
            }
        }

    }
}
