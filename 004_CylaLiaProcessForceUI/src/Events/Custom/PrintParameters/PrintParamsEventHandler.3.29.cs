/*
 * Overrides five before-event hooks of ApplicationItemEvent (matrix load, data source load, form
 * load, form unload and form activate), and each override has an empty body.
 */
using System.Windows;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region Form

        /// <summary>
        /// None of these overrides reads FormUID or writes to the by-reference itemEvent.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
          
        }
    }

    #endregion
}
