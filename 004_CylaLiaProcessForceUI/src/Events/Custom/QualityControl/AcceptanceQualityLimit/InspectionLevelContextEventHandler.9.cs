/*
 * After a menu click with ID selectFind or addNew, moves focus into the "aqlCodTbx" edit text. The
 * before handler stores the current form in a field that the after handler reads, so the after
 * step relies on the before step having run first for the same click.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [CylaLia.Core.UI.Attributes.EnableEvent(FormTypeEx)]
    class InspectionLevelContextEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Written only in OnMenuClickBefore, and null until a matching click has gone through it.
        /// </summary>
        private SAPbouiCOM.Form mForm;

        private const string FormTypeEx = "DORBEFEN_AccQualLmt";
        private const string selectFind = "1281";
        private const string addNew = "1282";

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == selectFind || menuEvent.MenuUID == addNew)
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == selectFind || menuEvent.MenuUID == addNew)
            {
                FormTools.SetFocusOnEditTextItem(mForm, "aqlCodTbx");
            }
        }
    }
}
