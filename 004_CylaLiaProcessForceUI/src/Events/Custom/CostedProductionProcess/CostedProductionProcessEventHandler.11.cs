/*
 * Closes forms of type "DORBEFEN_CostedProductionProcess" once their OK button is pressed:
 * HandleEvent admits only that form type, and OnItemPressedAfter compares the pressed item's ID
 * with the OK button ID defined on CostedRouteForm.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.CostedProductionProcess
{
    [EnableExtremeDebug(LogLevel = LogLevel.Debug)]
    [EnableEvent( "DORBEFEN_CostedProductionProcess" )]
    public class CostedProductionProcessEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter( string FormUID, ref PItemEvent itemEvent )
        {
            try
            {
                // Any other pressed item is ignored, and the form stays open.
                if ( itemEvent.ItemUID.Equals( CostedRouteForm.Controls.OkButton ) )
                {
                    itemEvent.CurrentForm.Close();
                }
            }
            catch ( System.Exception )
            {
                throw;
            }
        }

        public override bool HandleEvent( ref PItemEvent itemEvent )
        {
            try
            {
                // Ordinal, case-sensitive match against the same form type named in the
                // EnableEvent attribute.
                bool result = itemEvent.FormTypeEx.Equals( "DORBEFEN_CostedProductionProcess" );
                return result;
            }
            catch ( System.Exception )
            {
                throw;
            }
        }
    }
}
