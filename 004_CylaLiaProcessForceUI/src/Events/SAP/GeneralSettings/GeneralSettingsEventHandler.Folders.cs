/*
 * Adds a row of extra folder tabs to the general settings form, switches between them and sets the
 * pane ranges of two rectangles. SetFolders hides three existing tabs and adds one top-level tab
 * beside item "540002041". It then adds a second row of twelve tabs, groups them, binds them to
 * the "FolderUds" data source and returns the form to pane 3. SwitchFolders turns a clicked item
 * id into a form pane level in 100001–100013; items show only when that level lies in their
 * FromPane..ToPane range. COM objects taken from the form are released in finally blocks,
 * specifics before their items and the items collection last.
 */
using System;

using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.Common;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Packages;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using static CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.SAP.GeneralSettings
{
    partial class GeneralSettingsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Maps the id of a clicked item to a pane level; an id not listed matches no case and
        /// leaves the form unchanged. Two ids, "PrcFrcTab" and "PFrGenTab", both lead to pane
        /// 100008.
        /// </summary>
        private void SwitchFolders(Form form, string itemId)
        {
            switch (itemId)
            {
                // The top-level tab opens pane 100008, sets the two warehouse time fields'
                // editability from their checkboxes and selects PFrGenTab so the second row shows
                // a selected tab.
                case "PrcFrcTab":
                    form.PaneLevel = 100008;
                    var itemsCollection = form.Items;
                    var chbDateExpItem = itemsCollection.Item("ExpDateCbx");//Limit time to keep expired warehouse
                    var chbDateExpSpecific = chbDateExpItem.Specific as CheckBox;
                    var chbDateKonItem = itemsCollection.Item("ConDateCbx");
                    var chbDateKonSpecific = chbDateKonItem.Specific as CheckBox;
                    var expWareHouseTimeItem = itemsCollection.Item("wpexEdt"); //Limit time to keep expired warehouse
                    var conWareHouseTimeItem = itemsCollection.Item("wpcoEdt"); //Limit time to keep expended BP components warehouse
                    var pfrGen = itemsCollection.Item("PFrGenTab");
                    var pfrGenSpecific = pfrGen.Specific as Folder;
                    try
                    {
                        // The mode argument -1 sets every mode bit, so the rule holds in all form
                        // modes. For example, an unchecked "ExpDateCbx" gives mvb_False and
                        // "wpexEdt" becomes read-only.
                        expWareHouseTimeItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, chbDateExpSpecific.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                        conWareHouseTimeItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, chbDateKonSpecific.Checked ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
                        pfrGenSpecific.Select();
                    }
                    finally
                    {

                        // Runs even if a lookup or attribute call above throws, so no COM
                        // reference from this case outlives the call.
                        ReleaseComObject(pfrGenSpecific);
                        ReleaseComObject(pfrGen);

                        ReleaseComObject(conWareHouseTimeItem);
                        ReleaseComObject(expWareHouseTimeItem);
                        ReleaseComObject(chbDateKonSpecific);
                        ReleaseComObject(chbDateKonItem);
                        ReleaseComObject(chbDateExpSpecific);
                        ReleaseComObject(chbDateExpItem);

                        ReleaseComObject(itemsCollection);
                    }
                    break;
                case "PFrGenTab":
                    form.PaneLevel = 100008;
                    break;
                case "PFInvTab":
                    form.PaneLevel = 100001;
                    break;
                case "PFrLcpTab":
                    form.PaneLevel = 100002;
                    break;
                case "PFrMOrTab":
                    form.PaneLevel = 100003;
                    break;
                case "PFrMrpTab":
                    form.PaneLevel = 100004;
                    break;
                case "PFrQcTab":
                    form.PaneLevel = 100005;
                    break;
                case "PFrCstTab":
                    form.PaneLevel = 100006;
                    break;
                case "SubTab":
                    form.PaneLevel = 100007;
                    break;
                case "PDC":
                    form.PaneLevel = 100009;
                    break;
                case "SupScTab":
                    form.PaneLevel = 100010;
                    break;
                case "AE":
                    form.PaneLevel = 100011;
                    break;
                case "PFrPmTab":
                    form.PaneLevel= 100012;
                    break;
                case "ShRepTab":
                    form.PaneLevel = 100013;
                    break;
                // This id changes no pane level; it only disables item "234000008". The form is
                // frozen so the change is drawn once.
                case "234000001":
                    {
                        // The catch below discards any exception, so a failure in this case never
                        // leaves the handler.
                        try
                        {
                            form.Freeze(true);
                            Items itemsToFreezeForm = form.Items;
                            Item SiteUserNamesDataTable = itemsToFreezeForm.Item("234000008");
                            try
                            {
                                SiteUserNamesDataTable.Enabled = false;
                            }
                            finally
                            {
                                // The form is unfrozen first, inside the inner finally, so it
                                // redraws even when setting Enabled throws.
                                form.Freeze(false);
                                ReleaseComObject(SiteUserNamesDataTable);
                                ReleaseComObject(itemsToFreezeForm);
                            }
                        }
                        catch (Exception)
                        {


                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Builds the extra tabs once per form. It reads the geometry of item "540002041" and also
        /// looks up items "17", "18", "33" and "45", so all of these must be on the form.
        /// </summary>
        private void SetFolders(Form form)
        {
            var formItemsCollection = form.Items;
            var infoFpmItem = formItemsCollection.Item("540002041");
            try
            {
                // These existing tabs are hidden rather than removed, so their items stay on the
                // form.
                var tabsForDeletion = new[] { "17", "18", "33" };

                foreach (string tabItemId in tabsForDeletion)
                {
                    // Each tab is released right after it is hidden, so the loop holds only one
                    // extra reference at a time.
                    var tabItem = formItemsCollection.Item(tabItemId);
                    try
                    {
                        tabItem.Visible = false;
                    }
                    finally
                    {
                        ReleaseComObject(tabItem);
                    }
                }

                // The new top-level tab copies this tab's size and sits just to its right.
                int pmfTop = infoFpmItem.Top;
                int pmfLeft = infoFpmItem.Left;
                int pmfHeight = infoFpmItem.Height;
                int pmfWidth = infoFpmItem.Width;

                // The Cost licence result is passed to CreateItem only for the top-level tab; the
                // row tabs pass true in that position.
                bool hasCostAccounting = PermissionsManager.HasCurrentlyLoggedUserPFLicenceType(RequiredLicenceType.Cost);

                // Created with pane range 0..0 and before any widening, so it keeps the original
                // width of "540002041".
                var tabPrcFrcItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PrcFrcTab", pmfLeft + pmfWidth, pmfTop, pmfHeight, pmfWidth, 0, 0, hasCostAccounting, true);
                var tabPrcFrcSpecific = tabPrcFrcItem.Specific as Folder;

                // Narrow tabs are widened by 26.5% for the second row. For example, a width of 80
                // gives (int)(101.2) = 101, while a width of 85 or more is kept.
                if (pmfWidth < 85)
                {
                    pmfWidth = (int)(1.265 * pmfWidth);
                }

                // Second-row tabs start at x = 10 and step by the tab width at y = 30. With width
                // 101, PFInvTab sits at 111, PFrMOrTab at 212 and AE at 919. Their pane range
                // starts at 100001, so they show only on the module's panes.
                var tabPFrGenItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PFrGenTab", 10, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabPFrGenSpecific = tabPFrGenItem.Specific as Folder;
                // Each folder's DataBind is kept so it can be bound after all tabs exist and then
                // released.
                var tabPFrGenDataBind = tabPFrGenSpecific.DataBind;
                var tabPFInvItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PFInvTab", 10 + pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabPFInvSpecific = tabPFInvItem.Specific as Folder;
                var tabPFInvDataBind = tabPFInvSpecific.DataBind;
                var tabPFrMOrItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PFrMOrTab", 10 + 2 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabPFrMOrSpecific = tabPFrMOrItem.Specific as Folder;
                var tabPFrMOrDataBind = tabPFrMOrSpecific.DataBind;
                var tabPFrMrpItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PFrMrpTab", 10 + 3 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabPFrMrpSpecific = tabPFrMrpItem.Specific as Folder;
                var tabPFrMrpDataBind = tabPFrMrpSpecific.DataBind;
                var tabPFrQcItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PFrQcTab", 10 + 4 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabPFrQcSpecific = tabPFrQcItem.Specific as Folder;
                var tabPFrQcDataBind = tabPFrQcSpecific.DataBind;
                var tabPFrCstItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PFrCstTab", 10 + 5 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabPFrCstSpecific = tabPFrCstItem.Specific as Folder;
                var tabPFrCstDataBind = tabPFrCstSpecific.DataBind;
                var tabSubItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "SubTab", 10 + 6 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabSubSpecific = tabSubItem.Specific as Folder;
                var tabSubDataBind = tabSubSpecific.DataBind;
                var tabScItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "SupScTab", 10 + 7 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabScSpecific = tabScItem.Specific as Folder;
                var tabScDataBind = tabScSpecific.DataBind;
                var tabPDCItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PDC", 10 + 8 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabPDCSpecific = tabPDCItem.Specific as Folder;
                var tabPDCDataBind = tabPDCSpecific.DataBind;
                // The AE tab sits lower, at top 49, in the browser client and at 30 in the other
                // client types.
                int topAEItem = ConnectionHolder.Application.ClientType != BoClientType.ct_Browser ? 30 : 49;
                var tabAEItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "AE", 10 + 9 * pmfWidth, topAEItem, pmfHeight, pmfWidth, 100001, 100013, true, true);
                var tabAESpecific = tabAEItem.Specific as Folder;
                var tabAEDataBind = tabAESpecific.DataBind;
                // Item "45" is fetched only so it can be selected once the new tabs are in place.
                var captionItem = formItemsCollection.Item("45");
                var captionSpecific = captionItem.Specific as Folder;
                var tabPFrPmItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "PFrPmTab", 10 + 10 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 1000013, true, true);
                var tabPFrPmSpecific = tabPFrPmItem.Specific as Folder;
                var tabPFrPmDataBind = tabPFrPmSpecific.DataBind;
                var tabShRepItem = CreateItem(formItemsCollection, BoFormItemTypes.it_FOLDER, "ShRepTab", 10 + 11 * pmfWidth, 30, pmfHeight, pmfWidth, 100001, 1000013, true, true);
                var tabShRepSpecific = tabShRepItem.Specific as Folder;
                var tabShRepDataBind = tabShRepSpecific.DataBind;
                try
                {
                    // GroupWith names an item that must already exist, which is why every tab is
                    // created before any grouping. Each row tab joins the group through the tab
                    // created before it. All of them bind to the same "FolderUds" source with an
                    // empty table name.
                    tabPrcFrcSpecific.GroupWith("540002041");
                    tabPFrGenDataBind.SetBound(true, "", "FolderUds");

                    tabPFInvSpecific.GroupWith("PFrGenTab");
                    tabPFInvDataBind.SetBound(true, "", "FolderUds");

                    tabPFrMOrSpecific.GroupWith("PFInvTab");
                    tabPFrMOrDataBind.SetBound(true, "", "FolderUds");

                    tabPFrMrpSpecific.GroupWith("PFrMOrTab");
                    tabPFrMrpDataBind.SetBound(true, "", "FolderUds");

                    tabPFrQcSpecific.GroupWith("PFrMrpTab");
                    tabPFrQcDataBind.SetBound(true, "", "FolderUds");

                    tabPFrCstSpecific.GroupWith("PFrQcTab");
                    tabPFrCstDataBind.SetBound(true, "", "FolderUds");

                    tabSubSpecific.GroupWith("PFrCstTab");
                    tabSubDataBind.SetBound(true, "", "FolderUds");

                    tabScSpecific.GroupWith("SubTab");
                    tabScDataBind.SetBound(true, "", "FolderUds");

                    tabPDCSpecific.GroupWith("SupScTab");
                    tabPDCDataBind.SetBound(true, "", "FolderUds");

                    tabAESpecific.GroupWith("PDC");
                    tabAEDataBind.SetBound(true, "", "FolderUds");

                    // PFrPmTab and ShRepTab join through SupScTab, not through the tab created
                    // just before them.
                    tabPFrPmSpecific.GroupWith("SupScTab");
                    tabPFrPmDataBind.SetBound(true, "", "FolderUds");

                    tabShRepSpecific.GroupWith("SupScTab");
                    tabShRepDataBind.SetBound(true, "", "FolderUds");

                    // Returns the form to pane 3 and selects tab "45", so the form opens on that
                    // tab with the added items hidden until a module tab is chosen.
                    form.PaneLevel = 3;
                    captionSpecific.Select();
                }
                finally
                {
                    // Releases in reverse order of creation: for each tab the DataBind goes first,
                    // then the Folder, then the Item.
                    ReleaseComObject(tabShRepDataBind);
                    ReleaseComObject(tabShRepSpecific);
                    ReleaseComObject(tabShRepItem);
                    ReleaseComObject(tabAEDataBind);
                    ReleaseComObject(tabAESpecific);
                    ReleaseComObject(tabAEItem);
                    ReleaseComObject(tabPFrPmDataBind);
                    ReleaseComObject(tabPFrPmSpecific);
                    ReleaseComObject(tabPFrPmItem);
                    ReleaseComObject(tabScDataBind);
                    ReleaseComObject(tabScSpecific);
                    ReleaseComObject(tabScItem);
                    ReleaseComObject(captionSpecific);
                    ReleaseComObject(captionItem);
                    ReleaseComObject(tabSubDataBind);
                    ReleaseComObject(tabSubSpecific);
                    ReleaseComObject(tabSubItem);
                    ReleaseComObject(tabPDCDataBind);
                    ReleaseComObject(tabPDCSpecific);
                    ReleaseComObject(tabPDCItem);
                    ReleaseComObject(tabPFrCstDataBind);
                    ReleaseComObject(tabPFrCstSpecific);
                    ReleaseComObject(tabPFrCstItem);
                    ReleaseComObject(tabPFrQcDataBind);
                    ReleaseComObject(tabPFrQcSpecific);
                    ReleaseComObject(tabPFrQcItem);
                    ReleaseComObject(tabPFrMrpDataBind);
                    ReleaseComObject(tabPFrMrpSpecific);
                    ReleaseComObject(tabPFrMrpItem);
                    ReleaseComObject(tabPFrMOrDataBind);
                    ReleaseComObject(tabPFrMOrSpecific);
                    ReleaseComObject(tabPFrMOrItem);
                    ReleaseComObject(tabPFInvDataBind);
                    ReleaseComObject(tabPFInvSpecific);
                    ReleaseComObject(tabPFInvItem);
                    ReleaseComObject(tabPFrGenDataBind);
                    ReleaseComObject(tabPFrGenSpecific);
                    ReleaseComObject(tabPFrGenItem);
                    ReleaseComObject(tabPrcFrcSpecific);
                    ReleaseComObject(tabPrcFrcItem);
                }
            }
            finally
            {
                // Released in the outer finally, so they are freed even if hiding the tabs or
                // creating the tabs throws.
                ReleaseComObject(infoFpmItem);
                ReleaseComObject(formItemsCollection);
            }
        }

        /// <summary>
        /// Sets the pane ranges of the two rectangles that frame the tabs. PrcFrcRct spans
        /// 0–100013, which covers the form's own pane 3 and every module pane. PFcIntRct shows only
        /// while a module pane (100001–100013) is active.
        /// </summary>
        private void SetRectangles(Form form)
        {
            var formItemsCollection = form.Items;
            var rectItem = formItemsCollection.Item("PrcFrcRct");
            var rectPFcIntItem = formItemsCollection.Item("PFcIntRct");
            try
            {
                // A range that starts at 0 keeps this rectangle visible across the low pane
                // numbers as well as every pane SwitchFolders sets.
                rectItem.FromPane = 0;
                rectItem.ToPane = 100013;

                rectPFcIntItem.FromPane = 100001;
                rectPFcIntItem.ToPane = 100013;
            }
            finally
            {
                ReleaseComObject(rectPFcIntItem);
                ReleaseComObject(rectItem);

                ReleaseComObject(formItemsCollection);
            }
        }
    }
}
