/*
 * Handles menu clicks on forms registered under DORBEFEN_NcmrTrans. After menu 1282 it reloads the
 * series combo in add mode and writes the default series lookup into the header data source. The
 * two custom context-menu entries pass the click to NcmrTransactionHelper to create a new activity
 * or show related ones.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Events.SAP;
using CylaLia.Core.UI.LayoutV2;
using PostSharp.Patterns.Diagnostics;
using System.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing runs before the click, so every menu action goes ahead unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {

                (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox).ValidValues
                    .LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
                // Filled through the ref argument of the lookup; it stays 0 if the lookup never
                // assigns it.
                int selectedSeries = 0;
                int nextNumber = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), "DORBEFEN_NcmrTrans", ref selectedSeries);

                SAPbouiCOM.DBDataSource dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                // The lookup's return value goes to Series and its ref output goes to DocNum, both
                // on row 0 of the data source.
                dataSource.SetValue("Series", 0, nextNumber.ToString());
                dataSource.SetValue("DocNum", 0, selectedSeries.ToString());
            }
            // Create Activity from Context Menu
            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
            {
                // These are separate ifs, but the UIDs all differ, so one click matches at most
                // one branch.
                NcmrTransactionHelper.HandleNewActivity(menuEvent);
            }
            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities")
            {
                NcmrTransactionHelper.HandleRelatedActivity(menuEvent);

            }
        }
    }
}
