/*
 * Moves input focus to the "defCodTbx" edit text after either of two menu commands runs on the
 * form. The before-click handler stores the form in mForm and the after-click handler reads it, so
 * each after call relies on an earlier before call for the same menu.
 */
using System.Windows.Forms;
using CylaLia.Core.Callbacks.Implementations.Context;
using CylaLia.Core.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.UI.Tools;
using NLog;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using MenuEvent = CylaLia.Core.UI.Events.MenuEvent;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    internal class DefectContextEventHandler : ApplicationContextMenuEvent
    { 
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // If no before call came first, mForm keeps whatever form was stored last.
                mForm = menuEvent.CurrentForm;            
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved in OnMenuClickBefore, not menuEvent.CurrentForm.
                FormTools.SetFocusOnEditTextItem(mForm, "defCodTbx");
            }
        }
    }
}
