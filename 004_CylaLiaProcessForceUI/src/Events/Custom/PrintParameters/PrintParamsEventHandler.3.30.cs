/*
 * Overrides five before-event hooks for the print parameters form (matrix load, data source load,
 * form load, form unload and form activate), each with an empty body, so nothing is done here when
 * they fire.
 */
using CylaLia.ProcessForce.Forms.Custom.PrintParameters;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so the base class versions of these hooks do not
        /// run.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
