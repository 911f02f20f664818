/*
 * Handles menu clicks on forms bound to "DORBEFEN_DownTime". Before menu "1281" or "1282" runs,
 * the current form is stored in mForm. After "1282", the series combo is filled and the default
 * series and document number are written to the "@DORBEFEN_ODTM" header. Matrix context-menu add
 * or delete actions change a row using a fresh down-time document. Both menus then move focus to
 * "EditDTxt" on the stored form, so the after step relies on the before step.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    #region Using Directives
    using System;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.DownTime;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using SAPbouiCOM;
    #endregion

    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Remembers the form for OnMenuClickAfter; any other menu ID leaves mForm unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                    mForm = menuEvent.CurrentForm;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                    Form form = menuEvent.CurrentForm;
                    (form.Items.Item("preSrsCbx").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_DownTime", BoSeriesMode.sf_Add);
                    int parsedDocentry = 0;
                    // parsedDocentry starts at 0 and is filled through ref, so if the helper
                    // leaves it unchanged, DocNum below is written as "0".
                    int seriesIndex = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_DownTime", ref parsedDocentry);
                    SAPbouiCOM.DBDataSource dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                    dbDataSource.SetValue("Series", 0, seriesIndex.ToString());
                    dbDataSource.SetValue("DocNum", 0, parsedDocentry.ToString());
                }
                // Checked on every menu event, not only "1282"; the else branch asks for the event
                // type a second time.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    // A new empty document from the factory goes to the row manager; the as cast
                    // yields null if the factory returns another type.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CPFUDO_DownTime) as IDownTime);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CPFUDO_DownTime) as IDownTime);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                // Uses mForm from OnMenuClickBefore, which need not be this event's CurrentForm.
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
