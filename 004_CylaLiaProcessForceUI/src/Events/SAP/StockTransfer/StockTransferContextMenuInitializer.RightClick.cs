/*
 * Prepares the right-click menu on stock transfer forms of type 940 and records the clicked line's
 * item, document entry and business partner for the menu click handler. Before the click, it
 * builds the context menu, then reads the row from the WTR1 and OWTR data sources. It stores the
 * result as a QcData, keyed by form UID, in the shared static dictionary. After the click, it
 * removes the custom entry from menu 1280.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.StockTransfer
{
    using System;
    using System.Collections.Generic;

    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Queries.FastQueries;
    using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
    using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;

    using SAPbouiCOM;

    [EnableEvent("940")]
    internal partial class StockTransferContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Registers a single static string entry whose UID and caption are the same constant;
        /// HasData makes it available for every row.
        /// </summary>
        public StockTransferContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(new ContextMenuItem(CreateQualityControlTestMenuUID, CreateQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Static, HasData, null), 0);
        }

        /// <summary>
        /// Shared across instances and read by StockTransferContextMenuEventHandler. This class
        /// only adds or replaces entries, one per form UID.
        /// </summary>
        public static Dictionary<string, QualityControlTestTools.QcData> QualityControlData = new Dictionary<string, QualityControlTestTools.QcData>();

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "940")
            {
                Form form = eventInfo.CurrentForm;
                _contextMenuManager.BeforeRightClickEx(form, eventInfo, null);
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();

                MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                // Header or out-of-grid clicks end here, before the row is read and before
                // FinalInitializeMenu runs.
                if (eventInfo.Row <= 0)
                    return;

                try
                {
                    form = eventInfo.CurrentForm;
                    // Only documents in OK mode are read; this return, like the row-size check
                    // below, also skips FinalInitializeMenu.
                    if (form.Mode != BoFormMode.fm_OK_MODE)
                        return;

                    DataSource dataSource = form.DataSources;

                    DBDataSources dBDataSources = dataSource.DBDataSources;
                    DBDataSource contentDbDataSource = dBDataSources.Item("OWTR");
                    DBDataSource lineDbDataSource = dBDataSources.Item("WTR1");

                    try
                    {
                        // eventInfo.Row is 1-based and GetValue offsets are 0-based, so row 3
                        // reads offset 2. A row beyond the line count returns early.
                        if (eventInfo.Row > lineDbDataSource.Size)
                            return;

                        string itemCode = lineDbDataSource.GetValue("ItemCode", eventInfo.Row - 1).TrimEnd();
                        // A header DocEntry that is not an integer throws, and the catch below
                        // reports it. Any earlier entry for this form stays unchanged.
                        int docEntry = int.Parse(contentDbDataSource.GetValue("DocEntry", 0).TrimEnd());
                        string bpCode = contentDbDataSource.GetValue("CardCode", 0).TrimEnd();
                        // Lines without an item code store nothing, so a previous entry for the
                        // form stays in place.
                        if (!string.IsNullOrEmpty(itemCode))
                        {
                            QualityControlTestTools.QcData qcData = new QualityControlTestTools.QcData();
                            qcData.ItemCode = itemCode;
                            qcData.DocEntry = docEntry;
                            qcData.BpCode = bpCode;

                            if (QualityControlData.ContainsKey(eventInfo.FormUID))
                                QualityControlData[eventInfo.FormUID] = qcData;
                            else
                                QualityControlData.Add(eventInfo.FormUID, qcData);
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        // These data source COM objects are released whether or not reading
                        // succeeded.
                        Memory.ReleaseComObject(lineDbDataSource);
                        Memory.ReleaseComObject(dBDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }

                _contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Any failure while removing the entry, such as the menu not being found, is
                // ignored by the empty catch.
                MenuItem mnu_Item = ConnectionHolder.Application.Menus.Item("1280");
                if (mnu_Item.SubMenus.Exists(CreateQualityControlTestMenuUID))
                    mnu_Item.SubMenus.RemoveEx(CreateQualityControlTestMenuUID);
            }
            catch { }
        }

        /// <summary>
        /// Always true, so data checks never hide the entry.
        /// </summary>
        private bool HasData(Form form, ref API.Core.IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }
    }
}
