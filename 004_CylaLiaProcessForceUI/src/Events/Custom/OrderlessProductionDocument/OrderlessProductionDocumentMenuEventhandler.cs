/*
 * Handles menu clicks on the form selected by the EnableEvent attribute. Before a 1281 or 1282
 * click, the current form is stored in mForm. After it, a 1282 click rebuilds the document,
 * reloads the series list and writes the default series and number into the header data source,
 * and both clicks move focus to the code field. The same after-click handler adds or deletes
 * matrix rows through MatrixContextMenuManager with a new document object, then disposes the
 * context menu.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentMenuEventhandler : ApplicationContextMenuEvent
    {
        #region Menu Events
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only these two menu IDs store the form. The after-click handler relies on this to
            // set focus on the same form.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                mForm = menuEvent.CurrentForm;
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    if (menuEvent.MenuUID == "1282")
                    {
                        CylaLia.ProcessForce.API.Core.UIUDOBean document =
                            UdoFactoryClass.CreateDocument(string.Empty,
                                CylaLia.ProcessForce.API.Core.ObjectTypes.otOrderlessProdcutionDocument);

                        // Reads the form's values into the document before the data source is
                        // changed; LoadToForm below writes them back.
                        document.LoadFromForm(menuEvent.CurrentForm);

                        var uiForm = menuEvent.CurrentForm;
                        (uiForm.Items.Item("Series").Specific as SAPbouiCOM.ComboBox).ValidValues.LoadSeries(
                            "DORBEFEN_OlProd", SAPbouiCOM.BoSeriesMode.sf_Add);


                        // Starts at 0 and is filled through the ref argument.
                        var defaultDocNumber = 0;
                        var defaultNumberingSeries =
                            CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(
                                CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty),
                                "DORBEFEN_OlProd", ref defaultDocNumber);
                        // Row 0 is the header record of this data source.
                        var dbDataSource = uiForm.DataSources.DBDataSources.Item("@DORBEFEN_OPRD");
                        dbDataSource.SetValue("Series", 0, defaultNumberingSeries.ToString());
                        dbDataSource.SetValue("DocNum", 0, defaultDocNumber.ToString());
                        document.LoadToForm(menuEvent.CurrentForm);
                    }
                    // Runs for both menu IDs and uses the form stored in OnMenuClickBefore, not
                    // the event's form.
                    CylaLia.ProcessForce.API.UI.Tools.FormTools.SetFocusOnEditTextItem(mForm, "codeEdt");
                }

                // Checked on every menu click, not only 1281 or 1282. Add and delete are exclusive
                // because of the else if.
                if ((CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(
                    menuEvent)) == CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument document =
                        UdoFactoryClass.CreateDocument(string.Empty,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.otOrderlessProdcutionDocument);

                    Events.Helpers.MatrixContextMenuManager.AddRow(menuEvent, document);
                    Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }
                else if ((CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(
                              menuEvent)) == CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // Converted with as, while the add branch assigns the result directly.
                    var document =
                        (UdoFactoryClass.CreateDocument(string.Empty,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.otOrderlessProdcutionDocument)) as
                            CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument
                                .IOrderlessProductionDocument;

                    CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.DeleteRow(
                        menuEvent, document);

                    // The context menu is disposed only after the row has been deleted.
                    Events.Helpers.MatrixContextMenuManager.DisposeContextMenu(menuEvent);

                }



            }
            catch (CylaLia.ProcessForce.API.Core.UDOException exc)
            {
                // Only UDOException is caught and shown briefly as an error. Any other exception
                // propagates.
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, SAPbouiCOM.BoMessageTime.bmt_Short,
                         SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        #endregion
    }
}
