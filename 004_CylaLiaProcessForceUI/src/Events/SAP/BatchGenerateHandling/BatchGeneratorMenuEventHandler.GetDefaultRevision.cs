/*
 * Looks up an item's default revision, returning its code and giving its description through the
 * out parameter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling {
    [EnableEvent]
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent {
        private static string GetDefaultRevision(string itemCode, out string name) {
            try {
                CodeDescriptionContainer itemDetails = ItemUtils.ItemDetails.GetDefaultRevision("", itemCode);
                name = itemDetails.Description;
                return itemDetails.Code;
            } catch {
                // Any exception leaves both results empty, so callers cannot tell a failed lookup
                // from an empty code.
                name = "";
                return "";
            }
        }
    }
}
