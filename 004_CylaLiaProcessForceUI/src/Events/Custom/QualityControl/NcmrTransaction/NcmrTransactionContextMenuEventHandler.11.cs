/*
 * Reacts to menu clicks on the form registered as "DORBEFEN_NcmrTrans", doing nothing before a
 * click and all its work after it. For menu "1282" it reloads the series combo in add mode and
 * writes the default series and the number that series gives into the header data source. Two
 * custom menu IDs are passed on to NcmrTransactionHelper, which creates a new activity or handles
 * related activities for the clicked form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database.LinkedQueries;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {

        }
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                ((menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific) as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
                int default_number;
                // The helper returns the default series and sets default_number through the out
                // parameter, both read from the company connection.
                var ser = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(String.Empty), "DORBEFEN_NcmrTrans", out default_number);
                var DBSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                // Both values are written as strings into row 0 of "@DORBEFEN_ONTR", so Series and
                // DocNum get the defaults found above.
                DBSource.SetValue("Series", 0, ser.ToString());
                DBSource.SetValue("DocNum", 0, default_number.ToString());
            }

            // The checks are separate ifs, but a click carries one MenuUID, so at most one branch
            // runs.
            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
                NcmrTransactionHelper.HandleNewActivity(menuEvent);

            if (menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities")
                NcmrTransactionHelper.HandleRelatedActivity(menuEvent);
        }
    }
}
