using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of master type "DORBEFEN_IdgCategory"; each override only forwards
    /// to the base handler, so behaviour stays standard while the attributes add logging.
    /// </summary>
    [EnableEvent(MasterFormType: "DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// ExtremeLogging traces entry and exit of each override; removing the base call would skip
        /// the standard handling, not just the log.
        /// </summary>
        [ExtremeLogging]
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);

        }
        [ExtremeLogging]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Forwards by ref, so any change the base makes to itemEvent reaches the caller.
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
        [ExtremeLogging]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }
        [ExtremeLogging]
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
        }
        [ExtremeLogging]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }
    }
}
