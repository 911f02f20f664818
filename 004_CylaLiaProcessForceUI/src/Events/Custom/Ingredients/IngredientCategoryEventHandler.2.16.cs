/*
 * Attaches an item-event handler, through the class attribute, to one form item and overrides five
 * before-stage events with empty bodies, so none of them does work here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Ingredients;
using CylaLia.ProcessForce.API.Rows;
using CylaLia.ProcessForce.API.Validation;
using CylaLia.ProcessForce.API.Validation.Exceptions;
using CylaLia.ProcessForce.Forms.Ingredients;
using CylaLia.ProcessForce.UI.Events.UDOTypes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute string selects the item this handler serves.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {        
        /// <summary>
        /// No override calls its base method, so base-class handling of these events is skipped for
        /// this item.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }        

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }     
    }
}
