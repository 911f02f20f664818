/*
 * Closes the materials shortage form once its Ok or Cancel button press has been processed; other
 * items are ignored, and HandleEvent limits the handler to forms of type DORBEFEN_MORMS.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MaterialsShortage
{
    [EnableEvent("DORBEFEN_MORMS")]
    public class MaterialsShortageEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public MaterialsShortageEventHandler() : base()
        {
        }

        #endregion Constructors

        #region Methods

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case "Ok":
                case "Cancel":
                    {
                        // Closing happens in the after-press handler, so the button's own
                        // processing has already finished by this point.
                        itemEvent.CurrentForm.Close();
                        break;
                    }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_MORMS");
        }

        #endregion Methods
    }
}
