/*
 * Responds to menu clicks on the DORBEFEN_NcmrTrans form; clicks before the action do nothing.
 * After menu 1282 it loads the form's series list for add mode and writes a default series and
 * number into the header. Two custom menu IDs pass the event to NcmrTransactionHelper to create an
 * activity or show related ones.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Base;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log(AttributeExclude = true)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        [Log(AttributeExclude = true)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            if (menuEvent.MenuUID == "1282")
            {
                ((ComboBox)(menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific)).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                int series = 0;
                // The helper's return value and the number it writes through the ref argument are
                // used separately below.
                var defaultNbr =  CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), "DORBEFEN_NcmrTrans", ref series);
                var seriesDS = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");
                // Row 0 is the header record; the returned value goes to Series and the ref output
                // goes to DocNum.
                seriesDS.SetValue("Series", 0, defaultNbr.ToString());
                seriesDS.SetValue("DocNum", 0, series.ToString());
            }

            // The checks are independent ifs, but a MenuUID can match only one of them.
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
}
