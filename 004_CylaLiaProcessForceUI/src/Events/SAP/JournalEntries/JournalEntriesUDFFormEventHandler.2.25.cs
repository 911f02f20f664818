using PostSharp;
using PostSharp.Extensibility;
using System.Windows.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.ProcessForceDocumentMapping.TreeNodes.Commands;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.Tools;
using CylaLia.Core.UI.Events.EventArgClasses;
using CylaLia.Core.UI;


namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Journal Entries UDF Form Event Handler
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Drag Event
        /// <summary>
        /// Drag And Drop Before event - occurs after the item is dragged and before it is dropped
        /// </summary>      
        /// <param name="itemEvent">Contains the event parameters</param>
        public override void OnDragBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Drag And Drop After event - occurs after the item is dropped
        /// </summary>      
        /// <param name="itemEvent">Contains the event parameters</param>
        public override void OnDragAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region Combo Event
        /// <summary>
        /// ComboSelectAfter event - occurs after the user changes the combo box selection
        /// </summary>
        /// <param name="itemEvent">Contains the event parameters</param>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// ComboSelect Before event - occurs before a user change the combo box selection
        /// </summary>
        /// <param name="itemEvent">Contains the event parameters</param>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
        #region Matrix Event
        /// <summary>
        /// DataSourceLoad After event - occurs after the Xml data 
        /// </summary>      
        /// <param name="itemEvent">Contains the event parameters</param>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
