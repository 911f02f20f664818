using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Handles item events only for the "DORBEFEN_IdgCategory" form; every call is traced at Trace
    /// level, with Warning as the second logging level.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [ExtremeLog(LevelOverride.Trace, LevelOverride.Warning)]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// These overrides have empty bodies, so the "before" events of this form do nothing here.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

            
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

            
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
