/*
 * Reacts to menu clicks on the NCMR transaction form once they have run. One menu reloads the
 * series combo and writes the default series and document number into the header data source. Two
 * custom menus hand the event to NcmrTransactionHelper to create an activity or show related ones.
 * Nothing is done before a click.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Forms;
using SAPbouiCOM.Framework;
using SAPbouiCOM;
using CylaLia.Core.DrillDown;
using CylaLia.Core.Helpers;
using CylaLia.Core.ChooseFromLists;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // For menu 1282, the series combo is refilled with the series valid in add mode
                // before row 0 of the header source gets its default series and number.
                if (menuEvent.MenuUID == "1282")
                {
                    (menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                    // docnum is filled through ref by GetDefaultSeriesForDocument; if the call
                    // leaves it alone, 0 is written as DocNum.
                    int docnum = 0;
                    int defaultSeriesForDocument = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_NcmrTrans", ref docnum);
                    SAPbouiCOM.DBDataSource dbDataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                    dbDataSource.SetValue("Series", 0, defaultSeriesForDocument.ToString());
                    dbDataSource.SetValue("DocNum", 0, docnum.ToString());
                }
                // Each UID is tested on its own; since the three UIDs differ, at most one branch
                // runs per click.
                if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
                {
                    NcmrTransactionHelper.HandleNewActivity(menuEvent);
                }

                if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities")
                {
                    NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
