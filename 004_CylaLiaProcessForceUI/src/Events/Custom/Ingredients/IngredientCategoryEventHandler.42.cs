/*
 * Ties this handler to the item events named by the EnableEvent key and overrides five
 * before-phase callbacks with empty bodies, so each of them returns without acting.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using ContentAlignment = CylaLia.Core.UI.Events.ContentAlignment;
using CylaLia.ProcessForce.UI.Constants;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// PostSharp logs any exception thrown from these methods, with their argument values.
    /// </summary>
    [LogExceptionAttribute(LogOptions.IncludeParameterValues)]
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Nothing is assigned to itemEvent, so the ref argument comes back unchanged.
        /// </summary>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent) 
        { 
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent) { }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
