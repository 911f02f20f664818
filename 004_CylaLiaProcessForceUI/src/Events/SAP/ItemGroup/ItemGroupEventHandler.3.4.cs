/*
 * Declares a SAP Business One item-event handler, marked with an EnableEvent attribute, that
 * overrides five before-event hooks of ApplicationItemEvent, each with an empty body.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

using CylaLia.Core.UI.Events.EventData;
using CylaLia.Core.UI.Events.Progress;
using System.Windows.Forms;
using CylaLia.Core.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
	[EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Like the other overrides here, this one leaves itemEvent unchanged even though it is
        /// passed by ref.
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
}
