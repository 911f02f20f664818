/*
 * Handles item events for the form named by the attribute on the class. The constructor sets
 * resizing and validation state, and five before/after event hooks are overridden as no-ops.
 */
using System.Collections.Generic;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Enums;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Items.Dictionaries;
using CylaLia.ProcessForce.API.Items.Dictionaries.ProductionOrders.Ingredients;
using CylaLia.ProcessForce.UI.BusinessLogic.Events.Custom.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom;
using SAPbouiCOM;
using Button = SAPbouiCOM.Button;
using OptionBtn = SAPbouiCOM.OptionBtn;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            // isInitResizing and validatingControls come from the base class and are set here,
            // before any event reaches this handler. The validation list starts empty, not null.
            isInitResizing = true;
            validatingControls = new List<string>();
        }



        /// <summary>
        /// Each override below has an empty body and calls no base method, so these events get no
        /// action from this class.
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
