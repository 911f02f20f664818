/*
 * Reacts to menu clicks on DORBEFEN_NcmrTrans forms after the click has been handled; the
 * before-click hook does nothing. Menu 1282 reloads the series combo and fills the header's Series
 * and DocNum. Two custom menu IDs are passed on to NcmrTransactionHelper. All three checks compare
 * the same MenuUID against different strings, so at most one branch runs per click.
 */
using CylaLia.ProcessForce.Models;
using CylaLia.Core.DI.Documents;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UDO;
using CylaLia.ProcessForce.Diagnostics;
using CylaLia.ProcessForce.Events;
using CylaLia.ProcessForce.Events.Data;
using CylaLia.ProcessForce.JobStatus;
using CylaLia.ProcessForce.Queries.Materials;
using SAPbouiCOM;
using Services = CylaLia.Core.DI.Services;
using PfDi = CylaLia.ProcessForce.DI;
using CylaLia.ProcessForce.UI.Forms.OnTransaction;
using CylaLia.Core.Connection;
using CylaLia.Core.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    /// <summary>
    /// Handles menu clicks only for forms of type DORBEFEN_NcmrTrans.
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                ((ComboBox)menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific).ValidValues.LoadSeries("DORBEFEN_NcmrTrans", BoSeriesMode.sf_Add);
                int result = 0;
                // result starts at 0 and is passed by ref, so DocNum becomes "0" unless
                // GetDefaultSeriesForDocument writes another value into it.
                string defaultserie = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_NcmrTrans", ref result, null).ToString();
                DBDataSource _headerSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");

                // Both values are written as strings to row 0 of the @DORBEFEN_ONTR header data
                // source.
                _headerSource.SetValue("Series", 0, defaultserie);
                _headerSource.SetValue("DocNum", 0, result.ToString());
            }
            // Creating an activity and listing related activities are delegated to
            // NcmrTransactionHelper, which receives the whole menu event.
            if(menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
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
