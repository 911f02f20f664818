/*
 * Picks the tool or resource template for an alternative-tool list entry, reading the resource
 * type from ResourceInformations when present and otherwise from PF_Resource.
 */
using System.Windows;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.DataTemplateSelectors
{
    public class AlternativeToolsItemTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public System.Windows.DataTemplate ToolTemplate { get; set; }
        public System.Windows.DataTemplate ResourceTemplate { get; set; }

        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                // An item that is not an AlternativeTool becomes null here, so the next line
                // throws and the catch returns null, leaving WPF with no chosen template.
                Data.Model.ResourcePlanning.AlternativeTool dp = item as Data.Model.ResourcePlanning.AlternativeTool;
                if (dp.ResourceInformations == null)
                    return dp.PF_Resource.RscType == Data.Gantt.Tasks.ExchangeData.ResourceType.Tool ? ToolTemplate : ResourceTemplate;

                if (dp.ResourceInformations.RscType == Data.Gantt.Tasks.ExchangeData.ResourceType.Tool)
                    return ToolTemplate;

                return ResourceTemplate;
            }
            catch { return null; }
        }
    }
}
