/*
 * Maps each resource-planning PlannedItem to a template by its ItemType: task, time period (shown
 * with the free-time template) or date pointer, with any other type falling back to the task
 * template.
 */
using System.Windows;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.DataTemplateSelectors
{
    public class ResourcePlanningDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public System.Windows.DataTemplate TaskTemplate { get; set; }
        public System.Windows.DataTemplate FreeTimeTemplate { get; set; }
        public System.Windows.DataTemplate DatePointerTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A direct cast, so an item that is not a PlannedItem throws InvalidCastException, and
            // a null item fails on the ItemType read.
            Data.Model.ResourcePlanning.PlannedItem dp = (Data.Model.ResourcePlanning.PlannedItem)item;
            switch (dp.ItemType)
            {
                case Data.Model.ResourcePlanning.PlannedItemType.Task:
                    return this.TaskTemplate;

                case Data.Model.ResourcePlanning.PlannedItemType.TimePeriod:
                    return this.FreeTimeTemplate;

                case Data.Model.ResourcePlanning.PlannedItemType.DatePointer:
                    return this.DatePointerTemplate;

                default:
                    return this.TaskTemplate;
            }
        }
    }
}
