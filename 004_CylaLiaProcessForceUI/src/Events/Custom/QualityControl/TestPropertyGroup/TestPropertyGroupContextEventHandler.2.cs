/*
 * Before either of two context-menu commands runs on the DORBEFEN_TestPrpGrp form, the handler
 * stores the current form; after the command, it moves focus to that form's tpgCodTbx edit field.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.UI.Tools;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    class TestPropertyGroupContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Only the before-handler sets this, and the after-handler reads it, so the before call
        /// must run first for the same menu click.
        /// </summary>
        private SAPbouiCOM.Form mForm;

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if(menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282"){
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if(menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282"){
                FormTools.SetFocusOnEditTextItem(mForm, "tpgCodTbx");
            }
            
        }
    }
}
