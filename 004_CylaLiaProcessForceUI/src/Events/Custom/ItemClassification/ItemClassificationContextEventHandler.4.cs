/*
 * When a menu with UID 1281 or 1282 is clicked, the before-handler stores the current form in
 * mForm and the after-handler moves focus to that form's CodBox edit text, so the after step
 * relies on the before step having run first on this instance.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Tools;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationContextEventHandler : ApplicationContextMenuEvent
    {
        #region Public Methods

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Stored here because the after-handler reads mForm instead of its own event's
                    // form.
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
                    FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        #endregion Public Methods
    }
}
