/*
 * Reacts to menu clicks on the DORBEFEN_DownTime form. Before a click with UID 1281 or 1282, the
 * current form is stored in mForm. After the click, that same form gets focus on its EditDTxt
 * field, so the after-handler relies on the before-handler having run for the same click. For UID
 * 1282 it also loads the document series into the preSrsCbx combo and writes the default series
 * and its number into the header data source. Matrix context menu add and delete requests are
 * passed to MatrixContextMenuManager together with a new empty DownTime document.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectRepository.Exceptions;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Logic;
using PostSharp.Aspects.Advices;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.DownTimeReasonCodes;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Handles menu events for the DORBEFEN_DownTime form: fills series and number on add, adds or
    /// deletes table rows from the context menu, and focuses the key field on find and add.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The PostSharp Log aspect records calls into this method; the body only captures the form
        /// and leaves the event unchanged.
        /// </summary>
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged, so the caller sees the original exception and stack trace.
                throw;
            }
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1282")
                {
                   var form = menuEvent.CurrentForm;
                   int docNum = 0;
                   var prSeries = form.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox;

                   // Fills the combo with the series valid in add mode before the default series
                   // is chosen.
                   prSeries.ValidValues.LoadSeries("DORBEFEN_DownTime",
                       SAPbouiCOM.BoSeriesMode.sf_Add);

                   // docNum starts at 0 and is overwritten through the ref argument; the returned
                   // series and that number are then written as strings into row 0 of the header
                   // table.
                   var seriesInt =
                      CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(), "DORBEFEN_DownTime", ref docNum);

                    var dbSource = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");

                    dbSource.SetValue("Series", 0,  seriesInt.ToString());
                    dbSource.SetValue("DocNum", 0, docNum.ToString());

                }

                // Both branches create an empty DownTime document through the factory and hand it
                // to the manager along with the event.
                MatrixContextMenuManager.ContextMenuEventType contextMenuEventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
                if (contextMenuEventType == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    IDownTime downTime = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DownTime) as IDownTime;
                    MatrixContextMenuManager.AddRow(menuEvent, downTime);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }

                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                    MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    IDownTime downTime = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DownTime) as IDownTime;
                    MatrixContextMenuManager.DeleteRow(menuEvent, downTime);
                }

                // Runs on every menu click that reaches this handler, whatever its type.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // mForm is the form saved in OnMenuClickBefore for these same UIDs.
                    API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
