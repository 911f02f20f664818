/*
 * Handles clicks on the "DORBEFEN_NcmrTrans" form after the menu action has run, checking the menu
 * ID against three values in turn. For "1282", it reloads the series combo box for add mode, then
 * writes the default series and its document number into the first row of the "@DORBEFEN_ONTR"
 * data source. The two custom menu IDs are handed to NcmrTransactionHelper, which creates a new
 * activity or handles related activities.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    /// <summary>
    /// Bound to the form type "DORBEFEN_NcmrTrans"; handles the menu events raised on that form.
    /// </summary>
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal class NcmrTransactionContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log(AttributeExclude = true)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log(AttributeExclude = true)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    var ComboBox = menuEvent.CurrentForm.Items.Item("SeriesCmb").Specific as SAPbouiCOM.ComboBox;
                    // The series list is loaded for add mode, so the combo box offers the series
                    // that apply to a new document.
                    ComboBox.ValidValues.LoadSeries("DORBEFEN_NcmrTrans", SAPbouiCOM.BoSeriesMode.sf_Add);
                    int number = 0;
                    // The series is the return value, and the document number comes back through
                    // the ref argument, which starts at 0.
                    int series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_NcmrTrans", ref number);
                    var dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_ONTR");

                    // Row 0 holds the header record; both values are written as strings.
                    dataSource.SetValue("Series", 0, series.ToString());
                    dataSource.SetValue("DocNum", 0, number.ToString());
                }
                if (menuEvent.MenuUID == "DORBEFEN_NcmrTransCreateActivity")
                {
                    NcmrTransactionHelper.HandleNewActivity(menuEvent);
                }
                if(menuEvent.MenuUID == "DORBEFEN_NcmrTransRelatedActivities")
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
