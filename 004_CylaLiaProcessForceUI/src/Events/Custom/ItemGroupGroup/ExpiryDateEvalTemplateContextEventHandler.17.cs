/*
 * Puts keyboard focus on the "CodeEdt" edit text after either menu command "1281" or "1282" runs,
 * for the form that the EnableEvent attribute binds this handler to.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.SwitchMode;
using CylaLia.Core.UI.Views;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Forms.ProductionProcess.Default;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    #region Menu Events

    #region Context Menu 'Edit'

    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Stores the form in the inherited mForm field, because the after-click handler reads
            // the form from there rather than from its own event.
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" ||
                menuEvent.MenuUID == "1282")
                FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
        }
    }

    #endregion

    #endregion
}
