/*
 * Handles menu clicks on the downtime form. Before a click on menu "1281" or "1282" it stores the
 * current form in mForm; after the click it prepares that form and routes matrix context-menu
 * actions. For "1282" it loads the document's series into the combo box and writes the default
 * series and its number into the header data source. Add and delete actions go to
 * MatrixContextMenuManager with a new downtime document, then the context menu is disposed and
 * focus moves to EditDTxt on the stored form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.DownTime;
    using CylaLia.ProcessForce.API.UI.Tools;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    [EnableEvent("DORBEFEN_DownTime")]
    internal class DownTimeMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored so the after handler focuses this form rather than whatever form is
                // current later.
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1282")
            {
                var form = menuEvent.CurrentForm;

                ((form.Items.Item("preSrsCbx").Specific) as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(
                    "DORBEFEN_DownTime",
                    SAPbouiCOM.BoSeriesMode.sf_Add);

                int resultOut = 0;
                // resultOut is filled through the ref parameter alongside the returned series, and
                // it becomes DocNum below.
                int save = DocumentsHelper.GetDefaultSeriesForDocument(
                               CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty),
                               "DORBEFEN_DownTime",
                               ref resultOut)
                           ;
                // Row 0 holds the header record, so both values land on the document being added.
                SAPbouiCOM.DBDataSource ds = form.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                ds.SetValue("Series", 0, save.ToString());
                ds.SetValue("DocNum", 0, resultOut.ToString());
            }

            // Each branch creates its own downtime document object for the row operation.
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(
                    menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ctDownTime) as
                        IDownTime);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                     MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(
                    menuEvent,
                    UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ctDownTime) as
                        IDownTime);
            }

            MatrixContextMenuManager.DisposeContextMenu(menuEvent);

            // mForm was set in OnMenuClickBefore for these same ids.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(
                    mForm,
                    "EditDTxt");
            }
        }
    }
}
