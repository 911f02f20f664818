/*
 * Builds the right-click menu of the quality plan form. Before the menu shows, one context menu
 * manager prepares it for the clicked form. Matrix line entries are added only when the click
 * lands on the QPLinesMtx matrix, and a data duplication entry only in OK or update mode; then the
 * menu is finalized. After the click the same manager finishes its work, so the before and after
 * handlers depend on the manager this instance holds.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    class QualityPlanContextMenuInitializer : ApplicationRightClickEvent
    {
        public QualityPlanContextMenuInitializer()
        {
            // One manager is kept per instance so the state it sets up before the click is still
            // there after it.
            this._contextMenuManager = new Helpers.ContextMenu.ContextMenuManager(false);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_QualityPlan")
            {
                var menus = ConnectionHolder.Application.Menus;
                menus.Item("1280");

                Form form = eventInfo.CurrentForm;
                this._contextMenuManager.BeforeRightClickEx(form, eventInfo, null);

                if (eventInfo.ItemUID == "QPLinesMtx")
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, this._contextMenuManager.CreationManager);
                }

                if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                    FormDataDuplicator.InitializeEx(form, this._contextMenuManager.CreationManager);

                this._contextMenuManager.FinalInitializeMenu(form);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_QualityPlan")
            {
                Form form = eventInfo.CurrentForm;
                this._contextMenuManager.AfterRightClickEx(form);
            }
        }
    }
}
