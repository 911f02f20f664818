using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to events of the screen whose type is "DORBEFEN_IdgCategory"; the string
    /// must match that screen's type exactly, or no events arrive.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
   internal class IngredientCategoryEventHandler:ApplicationItemEvent
    {
       

        public IngredientCategoryEventHandler()
        {
            isInitResizing= true;
            // Starts empty, so no control is validated until one is added.
            validatingControls = new List<string>();
        }


        /// <summary>
        /// Left empty so dragging on this screen gets no extra handling.
        /// </summary>
        public  override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
       

        public   override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        public  override void OnKeyDownBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public  override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
