/*
 * Reacts to item events on forms whose type is "720", reshaping each such form after it loads by
 * applying an XML form definition; the validate and choose-from-list hooks do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Extensions;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    class GoodsIssueEventHandler : ApplicationItemEvent
    {
        public GoodsIssueEventHandler()
        {
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs in the after-load hook so the form already exists when FormUpdater applies the
            // layout file to it.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", "\\UI\\Forms\\SAP\\GoodsIssue\\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }        

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {           
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only an exact, case-sensitive match on "720" yields true.
            bool retValue = itemEvent.FormTypeEx == "720";
            return retValue;
        }       
    }
}
