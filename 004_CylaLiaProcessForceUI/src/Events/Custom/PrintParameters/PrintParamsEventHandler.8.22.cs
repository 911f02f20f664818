/*
 * Handles SAP Business One item after-events on a print parameters form by passing the form ID to
 * ReportTemplateBLL. Matrix link and collapse presses both rebuild the link button, and validation
 * passes the validated item to template selection. Matrix load fills the template combo choices
 * before applying the selected values.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ReportTemplateBLL.SetUpLinkButton(FormUID);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ReportTemplateBLL.SetUpLinkButton(FormUID);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ReportTemplateBLL.OnTemplateSelected(FormUID, itemEvent.ItemUID);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The combo column templates are loaded first, and the selected values are then
            // applied on top of them.
            ReportTemplateBLL.SetOnComboColumnTemplates(FormUID);
            ReportTemplateBLL.SetUpSelectedValues(FormUID);
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
