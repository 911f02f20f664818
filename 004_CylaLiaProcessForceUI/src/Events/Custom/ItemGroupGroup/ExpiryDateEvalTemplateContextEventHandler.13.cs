/*
 * Moves keyboard focus to the CodeEdt edit box on a DORBEFEN_EvalTemplate form after menu command
 * 1281 or 1282 has run. The before-click handler stores the current form in mForm and the
 * after-click handler reads it back, so both must see the same click in that order.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using System;
using System.Windows.Forms;
using System.Data.SqlClient;

using SAPbouiCOM;
using A = SAPbouiCOM;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_EvalTemplate only.
    /// </summary>
    [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // Any other menu UID leaves mForm as it was.
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" ||
                    menuEvent.MenuUID == "1282")
                {
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
