/*
 * Handles menu clicks on the DORBEFEN_DownTime form. The before-click handler remembers the form
 * when Add or Find record is chosen, and the after-click handler then works on it. On Add it loads
 * the document series into the preSrsCbx combo and writes the default series and its next number
 * into the header data source. Context-menu row add or delete is passed to AddRow or DeleteRow
 * with a new down-time document, and afterwards focus goes to EditDTxt on the remembered form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.DAL;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    [ReplaceAspects(typeof(ApplicationContextMenuEvent))]
    internal class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Keeps the form only for Add and Find record menus; any other menu leaves mForm as it
        /// was.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == MenuUID.AddRecord || menuEvent.MenuUID == MenuUID.FindRecord)
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == MenuUID.AddRecord)
                {
                    Form addForm = menuEvent.CurrentForm;
                    (addForm.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(DocumentTypeEnum.DORBEFEN_DownTime.ToString(), BoSeriesMode.sf_Add);

                    // GetDefaultSeriesForDocument returns the series and fills number through the
                    // ref argument, so number must start as a writable local.
                    int number = 0;
                    int Serie = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), DocumentTypeEnum.DORBEFEN_DownTime.ToString(), ref number);

                    DBDataSource dbDS_ProductionOrderMain = addForm.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");

                    // Row 0 holds the header record, so writing Series and DocNum there shows the
                    // default series and its number on the new document.
                    dbDS_ProductionOrderMain.SetValue("Series", 0, Serie.ToString());
                    dbDS_ProductionOrderMain.SetValue("DocNum", 0, number.ToString());
                }
                // The context-menu type is checked on every click, including Add and Find, so
                // neither row branch may run.
                if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.RowAdd)
                {
                    AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
                    DisposeContextMenu(menuEvent);
                }
                else if (GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
                {
                    DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
                }
                // Runs whether or not a row branch was taken.
                DisposeContextMenu(menuEvent);

                if (menuEvent.MenuUID == MenuUID.AddRecord || menuEvent.MenuUID == MenuUID.FindRecord)
                {
                    // Uses the form stored by OnMenuClickBefore, not the current form of this
                    // event.
                    FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
                }
            }
            catch (Exception) { throw; }
        }
    }
}
