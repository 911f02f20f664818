/*
 * Handles loading of form type 1470000164: a static flag on the selection event handler decides
 * whether item 1470000007 is hidden before the form loads, and HandleEvent limits this handler to
 * that form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentList
{
    [EnableEvent("1470000164")]
    class BinLocationContentListEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
                        if (BinLocationContentListSelectionEventhandler.DisableBack)
                        {
                            // The flag is cleared before hiding, so it applies to one load only,
                            // and a later load of the form leaves the item visible.
                            BinLocationContentListSelectionEventhandler.DisableBack = false;
                            itemEvent.CurrentForm.Items.Item("1470000007").Visible = false;
                        }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
                    return 1470000164 == itemEvent.FormType;
        }
    }
}
