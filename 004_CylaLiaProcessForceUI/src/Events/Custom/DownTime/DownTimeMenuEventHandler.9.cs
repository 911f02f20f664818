/*
 * Handles menu clicks on the DORBEFEN_DownTime form. The before-click step stores the current form
 * in mForm for menus 1281 and 1282. The after-click step does four things in order: it fills the
 * series and document number for menu 1282, sends matrix context-menu inserts and deletes through
 * a down-time bean, releases the context menu, and then focuses EditDTxt on the stored form. The
 * focus call reads mForm rather than the event's form, so the before step must have run for the
 * same click.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DownTime")]
    class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;    
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                var form = menuEvent.CurrentForm;
                (form.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries("DORBEFEN_DownTime", BoSeriesMode.sf_Add);
                int series = 0;
                // The return value becomes the Series field and the ref argument becomes DocNum.
                // Because series starts at 0, DocNum is "0" if the helper leaves it unchanged.
                var seriesDefault = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_DownTime", ref series);
                SAPbouiCOM.DBDataSource dbds = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                dbds.SetValue("Series", 0, seriesDefault.ToString());
                dbds.SetValue("DocNum", 0, series.ToString());
            }
            // Both branches create an empty down-time bean only to hand it to the matrix manager,
            // which adds or removes the row.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Insert)
            {
                IDownTime downtime = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ODTM) as IDownTime;
                MatrixContextMenuManager.AddRow(menuEvent, downtime);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                IDownTime downtime = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ODTM) as IDownTime;
                MatrixContextMenuManager.DeleteRow(menuEvent, downtime);
            }

            MatrixContextMenuManager.DisposeContextMenu(menuEvent);

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
        }

    }
}
