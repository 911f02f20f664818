/*
 * Overrides five after-event item hooks for the form type named by the class attribute; each body
 * is empty, so these events pass through without any action from this handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Backends.NLog;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_IdgCategory; item events from other form types
    /// never reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs after a key press on an item of the form; the ref event is left unchanged.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
       
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

        /// <summary>
        /// Empty, so clicks on this form trigger nothing here.
        /// </summary>
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
          
        }

       
    }
}
