/*
 * Handles events for the form named by DORBEFEN_IdgCategory, overriding four before-events (data
 * delete, data load, picker click, grid sort) and one after-event (item pressed). Each override
 * calls IsExcluded, returns early unless it yields true, and otherwise reaches the method's end,
 * so no path does further work.
 */
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// nameof ties the registration key to the DORBEFEN_IdgCategory member, so renaming that member
    /// keeps this handler bound to the same form.
    /// </summary>
    [EnableEvent(nameof(PFUDO.DORBEFEN_IdgCategory))]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
                /// <summary>
                /// This override never calls base.OnFormDataDeleteBefore, so the base class's
                /// handling of this event does not run here, and itemEvent is passed by ref but
                /// left unchanged.
                /// </summary>
                public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
                { 
                    
                    
            if (true != IsExcluded())
            {
                return;
            }
        }
                public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
                { 
                    
                    
            if (true != IsExcluded())
            {
                return;
            }
        }
                public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
                { 
                    
                    
            if (true != IsExcluded())
            {
                return;
            }
        }
                public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
                { 
                    
                    
            if (true != IsExcluded())
            {
                return;
            }
        }
        /// <summary>
        /// This is the only after-event overridden here, and it leaves itemEvent unchanged like the
        /// before-handlers.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            
            if (true != IsExcluded())
            {
                return;
            }
        }
    } //end of class
}
