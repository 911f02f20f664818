/*
 * Handles context-menu events on forms enabled for "DORBEFEN_NcmrTrans". After menu "1282" is
 * clicked, the handler loads the document series into the "SeriesCmb" combo box and fills the
 * header's Series and DocNum with the default series and its current number. Two custom menu IDs
 * are passed to NcmrTransactionHelper. The initializer gets a context menu manager from the same
 * helper and forwards each right-click, before and after, to that manager.
 */
using CylaLia.ProcessForce.UI.Helpers.GoToDPR;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using SAPbouiCOM;

    /// <summary>
    ///Context menu event for Ncmr Transaction
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    [Log(AttributeExclude = false)]
    internal class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The three MenuUID checks are independent, and any other menu ID falls through
            // without action.
            if (menuEvent.MenuUID == "1282")
            {
                (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                // GetDefaultSeriesForDocument fills this by reference while returning the series
                // number. If the call does not set it, it stays 0.
                int currentNumberAtSeries = 0;
                int seriesNumber = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref currentNumberAtSeries);
                DBDataSource headerDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");

                // Both values go to row 0 of "@DORBEFEN_ONTR" as strings, so the new record starts
                // with the default series and number.
                headerDataSource.SetValue("Series", 0, seriesNumber.ToString());
                headerDataSource.SetValue("DocNum", 0, currentNumberAtSeries.ToString());
            }
            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
            {
                NcmrTransactionHelper.HandleNewActivity(menuEvent);
            }
            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities")
            {
                NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
            }

        }
    }

    /// <summary>
    /// Ncmr Transaction contextual menu initializer
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    [Log(AttributeExclude = false)]
    internal partial class NcmrTransactionContextMenuInitializer : CylaLia.Core.UI.Events.ApplicationRightClickEvent
    {
        public NcmrTransactionContextMenuInitializer()
        {
            // The manager is built once per initializer instance and is reused for every
            // right-click that follows.
            this._contextMenuManager = NcmrTransactionHelper.InitializeContextMenu();
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Forwards the current form and click info so the manager can act before the menu
            // opens.
            _contextMenuManager.BeforeRightClick(eventInfo.CurrentForm, eventInfo);
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            _contextMenuManager.AfterRightClick(eventInfo.CurrentForm, eventInfo);
        }
    }
}
