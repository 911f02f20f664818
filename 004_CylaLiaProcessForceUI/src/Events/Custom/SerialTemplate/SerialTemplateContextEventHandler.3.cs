/*
 * Remembers the form that was current when either menu ID 1281 or 1282 is clicked. After that menu
 * action finishes, it puts the focus on the form's CodeEdt edit text.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal class SerialTemplateContextEventHandler : ApplicationContextMenuEvent
    {       
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The form is stored during the before phase because the after handler reads
                    // mForm, so both handlers must run, in order, for the same click.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // This uses the form stored by the before handler, not menuEvent.CurrentForm.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

    }
}
