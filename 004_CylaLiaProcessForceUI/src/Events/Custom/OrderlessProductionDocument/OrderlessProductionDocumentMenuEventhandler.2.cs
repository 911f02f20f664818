/*
 * Reacts to menu commands on the orderless production form. Before menus 1281 and 1282 run, the
 * form is kept in mForm, so that afterwards focus can be put on its "codeEdt" field. After 1282
 * the header also gets the default series and a document number. After any menu, matrix
 * context-menu commands that insert or delete a row are passed to MatrixContextMenuManager with a
 * new document object, and the temporary context menu is then removed.
 */
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.ModuleManagement;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.ProcessForce.API.Documents;


namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    class OrderlessProductionDocumentMenuEventhandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is stored here because the after-click step reads mForm, not the
                // event's form, when setting focus.
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {

                    if (menuEvent.MenuUID == "1282")
                    {
                        var orderlessPrdoductionDocument = (UIUDOBean)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProdcutionDocument);
                        orderlessPrdoductionDocument.LoadFromForm(menuEvent.CurrentForm);
                        Form form = menuEvent.CurrentForm;                        
                        (form.Items.Item("Series").Specific as ComboBox).ValidValues.LoadSeries("DORBEFEN_OlProd", BoSeriesMode.sf_Add);
                        int num = 0;
                        int series = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_OlProd", ref num);
                        DBDataSource dBDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OPRD");
                        dBDataSource.SetValue("Series", 0, series.ToString());
                        dBDataSource.SetValue("DocNum", 0, num.ToString());
                        orderlessPrdoductionDocument.LoadToForm(menuEvent.CurrentForm);
                    }
                    FormTools.SetFocusOnEditTextItem(mForm, "codeEdt");
                }
                // Row insert and delete arrive through the matrix context menu, and each gets its
                // own empty document object for the manager to work on.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.InsertRow)
                {
                    IOrderlessProductionDocument orderlessProductionDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProdcutionDocument) as IOrderlessProductionDocument;
                    MatrixContextMenuManager.AddRow(menuEvent, orderlessProductionDocument);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otOrderlessProdcutionDocument) as IOrderlessProductionDocument);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            catch (UDOException ex)
            {
                // Only UDOException is caught and shown on the status bar; any other exception
                // passes to the caller.
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

        }

    }
}
