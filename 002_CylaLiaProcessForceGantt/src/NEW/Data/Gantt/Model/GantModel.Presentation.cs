/*
 * Builds the read-only detail views that accompany Gantt tasks from manufacturing order exchange
 * data. There are two builders: one for a task that stands for a whole order, and one for a task
 * that stands for a single resource within an order. Each builder first adds the order's sales
 * order document numbers to the task. It then assembles a Presentation from PresentationContent
 * sections, each with translated header columns and rows of PresentationItem cells whose string
 * IDs mirror the header IDs. Most cells hold text copied once. Start, finish and effort cells are
 * tied to the task through its getter and PropertyChanged event, so they can follow later task
 * changes.
 */
using CylaLia.ProcessForce.Gantt.NEW.Controls.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Presentation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class GantModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Builds the order-level view with four sections: order data, produced item, sales orders
        /// and operations. For example, an order with three sales orders and two operations yields
        /// sections with 1, 1, 3 and 2 rows.
        /// </summary>
        private CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation BuildPresentation(CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder data, TaskItem task)
        {
            // This loop writes to the task before any presentation exists, so the task gains its
            // sales order numbers even though the result is only returned. The collection is added
            // to here, never cleared.
            foreach (var order in data.SalesOrders)
            {
                task.SalesOrdersDocNumbers.Add(order.SalesOrderDocNum);
            }
            CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation presentation = new CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation();

            // The constants PresMOR, PresItems, PresSalesOrders and PresOperations serve both as
            // the section's ContentType and as the key passed through GetPath and GetTranslation
            // for its caption. Header IDs 1 to 6 line up with the cell IDs "1" to "6" in the row
            // built below.
            var contentMOR = new PresentationContent(this) //Manufacturing order data
            {
                ContentName = GetTranslation(GetPath(PresMOR)),
                ContentType = PresMOR,
                Header = new List<PresentationHeaderItem>()
                {
                    new PresentationHeaderItem(){ID=1,Description=GetTranslation(GetPath("MORDocNumer")),ToolTipText=GetTranslation(GetPath("MORDocNumerTT"))},
                    new PresentationHeaderItem(){ID=2,Description=GetTranslation(GetPath("PlannedStartDate")),ToolTipText=GetTranslation(GetPath("PlannedStartDateTT"))},
                    new PresentationHeaderItem(){ID=3,Description=GetTranslation(GetPath("PlannedEndDate")),ToolTipText=GetTranslation(GetPath("PlannedEndDateTT"))},
                    new PresentationHeaderItem(){ID=4,Description=GetTranslation(GetPath("RequiredDateDate")),ToolTipText=GetTranslation(GetPath("RequiredDateTT"))},
                    new PresentationHeaderItem(){ID=5,Description=GetTranslation(GetPath("Priority")),ToolTipText=GetTranslation(GetPath("PriorityTT"))},
                    new PresentationHeaderItem(){ID=6,Description=GetTranslation(GetPath("Status")),ToolTipText=GetTranslation(GetPath("StatusTT"))}

                }
            };
            // This section always gets exactly one row, because it describes the single order in
            // data.
            PresentationRow presentationRow = new PresentationRow();

            // The document number is converted to text once, so the cell will not change if
            // data.DocNum changes later.
            presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = data.DocNum.ToString() });
            // This cell gets its text by asking task.GetValue for the "Start" property instead of
            // holding fixed text. Subscribing its ExternalPropertyChanged handler to the task lets
            // it react when the task reports a change. The task's event then keeps a reference to
            // the item.
            PresentationItem presentationItem = new PresentationItem("2", "Start", task.GetValue);
            task.PropertyChanged += presentationItem.ExternalPropertyChanged;
            presentationRow.Row.Add(presentationItem);
            // The variable is reused for the "Finish" cell; the earlier item stays alive through
            // the row and through the task's event subscription.
            presentationItem = new PresentationItem("3", "Finish", task.GetValue);
            task.PropertyChanged += presentationItem.ExternalPropertyChanged;
            presentationRow.Row.Add(presentationItem);
            // Only the date part of RequiredDate is formatted here, with Conversion(false). The
            // resource variant formats the full value with Conversion(true).
            presentationRow.Row.Add(new PresentationItem() { ID = "4", Text = data.RequiredDate.Date.Conversion(false) });
            // Priority and status are shown through ToString on the data's own members (Prority is
            // spelled as it is in data).
            presentationRow.Row.Add(new PresentationItem() { ID = "5", Text = data.Prority.ToString() });
            presentationRow.Row.Add(new PresentationItem() { ID = "6", Text = data.Status.ToString() });

            contentMOR.Rows.Add(presentationRow);

            presentation.Content.Add(contentMOR);

            #region Produced data
            // The produced-item section is created empty and filled column by column. Its name and
            // type are assigned only after its row is added.
            var contentItems = new PresentationContent(this);
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("ItemCode")), ToolTipText = GetTranslation(GetPath("ItemCodeTT")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("ItemName")), ToolTipText = GetTranslation(GetPath("ItemNameTT")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("TotalQuantity")), ToolTipText = GetTranslation(GetPath("TotalQuantityTT")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 4, Description = GetTranslation(GetPath("PlanedQuantity")), ToolTipText = GetTranslation(GetPath("PlanedQuantityTT")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 5, Description = GetTranslation(GetPath("ActualQuantity")), ToolTipText = GetTranslation(GetPath("ActualQuantityTT")) });
            presentationRow = new PresentationRow();
            presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = data.ItemCode });
            presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = data.ItemName });
            // TotalQuantity, Quantity and ActualQty map in that order to the total, planned and
            // actual quantity columns.
            presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = data.TotalQuantity.ToString() });
            presentationRow.Row.Add(new PresentationItem() { ID = "4", Text = data.Quantity.ToString() });
            presentationRow.Row.Add(new PresentationItem() { ID = "5", Text = data.ActualQty.ToString() });
            contentItems.Rows.Add(presentationRow);

            contentItems.ContentName = GetTranslation(GetPath(PresItems));
            contentItems.ContentType = PresItems;
            presentation.Content.Add(contentItems);
            #endregion Produced data

            #region SalesOrders
            // Adds one row per sales order in data.SalesOrders, in list order. An empty list still
            // adds the section with headers and no rows.
            var contentSalesOrders = new PresentationContent(this);
            contentSalesOrders.ContentType = PresSalesOrders;
            contentSalesOrders.ContentName = GetTranslation(GetPath(PresSalesOrders));
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("DocNumber")), ToolTipText = GetTranslation(GetPath("DocNumberTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("RefNr")), ToolTipText = GetTranslation(GetPath("RefNrTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("CardCode")), ToolTipText = GetTranslation(GetPath("CardCodeTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 4, Description = GetTranslation(GetPath("CardName")), ToolTipText = GetTranslation(GetPath("CardNameTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 5, Description = GetTranslation(GetPath("Qty")), ToolTipText = GetTranslation(GetPath("QtyTT")) });
            foreach (var SO in data.SalesOrders)
            {
                presentationRow = new PresentationRow();
                presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = SO.SalesOrderDocNum.ToString() });
                // The reference column is filled with an empty string in this variant. The
                // resource variant fills it from SO.Reference.
                presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = "" });
                presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = SO.CardCode });
                presentationRow.Row.Add(new PresentationItem() { ID = "4", Text = SO.CardName });
                presentationRow.Row.Add(new PresentationItem() { ID = "5", Text = SO.Quantity.ToString() });
                contentSalesOrders.Rows.Add(presentationRow);
            }
            presentation.Content.Add(contentSalesOrders);
            #endregion SalesOrders

            #region Operations
            // Adds one row for every operation in data.OperationsData, in the list's order.
            var contentOperation = new PresentationContent(this);
            contentOperation.ContentType = PresOperations;
            contentOperation.ContentName = GetTranslation(GetPath(PresOperations));
            contentOperation.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("Sequence")), ToolTipText = GetTranslation(GetPath("SequenceTT")) });
            contentOperation.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("OperationCode")), ToolTipText = GetTranslation(GetPath("OperationCodeTT")) });
            contentOperation.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("OperationName")), ToolTipText = GetTranslation(GetPath("OperationNameTT")) });
            foreach (var operation in data.OperationsData)
            {
                presentationRow = new PresentationRow();
                presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = operation.OperationSequence.ToString() });
                presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = operation.OperationCode });
                // OperationName is passed through ToString, just as the numeric sequence is.
                presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = operation.OperationName.ToString() });
                contentOperation.Rows.Add(presentationRow);
            }
            presentation.Content.Add(contentOperation);
            #endregion Operations

            // Sections appear in Content in the order they were added, which is the order a
            // consumer reading the list will see them.
            return presentation;
        }

        /// <summary>
        /// Builds the view for a task that represents one resource of an order. The result has five
        /// sections: order, produced item, sales orders, the resource's own operation, and the
        /// resource. It is public, while the order-level builder is private.
        /// </summary>
        public CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation BulidPresentation(
            CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder data,
            CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderResources resource,
            CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem task)
        {
            // As in the order-level builder, this adds the order's sales order numbers to the task
            // before building the view.
            foreach (var order in data.SalesOrders)
            {
                task.SalesOrdersDocNumbers.Add(order.SalesOrderDocNum);
            }
            CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation presentation = new CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation();
            #region MOR details
            // Has only four columns; planned start and end are left out here because the resources
            // section carries live Start and Finish cells for this task.
            var contentMOR = new PresentationContent(this)
            {
                ContentName = GetTranslation(GetPath(PresMOR)),
                ContentType = PresMOR,
                Header = new List<PresentationHeaderItem>()
                {
                    new PresentationHeaderItem(){ID=1,Description=GetTranslation(GetPath("MORDocNumer")),ToolTipText=GetTranslation(GetPath("MORDocNumerTT"))},
                    new PresentationHeaderItem(){ID=2,Description=GetTranslation(GetPath("RequiredDateDate")),ToolTipText=GetTranslation(GetPath("RequiredDateTT"))},
                    new PresentationHeaderItem(){ID=3,Description=GetTranslation(GetPath("Priority")),ToolTipText=GetTranslation(GetPath("PriorityTT"))},
                    new PresentationHeaderItem(){ID=4,Description=GetTranslation(GetPath("Status")),ToolTipText=GetTranslation(GetPath("StatusTT"))}
                }
            };
            PresentationRow presentationRow = new PresentationRow();
            // Unlike the order-level builder, this cell also carries the order's DocEntry next to
            // the visible DocNum.
            presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = data.DocNum.ToString(), DocEntry = data.DocEntry.ToString() });
            // Formats the full RequiredDate with Conversion(true) rather than just its date part.
            presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = data.RequiredDate.Conversion(true) });
            presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = data.Prority.ToString() });
            presentationRow.Row.Add(new PresentationItem() { ID = "4", Text = data.Status.ToString() });
            contentMOR.Rows.Add(presentationRow);
            presentation.Content.Add(contentMOR);
            #endregion MOR details
            #region Produced data
            // The produced-item section uses the same five columns and row mapping as in the
            // order-level builder.
            var contentItems = new PresentationContent(this);
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("ItemCode")), ToolTipText = GetTranslation(GetPath("ItemCodeTT")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("ItemName")), ToolTipText = GetTranslation(GetPath("ItemName")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("TotalQuantity")), ToolTipText = GetTranslation(GetPath("TotalQuantityTT")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 4, Description = GetTranslation(GetPath("PlanedQuantity")), ToolTipText = GetTranslation(GetPath("PlanedQuantity")) });
            contentItems.Header.Add(new PresentationHeaderItem() { ID = 5, Description = GetTranslation(GetPath("ActualQuantity")), ToolTipText = GetTranslation(GetPath("ActualQuantityTT")) });

            // One row for the single produced item of the order.
            presentationRow = new PresentationRow();
            presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = data.ItemCode });
            presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = data.ItemName });
            presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = data.TotalQuantity.ToString() });
            presentationRow.Row.Add(new PresentationItem() { ID = "4", Text = data.Quantity.ToString() });
            presentationRow.Row.Add(new PresentationItem() { ID = "5", Text = data.ActualQty.ToString() });
            contentItems.Rows.Add(presentationRow);
            contentItems.ContentName = GetTranslation(GetPath(PresItems));
            contentItems.ContentType = PresItems;
            presentation.Content.Add(contentItems);

            #endregion Produced data

            #region SalesOrders

            // Sales order rows here also carry each order's DocEntry on the first cell and fill
            // the reference column from SO.Reference.
            var contentSalesOrders = new PresentationContent(this);
            contentSalesOrders.ContentType = PresSalesOrders;
            contentSalesOrders.ContentName = GetTranslation(GetPath(PresSalesOrders));
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("DocNumber")), ToolTipText = GetTranslation(GetPath("DocNumberTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("RefNr")), ToolTipText = GetTranslation(GetPath("RefNrTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("CardCode")), ToolTipText = GetTranslation(GetPath("CardCodeTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 4, Description = GetTranslation(GetPath("CardName")), ToolTipText = GetTranslation(GetPath("CardNameTT")) });
            contentSalesOrders.Header.Add(new PresentationHeaderItem() { ID = 5, Description = GetTranslation(GetPath("Qty")), ToolTipText = GetTranslation(GetPath("QtyTT")) });
            foreach (var SO in data.SalesOrders)
            {
                presentationRow = new PresentationRow();
                // DocEntry is stored beside the displayed DocNum, as for the order row above.
                presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = SO.SalesOrderDocNum.ToString(), DocEntry = SO.SalesOrderDocEntry.ToString() });
                presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = SO.Reference });
                presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = SO.CardCode });
                presentationRow.Row.Add(new PresentationItem() { ID = "4", Text = SO.CardName });
                presentationRow.Row.Add(new PresentationItem() { ID = "5", Text = SO.Quantity.ToString() });
                contentSalesOrders.Rows.Add(presentationRow);
            }
            presentation.Content.Add(contentSalesOrders);
            #endregion SalesOrders
            #region Operations
            // Unlike the order-level builder, this section holds only the operation that the given
            // resource belongs to.
            var contentOperation = new PresentationContent(this);
            contentOperation.ContentType = PresOperations;
            contentOperation.ContentName = GetTranslation(GetPath(PresOperations));
            contentOperation.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("Sequence")), ToolTipText = GetTranslation(GetPath("SequenceTT")) });
            contentOperation.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("OperationCode")), ToolTipText = GetTranslation(GetPath("OperationCodeTT")) });
            contentOperation.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("OperationName")), ToolTipText = GetTranslation(GetPath("OperationNameTT")) });
            // Picks the first operation whose OperationID equals resource.OperationID. The block
            // below reads its members without a check, so the caller must pass a resource whose
            // OperationID occurs in data.OperationsData.
            var operation = data.OperationsData.FirstOrDefault(p => p.OperationID == resource.OperationID);
            {
                // These braces form a plain scope block, not a loop, so the section always
                // receives exactly one row.
                presentationRow = new PresentationRow();
                presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = operation.OperationSequence.ToString() });
                presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = operation.OperationCode });
                presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = operation.OperationName.ToString() });
                contentOperation.Rows.Add(presentationRow);
            }
            presentation.Content.Add(contentOperation);
            #endregion Operations

            #region Resources
            // The resources section has seven columns and a single row for the resource passed in,
            // not for every resource of the order.
            var contentResources = new PresentationContent(this);
            contentResources.ContentType = PresResources;
            contentResources.ContentName = GetTranslation(GetPath(PresResources));
            contentResources.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("ResourceCode")), ToolTipText = GetTranslation(GetPath("ResourceCodeTT")) });
            contentResources.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("ResourceName")), ToolTipText = GetTranslation(GetPath("ResourceNameTT")) });
            contentResources.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("ResourceType")), ToolTipText = GetTranslation(GetPath("ResourceTypeTT")) });
            contentResources.Header.Add(new PresentationHeaderItem() { ID = 4, Description = GetTranslation(GetPath("ResourceStartTime")), ToolTipText = GetTranslation(GetPath("ResourceStartTimeTT")) });
            contentResources.Header.Add(new PresentationHeaderItem() { ID = 5, Description = GetTranslation(GetPath("ResourceEndTime")), ToolTipText = GetTranslation(GetPath("ResourceEndTimeTT")) });
            contentResources.Header.Add(new PresentationHeaderItem() { ID = 6, Description = GetTranslation(GetPath("ResourceSetupTime")), ToolTipText = GetTranslation(GetPath("ResourceSetupTimeTT")) });
            contentResources.Header.Add(new PresentationHeaderItem() { ID = 7, Description = GetTranslation(GetPath("ResourceRunTime")), ToolTipText = GetTranslation(GetPath("ResourceRunTimeTT")) });

            // The first three cells are fixed text; the last four are bound to the task.
            presentationRow = new PresentationRow();
            presentationRow.Row.Add(new PresentationItem() { ID = "1", Text = resource.ResourceCode });
            presentationRow.Row.Add(new PresentationItem() { ID = "2", Text = resource.ResourceName });
            // The resource type is shown by converting RscType to a string and using it as a
            // translation path key, so each type value needs a matching translation entry.
            presentationRow.Row.Add(new PresentationItem() { ID = "3", Text = GetTranslation(GetPath(resource.RscType.ToString())) });
            // Start and Finish are bound in the same way as in the order-level builder: each reads
            // through task.GetValue and subscribes to task.PropertyChanged.
            PresentationItem presentationItem = new PresentationItem("4", "Start", task.GetValue);
            task.PropertyChanged += presentationItem.ExternalPropertyChanged;
            presentationRow.Row.Add(presentationItem);
            presentationItem = new PresentationItem("5", "Finish", task.GetValue);
            task.PropertyChanged += presentationItem.ExternalPropertyChanged;
            presentationRow.Row.Add(presentationItem);
            // The setup and run effort cells use the "SetupEffort" and "RunEffort" property names,
            // so they depend on task.GetValue recognising those names.
            presentationItem = new PresentationItem("6", "SetupEffort", task.GetValue);
            task.PropertyChanged += presentationItem.ExternalPropertyChanged;
            presentationRow.Row.Add(presentationItem);
            // All four bound cells subscribe to the same event, so one task notification reaches
            // each of them.
            presentationItem = new PresentationItem("7", "RunEffort", task.GetValue);
            task.PropertyChanged += presentationItem.ExternalPropertyChanged;
            presentationRow.Row.Add(presentationItem);

            // The section gets its single row and is appended last, after operations.
            contentResources.Rows.Add(presentationRow);
            presentation.Content.Add(contentResources);
            #endregion Resources

            // Returns the five sections in the fixed order order, produced item, sales orders,
            // operation, resources.
            return presentation;
        }
    }
}
