/*
 * Handles item events for the event source named in the attribute by overriding five before/after
 * callbacks of ApplicationItemEvent. Each override receives the form UID and the event by
 * reference and wraps its body in a try whose catch swallows any Exception without rethrowing.
 */
#region usings

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.EventFilters;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Windows.Forms;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No base call is made, so the inherited version of this callback does not run here.
        /// </summary>
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
              
            }
        }

        /// <summary>
        /// itemEvent is passed by ref, so an override can replace the caller's event object.
        /// </summary>
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
             
            }

            catch (Exception ex)  {

            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
           
            }
            catch (Exception ex)
            {
             
            }
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
           
            }
            catch (Exception ex)
            {
           
            }

        }

        /// <summary>
        /// This is the only After callback overridden in this class.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
        
            }
            catch (Exception ex) {

               
            }
        }
    }
}
