/*
 * Gives the ingredient category form five empty before-event overrides of ApplicationItemEvent, so
 * none of them calls the base implementation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.Core.UI.Events.Custom.WindowsMessage;
using CylaLia.ProcessForce.API.Custom;
using CylaLia.ProcessForce.API.Exceptions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute binds this handler to the "DORBEFEN_IdgCategory" form type, so these overrides
    /// apply only to that screen.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// No base call, so a matrix collapse press on this form does no work in this class.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// The itemEvent comes by ref but is left as it was, so the caller gets it back unchanged.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Form load also runs nothing here, and FormUID goes unread.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
