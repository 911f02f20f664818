/*
 * Handles menu clicks on the DORBEFEN_DownTime form. Before menu "1281" or "1282" runs, it stores
 * the current form in mForm. Afterwards it fills the series and number for "1282", sends matrix
 * add-row and delete commands to MatrixContextMenuManager with a fresh down-time document, and
 * focuses EditDTxt. The before-handler must run first, since focus is set on the form it saved.
 */
using System;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    [EnableEvent("DORBEFEN_DownTime")]
    class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                Form form = menuEvent.CurrentForm;
                ComboBox preSrsCbx = form.Items.Item("preSrsCbx").Specific as ComboBox;
                // Loading in add mode offers the series that can be chosen for a new document.
                preSrsCbx.ValidValues.LoadSeries("DORBEFEN_DownTime", BoSeriesMode.sf_Add);
                Int32 sNumb = 0;
                // Returns the default series and writes its next number into sNumb through ref;
                // both go into row 0 of the header source.
                Int32 defSer = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_DownTime", ref sNumb);
                DBDataSource docSrc = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                docSrc.SetValue("Series", 0, defSer.ToString());
                docSrc.SetValue("DocNum", 0, sNumb.ToString());
            }
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                // An empty down-time document from the factory is handed to the manager as the row
                // target.
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
            }
            // Runs after every click here, whatever menu was used.
            MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Uses the form saved before the click, not menuEvent.CurrentForm.
                FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
            }
        }
    }
}
