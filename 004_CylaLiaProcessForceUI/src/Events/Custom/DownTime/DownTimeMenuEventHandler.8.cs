/*
 * Handles menu clicks on down-time forms. Before menu 1281 or 1282 runs, it saves the current form
 * in mForm. After menu 1282, it loads the add-mode series into the preSrsCbx combo box and writes
 * the default series and document number into the header data source. After any menu,
 * MatrixContextMenuManager classifies the click to add or delete a matrix row using a new
 * down-time document, and the context menu is disposed. Finally, for 1281 or 1282, focus goes to
 * EditDTxt on the saved form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using UDOFactory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Handlers in this class act only on forms of the DORBEFEN_DownTime object type.
    /// </summary>
    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The form is saved here because the after handler sets focus on mForm instead of
            // reading CurrentForm again.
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
                (form.Items.Item("preSrsCbx").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_DownTime", BoSeriesMode.sf_Add);

                // The helper fills docNum by reference along with the series it returns; if it
                // does not set docNum, 0 is written.
                int docNum = 0;
                int series = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_DownTime", ref docNum);

                var dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                dataSource.SetValue("Series", 0, series.ToString());
                dataSource.SetValue("DocNum", 0, docNum.ToString());
            }

            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.Add:
                    // Each row operation gets a newly created down-time document from the factory.
                    MatrixContextMenuManager.AddRow(menuEvent, UDOFactory.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.DownTime) as IDownTime);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                    break;

                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    MatrixContextMenuManager.DeleteRow(menuEvent, UDOFactory.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.DownTime) as IDownTime);
                    break;

                default:
                    break;
            }

            MatrixContextMenuManager.DisposeContextMenu(menuEvent);

            // This matches the before handler's condition, so mForm holds the form that was
            // current when this click began.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
            }
        }
    }
}
