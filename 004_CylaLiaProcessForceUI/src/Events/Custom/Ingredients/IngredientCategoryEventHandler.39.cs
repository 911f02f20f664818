/*
 * Handles item events for one form type by overriding the drag, item-press, key-down and got-focus
 * hooks as no-ops, and sets inherited state in the constructor.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.General;
using CylaLia.ProcessForce.API.Items;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.Extensions;
using CylaLia.Core.Fiscal;
using CylaLia.ProcessForce.API.Utils;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; the attribute string must match
    /// that form type exactly or no events reach this class.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        public IngredientCategoryEventHandler()
        {
            // Sets the inherited resizing flag when the handler is constructed, before it receives
            // any event.
            isInitResizing = true;
            // Starts with an empty list, so no control names are registered here.
            validatingControls = new List<string>();
        }

        /// <summary>
        /// Each empty override below omits a base call, so the base class's version of that hook
        /// does not run.
        /// </summary>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
