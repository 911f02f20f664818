/*
 * Adds one "ShowStatic" entry to the right-click menu of the costed bill-of-materials form and
 * passes the form's right-click events to a ContextMenuManager. Whether the entry is offered
 * depends on a check that needs dynamic costing enabled and a CalcType that is neither empty nor
 * "D". Clicks on that entry are handled by the menu handler's "ShowStatic" branch.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterials
{
    [EnableEvent("DORBEFEN_CstdBlMts")]
    class CostedBillOfMaterialsContextMenuInitializer : ApplicationRightClickEvent
    {
        public CostedBillOfMaterialsContextMenuInitializer() : base()
        {
            // One manager per handler instance keeps the item list across every right-click.
            _contextMenuManager = new ContextMenuManager();
            // CanStaticCalculationInformationFormBeDisplayed is handed to the item as its display
            // check.
            var item = new ContextMenuItem("ShowStatic", "DORBEFEN_CostedBillOfMaterials_ShowStaticInformationContextMenu", ContextMenuType.String, ContextMenuItemType.Static, CanStaticCalculationInformationFormBeDisplayed);
            _contextMenuManager.Add(item);
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if(formTypeEx == "DORBEFEN_CstdBlMts")
            {
                var form = eventInfo.CurrentForm;
                // BeforeRightClickEx runs before FinalInitializeMenu, and both run before the menu
                // is shown.
                _contextMenuManager.BeforeRightClickEx(form, eventInfo);
                _contextMenuManager.FinalInitializeMenu(eventInfo.CurrentForm);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_CstdBlMts")
            {
                _contextMenuManager.AfterRightClickEx(eventInfo.CurrentForm);
            }
        }

        /// <summary>
        /// Dynamic costing enabled with CalcType "S" gives true. CalcType "D" or empty gives false.
        /// With dynamic costing disabled, the result is false without reading the form.
        /// </summary>
        private bool CanStaticCalculationInformationFormBeDisplayed(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo)
        {
            if (DynamicCostingDataManager.IsDynamicCostingEnabled())
            {
                var dataSources = form.DataSources;
                var UDataSources = dataSources.UserDataSources;
                var calcTypeUds = UDataSources.Item("CalcType");
                try
                {
                    string calcType = calcTypeUds.ValueEx;
                    return !(string.IsNullOrEmpty(calcType) || calcType == "D");

                }
                finally
                {
                    // The finally releases the data-source objects after the return value has been
                    // computed.
                    calcTypeUds.ReleaseComObject();
                    UDataSources.ReleaseComObject();
                    dataSources.ReleaseComObject();
                }
            }
            return false;
        }

        
    }
}
