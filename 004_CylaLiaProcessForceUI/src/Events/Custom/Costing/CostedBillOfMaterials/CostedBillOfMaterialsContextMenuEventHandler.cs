/*
 * Handles context-menu clicks on the form type named in the attribute, with two menu IDs.
 * "ShowAllCol" reads the form's column settings, marks every column visible and writes them back
 * while the form is frozen. "ShowStatic" reads the item, revision and category codes from the
 * form's user data sources and loads a saved configuration for them. If one is found, it opens a
 * "CBOMStatic" form filled from it. COM objects taken along the way are released in finally
 * blocks, and other menu IDs do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsStaticInfo;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterials
{
    using global::System;

    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Database.Queries;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Windows;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
    using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Settings;
    using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterials;
    using CylaLia.ProcessForce.UI.Forms.Custom.Costing.CostedBillOfMaterialsStaticInfo;

    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_CstdBlMts")]
    class CostedBillOfMaterialsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // The two branches are independent; a menu ID that matches neither falls through
                // and the click is ignored.
                if (menuEvent.MenuUID == "ShowAllCol")
                {
                    var currentForm = menuEvent.CurrentForm;
                    try
                    {
                        // The settings are read from this same form before being changed, and are
                        // written back to it afterwards by UpdateColumns.
                        var columnSettingsManager = new ColumnSettingsManager();
                        columnSettingsManager.RetrieveFromForm(currentForm);
                        columnSettingsManager.SetAllColumnsAsVisible();

                        // Freezing holds back redraw during the column update, and the inner
                        // finally unfreezes it even when UpdateColumns throws, so the form is
                        // never left frozen.
                        currentForm.Freeze(true);
                        try
                        {
                            columnSettingsManager.UpdateColumns(currentForm);
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // The form reference is a COM object and is released whether or not the
                        // column update succeeded; any failure is passed on to the caller.
                        Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                    }
                }
                else if (menuEvent.MenuUID == "ShowStatic")
                {
                    // Each COM wrapper on the chain from form to DataSources, UserDataSources and
                    // each Item is kept in its own variable so every one can be released in the
                    // finally block below.
                    var currentForm = menuEvent.CurrentForm;
                    var currentSources = currentForm.DataSources;
                    var userdatasourceLists = currentSources.UserDataSources;

                    var userItemCodeDataSource = userdatasourceLists.Item("ItemCode");
                    var userRevCodeDataSource = userdatasourceLists.Item("RevCode");
                    var userCalcCatCodeDataSource = userdatasourceLists.Item("CstCatCode");

                    try
                    {
                        var currentItemCode = userItemCodeDataSource.ValueEx;
                        var currentRevCode = userRevCodeDataSource.ValueEx;
                        var currentCalcCatCode = userCalcCatCodeDataSource.ValueEx;

                        var loadConfiguration = new SavedCostedBomConfiguration();
                        // The first argument is an empty string and the other three are the codes
                        // read from the form; when this returns false no window is opened and the
                        // click has no visible effect.
                        if (loadConfiguration.LoadConfiguration("", currentItemCode, currentRevCode, currentCalcCatCode))
                        {
                            // The new window is frozen while CostedBillOfMaterialsStaticInfoForm
                            // fills it from the loaded configuration, so the user does not see it
                            // being built.
                            var costedBomStaticInfoWindow = FormDispatcher.Dispatch("CBOMStatic").LoadForm(null);
                            try
                            {
                                costedBomStaticInfoWindow.Freeze(true);
                                CostedBillOfMaterialsStaticInfoForm.LoadConfiguration(costedBomStaticInfoWindow, loadConfiguration);
                            }
                            finally
                            {
                                // Unfreezing and releasing run in finally, so a failed fill leaves
                                // neither a frozen window nor an unreleased reference.
                                costedBomStaticInfoWindow.Freeze(false);
                                Core.DI.Tools.Memory.ReleaseComObject(costedBomStaticInfoWindow);
                            }
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // The objects are released in the reverse of the order they were obtained:
                        // the item data sources first, then their collections, and the form last.
                        Core.DI.Tools.Memory.ReleaseComObject(userCalcCatCodeDataSource);
                        Core.DI.Tools.Memory.ReleaseComObject(userRevCodeDataSource);
                        Core.DI.Tools.Memory.ReleaseComObject(userItemCodeDataSource);
                        Core.DI.Tools.Memory.ReleaseComObject(userdatasourceLists);
                        Core.DI.Tools.Memory.ReleaseComObject(currentSources);
                        Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
