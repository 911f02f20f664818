/*
 * Starts from the order's full panels built by BuildPresentation, trims them to one operation, and
 * appends a resources panel. Every heading and the resource type text are looked up with
 * GetTranslation on a GetPath key.
 */
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Presentation;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class GantModel
    {
        /// <summary>
        /// The detail panels of an operation row: its order's panels, the operation alone in the
        /// operations panel, and a resources panel listing its machine, tool and subcontractor
        /// allocations (code, name, type), which the row rebuilds when its allocations change.
        /// </summary>
        public CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation BulidPresentation(ManufacturingOrder data, ManufacturingOrderOperation operation, TaskItem task)
        {
            var presentation = BuildPresentation(data, task);
            // First throws when the order's presentation has no operations panel.
            var operations = presentation.Content.First(p => p.ContentType == PresOperations);
            // A row stays only if its item 1 equals the operation code and its item 0 equals the
            // sequence as text, so sequence 20 must read "20". Every row is assumed to have at
            // least two items.
            operations.Rows.RemoveAll(p => p.Row[1].Text != operation.OperationCode || p.Row[0].Text != operation.OperationSequence.ToString());

            var resources = new PresentationContent(this);
            resources.ContentType = PresResources;
            resources.ContentName = GetTranslation(GetPath(PresResources));
            resources.Header.Add(new PresentationHeaderItem() { ID = 1, Description = GetTranslation(GetPath("ResourceCode")), ToolTipText = GetTranslation(GetPath("ResourceCodeTT")) });
            resources.Header.Add(new PresentationHeaderItem() { ID = 2, Description = GetTranslation(GetPath("ResourceName")), ToolTipText = GetTranslation(GetPath("ResourceNameTT")) });
            resources.Header.Add(new PresentationHeaderItem() { ID = 3, Description = GetTranslation(GetPath("ResourceType")), ToolTipText = GetTranslation(GetPath("ResourceTypeTT")) });
            // Null Resources yields a panel with headers and no rows. Labour allocations are left
            // out.
            foreach (var resource in (data.Resources ?? new System.Collections.Generic.List<ManufacturingOrderResources>())
                .Where(p => p.OperationID == operation.OperationID && p.RscType != ResourceType.Labour))
            {
                var row = new PresentationRow();
                row.Row.Add(new PresentationItem() { ID = "1", Text = resource.ResourceCode });
                row.Row.Add(new PresentationItem() { ID = "2", Text = resource.ResourceName });
                // The enum name itself serves as the translation key.
                row.Row.Add(new PresentationItem() { ID = "3", Text = GetTranslation(GetPath(resource.RscType.ToString())) });
                resources.Rows.Add(row);
            }
            // The resources panel goes after all of the order's panels.
            presentation.Content.Add(resources);
            return presentation;
        }
    }
}
