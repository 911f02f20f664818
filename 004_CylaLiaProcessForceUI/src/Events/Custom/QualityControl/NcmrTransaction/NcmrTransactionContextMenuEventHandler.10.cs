/*
 * Reacts after context-menu clicks on the DORBEFEN_NcmrTrans form. For menu 1282 it reloads the
 * series combo in add mode and writes the default series and a returned number into the header
 * data source. It passes the two custom activity menus to NcmrTransactionHelper. The before-click
 * hook is empty.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.UDO;
using CylaLia.Core.DI.Query;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using BoFormMode = SAPbouiCOM.BoFormMode;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty, so nothing is checked or changed before a click is handled.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) { }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    var cbSeries = ((SAPbouiCOM.ComboBox)(menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific));
                    // Fills the combo with the series available when adding this object, so the
                    // series value written below can match one of its entries.
                    cbSeries.ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                    int defaultSeriesToSet = 0;
                    // The helper returns the series, which is converted to text, and fills
                    // defaultSeriesToSet through the ref argument; that second value is what is
                    // written to DocNum.
                    var series = Convert.ToString(CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_NcmrTrans", ref defaultSeriesToSet, null));
                    // Row 0 is the single header record of this data source, so both values land
                    // on the form's current document.
                    var dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                    dbDataSource.SetValue("Series", 0, series);
                    dbDataSource.SetValue("DocNum", 0, defaultSeriesToSet.ToString());
                }

                if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
                {
                    // Handles request to create new activity
                    NcmrTransactionHelper.HandleNewActivity(menuEvent);
                }

                if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities") 
                {
                    // Handles request to show related activities
                    NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception unchanged and keeps its original stack
                // trace.
                throw;
            }
        }
    }
}
