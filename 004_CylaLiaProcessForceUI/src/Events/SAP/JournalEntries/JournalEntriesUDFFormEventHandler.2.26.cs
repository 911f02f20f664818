/*
 * Hooks item events for the form type named in EnableEvent by overriding the drag, combo-selection
 * and data-source-load handlers, each with an empty body. Only the PostSharp Log aspect on each
 * override does anything, recording the call.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Events.Unbound;
using CylaLia.ProcessForce.API;

using CylaLia.Core.DI.Database.Forms;
using CylaLia.ProcessForce.Models.UDFs;
using CylaLia.ProcessForce.Models.ProcessForce;
using CylaLia.ProcessForce.UI.Events.SAP.JournalEntries;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region dragevents
        /// <summary>
        /// Neither drag override calls the base implementation, so any base drag handling is not
        /// run.
        /// </summary>
        [Log]
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
           
        }

        [Log]
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        #endregion
        #region MainEvents
        /// <summary>
        /// The combo overrides ignore the selected value and leave the form unchanged.
        /// </summary>
        [Log]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

           
        }

        [Log]
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// This override runs after the data source loads and reads or changes nothing.
        /// </summary>
        [Log]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
      
        #endregion
    }
}
