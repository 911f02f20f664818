/*
 * Handles item events for the key given in the EnableEvent attribute, building on
 * ApplicationItemEvent. The constructor sets state flags, and each event override below has an
 * empty body.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public IngredientCategoryEventHandler()
        {
            isInitResizing = true;
            // Starts with an empty validatingControls list, and nothing in this class adds to it.
            this.validatingControls = new List<String>();
        }

        /// <summary>
        /// This empty override and the ones below replace the base versions without calling them,
        /// so these events pass through with no action here.
        /// </summary>
        public override void OnDragBefore(String FormUID, ref PItemEvent itemEvent)
        {
          
            

        }
        public override void OnDragAfter(String FormUID, ref PItemEvent itemEvent)
        {

            
        }
        public override void OnItemPressedBefore(String FormUID, ref PItemEvent itemEvent)
        {
           
            
            
        }
        public override void OnKeyDownBefore(String FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
         

        }
    }
}
