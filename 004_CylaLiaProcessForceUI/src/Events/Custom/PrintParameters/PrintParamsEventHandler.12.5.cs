/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so data update,
 * delete, load, picker click and grid sort events run no code here.
 */
using CylaLia.Core.UI.Events;
using Menu=CylaLia.Core.UI.Menu;
using CylaLia.CoreLibrary.DataBinding;
using System.Windows.Forms;
using CylaLia.Core.DataBinding;
using CylaLia.Core.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.UserFields;
using CylaLia.ProcessForce.UI.DataBinding;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides calls base, so whatever ApplicationItemEvent does for these five
    /// callbacks is not run for this class.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
