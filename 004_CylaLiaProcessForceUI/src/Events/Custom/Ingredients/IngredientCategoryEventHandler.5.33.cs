/*
 * Handles five "Before" events (key down, menu highlight, print, print data and edit report) for
 * one screen by passing each straight to the base class with the same form ID and event, so the
 * screen behaves as the base defines while each override gives a place for screen-specific steps.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Classes.Security;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.UI;
using CylaLia.ProcessForce.UI.Forms.UI.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the screen whose type string is "DORBEFEN_IdgCategory"; if that string
    /// does not match the screen's type, none of these overrides run.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Base functions
        [PostSharp.Patterns.Diagnostics.Extreeme]
        public override void OnFormKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // itemEvent is passed on by ref, so any change the base makes to it reaches the
            // original caller.
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }

        [PostSharp.Patterns.Diagnostics.Extreeme]
        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }

        [PostSharp.Patterns.Diagnostics.Extreeme]
        public override void OnPrintBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Extra print logic placed before this call runs ahead of the base handling.
            base.OnPrintBefore(FormUID, ref itemEvent);
        }
        [PostSharp.Patterns.Diagnostics.Extreeme]
        public override void OnPrintDataBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // This print-data hook is kept separate from OnPrintBefore, so each print event
            // reaches the base on its own.
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        [PostSharp.Patterns.Diagnostics.Extreeme]
        public override void OnEditReportBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Removing this call would skip the base class's edit-report handling for this screen.
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }

        #endregion

    }
}
