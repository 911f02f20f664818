/*
 * Reacts to menu clicks on the down time document form. Before menus 1281 or 1282 run, it stores
 * the current form in mForm. After they run, it moves focus to EditDTxt on that stored form, so
 * the before step must have fired first. After menu 1282 it also loads series valid for adding
 * into the preSrsCbx combo and writes the default series and its number into the header data
 * source. Add and delete clicks from the matrix context menu go to MatrixContextMenuManager, along
 * with a new down time document object.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Application;
using CylaLia.ProcessForce.API.Documents.Reports;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Documents.DownTime;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.DataAccess.Queries;
using CylaLia.ProcessForce.UI.Forms.Documents.Reports;
using CylaLia.ProcessForce.UI.Forms.Master.DownTimeReasonCode;
using CylaLia.ProcessForce.UI.Forms.Master.OperationList;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent(UDO.DownTimeHeader)]
    class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        [LogAspect]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (string.Equals(menuEvent.MenuUID, "1281") || string.Equals(menuEvent.MenuUID, "1282"))
                {
                    // Stored here because OnMenuClickAfter reads mForm rather than the form
                    // carried by its own event.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogAspect]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (string.Equals(menuEvent.MenuUID, "1282"))
                {
                    var Form = menuEvent.CurrentForm;
                    var cbx = (Form.Items.Item("preSrsCbx").Specific as ComboBox);
                    // Only series valid in add mode are offered in the combo.
                    cbx.ValidValues.LoadSeries(UDO.DownTimeHeader, BoSeriesMode.sf_Add);
                    var objNum = 0;
                    // objNum starts at 0 and is filled by reference with the number that goes with
                    // the returned default series.
                    var objSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), UDO.DownTimeHeader,
                        ref objNum);
                    // Both values go into row 0 of the header data source, so the Series and
                    // DocNum fields show them on the new document.
                    Form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM").SetValue("Series", 0, objSeries.ToString());
                    Form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM").SetValue("DocNum", 0, objNum.ToString());
                }

                // For each add or delete click, a new down time document object is created and
                // passed as IDownTime to the manager that changes the matrix row.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                if (string.Equals(menuEvent.MenuUID, "1281") || string.Equals(menuEvent.MenuUID, "1282"))
                {
                    // Uses the form captured in OnMenuClickBefore, not the form on this event.
                    FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
