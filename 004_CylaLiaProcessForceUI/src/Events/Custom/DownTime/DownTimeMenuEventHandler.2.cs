/*
 * Handles menu clicks on the DORBEFEN_DownTime form. Before menu 1281 or 1282 runs, it stores the
 * current form in mForm. After a click, menu 1282 loads add-mode series into the "preSrsCbx" combo
 * and writes the default series and number into header row 0 of @DORBEFEN_ODTM. Add and Delete
 * context-menu events go to MatrixContextMenuManager with a new DownTime document, and then the
 * context menu is disposed. The after handler needs the before handler to have run for the same
 * menu, because it focuses "EditDTxt" on the stored form.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.DownTime;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using static CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTime
{
    /// <summary>
    /// Bound to the DORBEFEN_DownTime form; menus "1281" and "1282" are the ones the form treats as
    /// find and add.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DownTime")]
    class DownTimeMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // mForm is inherited, not declared here, and only these two menus refresh it.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {   //set a default series
                if (menuEvent.MenuUID == "1282")
                {
                    var matrixSF = menuEvent.CurrentForm;
                    var combo = matrixSF.Items.Item("preSrsCbx").Specific as SAPbouiCOM.ComboBox;
                    // The combo gets the form's add-mode series as valid values before the header
                    // row receives its default series.
                    combo.ValidValues.LoadSeries("DORBEFEN_DownTime", SAPbouiCOM.BoSeriesMode.sf_Add);

                    int docNum = 0;
                    // docNum is passed by ref, so the helper writes the document number back
                    // alongside the returned series.
                    int docSerie = CylaLia.Core.DI.Tools.DocumentsHelper.GetDefaultSeriesForDocument(CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty), "DORBEFEN_DownTime", ref docNum, null);
                    var dataSource = matrixSF.DataSources.DBDataSources.Item("@DORBEFEN_ODTM");
                    // Row 0 is the single header row of @DORBEFEN_ODTM.
                    dataSource.SetValue("Series", 0, docSerie.ToString());
                    dataSource.SetValue("DocNum", 0, docNum.ToString());
                }
                // A menu event that is neither Add nor Delete skips both branches and reaches only
                // the disposal below.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DownTime) as IDownTime);
                }
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Focus goes to the form captured in OnMenuClickBefore, not to the event's
                    // current form.
                    FormTools.SetFocusOnEditTextItem(mForm, "EditDTxt");
                }
            }
            catch (Exception ex)
            {
                // throw; rethrows the original exception with its stack trace intact.
                throw;
            }


        }
    }
}
