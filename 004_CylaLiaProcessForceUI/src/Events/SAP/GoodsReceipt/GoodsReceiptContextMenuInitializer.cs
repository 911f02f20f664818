/*
 * Builds the goods receipt form's right-click menu with two dynamic quality-control entries and
 * passes each click to shared context-menu managers. The create entry is always offered, while the
 * open entry appears only when the clicked row's item and document already have a QC test. Each
 * entry's UID joins the base UID, form UID and row, which the event handler matches by prefix. On
 * the before-click event the menu is built and finalized, and on the after-click event
 * AfterRightClickEx runs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent("721")]
    class GoodsReceiptContextMenuInitializer : ApplicationRightClickEvent
    {
        public GoodsReceiptContextMenuInitializer()
        {
            _contextMenuManager = new ContextMenuManager(false);
            _contextMenuManager.Add(
                    new ContextMenuItem(string.Empty, CreateQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasData, GetMatrixMenuCreateRowUid),
                    0);
            _contextMenuManager.Add(
                new ContextMenuItem(string.Empty, OpenExsitingQualityControlTestMenuUID, ContextMenuType.String, ContextMenuItemType.Dynamic, HasQCTData, GetMatrixMenuOpenRowUid),
                0);
        }
        /// <summary>
        /// For row 3 on form "F_12" this yields the open UID followed by "|F_12|3".
        /// </summary>
        string GetMatrixMenuOpenRowUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"{OpenExsitingQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }
        string GetMatrixMenuCreateRowUid(SAPbouiCOM.Form form, PContextMenuInfo eventInfo)
        {
            return $"{CreateQualityControlTestMenuUID}|{eventInfo.FormUID}|{eventInfo.Row}";
        }

        bool HasQCTData(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            try
            {
                string itemCode = "";
                int docEntry = 0;


                var formA = form;
                var dataSource = formA.DataSources.DBDataSources.Item("IGN1");
                // Row is 1-based and the data source index 0-based. With Size 2, Row 2 reads index
                // 1, while Row 3 and Row 0 return false.
                if (eventInfo.Row-1 < dataSource.Size && eventInfo.Row > 0)
                {
                    itemCode = dataSource.GetValue("ItemCode", eventInfo.Row - 1);
                    // int.Parse throws on an empty or non-numeric DocEntry, which the catch below
                    // turns into false.
                    docEntry = int.Parse(dataSource.GetValue("DocEntry", eventInfo.Row-1));
                    var documentNumber = formA.UniqueID;
                    if (QualityControlTestTools.QCTestExistsForTransactionType(itemCode, docEntry, "GR"))
                    {
                        return true;
                    }
                    return false;

                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        bool HasData(SAPbouiCOM.Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            return true;
        }
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form eventForm;
            #region Forms with Matrix CM
            if (formTypeEx == "721")
            {
                #region Set Matrix CM

                eventForm = eventInfo.CurrentForm;
                // Order matters here: prepare the menu, make sure the shared matrix collection
                // exists (built only once via its static flag), add matrix items through
                // CreationManager, then finalize.
                _contextMenuManager.BeforeRightClickEx(eventForm, eventInfo);
                if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    MatrixContextMenuManager.InitializeMatrixCollection();

                MatrixContextMenuManager.InitializeContextMenuEx(eventForm.TypeEx, eventInfo, _contextMenuManager.CreationManager);

                #endregion

                _contextMenuManager.FinalInitializeMenu(eventForm);
            }
            #endregion
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            SAPbouiCOM.Form eventForm;
            #region Forms with Matrix CM
            if (formTypeEx == "721")
            {
                eventForm = eventInfo.CurrentForm;
                // Runs only for form type "721", mirroring the before-click check.
                _contextMenuManager.AfterRightClickEx(eventForm);
            }
            #endregion
        }
    }
}
