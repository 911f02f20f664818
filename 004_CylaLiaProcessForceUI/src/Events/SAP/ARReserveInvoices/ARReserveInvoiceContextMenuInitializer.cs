/*
 * Adds a temporary entry to menu "1280" when a row of matrix "38" on form type "60091" is
 * right-clicked in OK mode, and removes the entry once the right-click has finished. The clicked
 * row is stored in a static field that ARReserveInvoiceContextMenuEventHandler reads when the
 * entry is chosen.
 */
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;

namespace CylaLia.ProcessForce.UI.Events.SAP.ARReserveInvoices
{
    [EnableEvent("60091")]
    public class ARReserveInvoiceContextMenuInitializer : ApplicationRightClickEvent
    {
        // The client's form type, its item matrix, the menu entry the click handler answers, and the
        // row of the last right-click (read by the click handler).
        private const string FormType = "60091";
        private const string ItemsMatrixUID = "38";
        public const string ShowMRPRelationMap = "shwMRLM";
        /// <summary>
        /// RowNo is written for a right-click on any item while the form is in OK mode, not only on
        /// the matrix. It keeps its last value between clicks.
        /// </summary>
        public static int RowNo;

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
            if (formTypeEx == FormType)
            {
                if (eventInfo.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {

                    RowNo = eventInfo.Row;

                    if (eventInfo.ItemUID == ItemsMatrixUID)
                    {
                        // A row number of zero or less adds no entry.
                        if (RowNo > 0)
                        {
                            var OpenMrpMenu = ConnectionHolder.Application.Menus.Item("1280");
                            var creationPackage = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams) as MenuCreationParams;
                            creationPackage.UniqueID = ShowMRPRelationMap;
                            // Count + 1 places the new entry after every existing sub-entry of the
                            // menu.
                            creationPackage.Position = OpenMrpMenu.SubMenus.Count + 1;
                            creationPackage.Type = BoMenuType.mt_STRING;
                            creationPackage.String = Translation.GetTranslatedMessage("DORBEFEN_ShowMRPRelationMap");
                            creationPackage.Enabled = true;
                            OpenMrpMenu.SubMenus.AddEx(creationPackage);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// This runs for every right-click on this form type, whatever the mode or item. The Exists
        /// check keeps it from failing when the before handler added nothing.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
            if (formTypeEx == FormType)
            {
                var form = eventInfo.CurrentForm;

                    var OpenMrpMenu = ConnectionHolder.Application.Menus.Item("1280");
                    try
                    {
                        if (OpenMrpMenu.SubMenus.Exists(ShowMRPRelationMap))
                            OpenMrpMenu.SubMenus.RemoveEx(ShowMRPRelationMap);
                    }
                    catch (System.Exception e)
                    {
                        throw e;
                    }
            }
        }
    }
}
