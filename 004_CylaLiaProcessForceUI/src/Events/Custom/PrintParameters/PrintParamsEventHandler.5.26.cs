/*
 * Intercepts form item events before they run. Print-data requests for form types "24" and "26"
 * receive the form's bound data as XML, and choose-from-list on "MdmPl" items opens a price list
 * selector instead. The other overridden handlers do nothing.
 */
using CylaLia.Core.Common;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Form.BriromexLink;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    internal class PrintParamsEventHandler : ApplicationItemEvent {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent) {
            var templateCode = Core.Common.Extensions.ExtractFormType(itemEvent.FormTypeEx);
            // Only codes "24" and "26" set XMLData; any other form type leaves the event data as
            // it was.
            switch (templateCode) {
                case "24":
                case "26": {
                        var xmlString = CylaLia.Core.DataBinding.DataBindingHandler.GetDataAsXML(FormUID);
                        itemEvent.XMLData = xmlString;
                        break;
                    }

                default:
                    break;
            }
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            // Matches any ItemUID starting with "MdmPl", such as "MdmPl1", but not "xMdmPl".
            if (Regex.IsMatch(itemEvent.ItemUID, "^MdmPl.*$")) {
                var de = CylaLia.Core.AddOns.Common.BoForms.GetDataEvent(itemEvent.ItemUID);
                de.Value = KLPriceListSelector.ChooseFromList(itemEvent.FormUID, de.Value);
                // Stops further handling so the selector's value is the one kept.
                itemEvent.BubbleEvent = false;
                return;
            }
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent) {
        }
    }
}
