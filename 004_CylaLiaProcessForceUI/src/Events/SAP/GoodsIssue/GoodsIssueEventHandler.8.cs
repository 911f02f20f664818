/*
 * Adjusts forms of type "720" after they load by applying an XML layout through FormUpdater; the
 * validate and choose-from-list hooks do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using Column = CylaLia.Core.UI.UserColumns.Column;
using DataTable = System.Data.DataTable;


namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    [EnableEvent("720")]
    class GoodsIssueEventHandler: ApplicationItemEvent
    {
        [Log(AttributeExclude = true)]
        public GoodsIssueEventHandler()
        {
            
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs after loading, so the form already exists when the layout is applied.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml",
                "GoodsIssue");
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Accepts only form type "720", the same string used in EnableEvent and UpdateFormEx,
            // so all three must change together.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
