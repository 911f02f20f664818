/*
 * Handles clicks on the costed bill-of-materials form's context menu after they fire, acting on
 * just two menu IDs. "ShowAllCol" reads the form's column settings into a ColumnSettingsManager,
 * marks every column visible and writes them back to the same form while it is frozen.
 * "ShowStatic" reads the item, revision and cost-category codes from the form's user data sources,
 * loads the matching saved costed-BOM configuration and, when one loads, opens a "CBOMStatic" form
 * filled from it. Any exception is reported through ExceptionHandler.RegisterError, and each COM
 * object taken from the form is released in a finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsStaticInfo;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterials
{
    /// <summary>
    /// Runs only for forms of type DORBEFEN_CstdBlMts, the costed bill-of-materials screen.
    /// </summary>
    [EnableEvent("DORBEFEN_CstdBlMts")]
    class CostedBillOfMaterialsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public CostedBillOfMaterialsContextMenuEventHandler()
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Any other menu ID falls through both branches and does nothing.
            if (menuEvent.MenuUID == "ShowAllCol")
            {
                Form form = menuEvent.CurrentForm;
                try
                {
                    // The order matters: settings are captured from this form, switched to
                    // all-visible, and only then applied back to the same form.
                    ColumnSettingsManager manager = new ColumnSettingsManager();
                    manager.RetrieveFromForm(form);
                    manager.SetAllColumnsAsVisible();
                    // Freezing suspends redraws during the update, and the inner finally unfreezes
                    // the form even if UpdateColumns throws, before the outer catch reports the
                    // error.
                    form.Freeze(true);
                    try
                    {
                        manager.UpdateColumns(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Releases the form's COM object even when an exception was caught above.
                    form.ReleaseComObject();
                }
            }
            else if (menuEvent.MenuUID == "ShowStatic")
            {
                // These COM objects are fetched before the try so that the finally below can
                // release every one of them.
                Form form = menuEvent.CurrentForm;
                var dataSources = form.DataSources;
                var UDataSources = dataSources.UserDataSources;
                var itemCodeUds = UDataSources.Item("ItemCode");
                var revCodeUds = UDataSources.Item("RevCode");
                var costCatCodeUds = UDataSources.Item("CstCatCode");
                try
                {
                    var itemCode = itemCodeUds.ValueEx;
                    var revCode = revCodeUds.ValueEx;
                    var costCatCode = costCatCodeUds.ValueEx;

                    SavedCostedBomConfiguration staticInformation = new SavedCostedBomConfiguration();
                    // The first argument is an empty string. If no configuration loads, the method
                    // returns false, no form opens and no message is shown.
                    if (staticInformation.LoadConfiguration("", itemCode, revCode, costCatCode))
                    {
                        Form newForm = Core.UI.Forms.FormDispatcher.Dispatch("CBOMStatic").LoadForm();
                        try
                        {
                            // The freeze sits inside the try, so the finally unfreezes and
                            // releases the new form even if LoadConfiguration throws.
                            newForm.Freeze(true);
                            CostedBillOfMaterialsStaticInfoForm.LoadConfiguration(newForm, staticInformation);
                        }
                        finally
                        {
                            newForm.Freeze(false);
                            newForm.ReleaseComObject();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Objects are released in reverse order of acquisition: the value objects
                    // first, then their collections, and the form last.
                    costCatCodeUds.ReleaseComObject();
                    revCodeUds.ReleaseComObject();
                    itemCodeUds.ReleaseComObject();
                    UDataSources.ReleaseComObject();
                    dataSources.ReleaseComObject();
                    form.ReleaseComObject();
                }
            }
        }
    }
}
