/*
 * Adds two optional entries to the right-click menu of form type 65051 before the menu opens, and
 * removes them after it closes. Outside find mode, the value of combo box item "46" decides the
 * create entry. The open entry also needs the first row of the "OSRN" data source to name an item
 * and a positive SysNumber for which QualityControlTestTools reports an existing test. AddSubMenu
 * places both entries under menu "1280". OnRightClickAfter removes whichever of them exists, so
 * each right click starts without them. Both handlers swallow exceptions, so a failure shows the
 * menu without the entries.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Native;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.Windows;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.Infrastructure.Forms;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Resources.Localizations._65051;
using CylaLia.Core.Windows.SAP;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    partial class SerialNumberDetailsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var currentForm = eventInfo.CurrentForm;
                // In find mode neither entry is added.
                if (currentForm.Mode != BoFormMode.fm_FIND_MODE)
                {
                    if (HasData(currentForm))
                    {
                        AddSubMenu(CreateQualityControlTestMenuUID);
                    }

                    // HasQCTData repeats the status check from HasData, so the open entry normally
                    // appears only together with the create entry.
                    if (HasQCTData(currentForm))
                    {
                        AddSubMenu(OpenExsitingQualityControlTestMenuUID);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The Exists checks keep RemoveEx from running for an entry that was never added, for
            // example after a right click in find mode.
            if (formTypeEx == "65051")
            {
                var currentForm = eventInfo.CurrentForm;
                try
                {
                    var parentMenu = ConnectionHolder.Application.Menus.Item("1280");
                    if (parentMenu.SubMenus.Exists(CreateQualityControlTestMenuUID))
                    {
                        parentMenu.SubMenus.RemoveEx(CreateQualityControlTestMenuUID);
                    }

                    if (parentMenu.SubMenus.Exists(OpenExsitingQualityControlTestMenuUID))
                    {
                        parentMenu.SubMenus.RemoveEx(OpenExsitingQualityControlTestMenuUID);
                    }
                }
                catch (Exception)
                {

                }
            }
        }


        private static void AddSubMenu(string menuId)
        {
            var parentMenu = ConnectionHolder.Application.Menus.Item("1280");

            MenuCreationParams hocieMenuItem = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_MenuCreationParams);
            Menus subMenus = parentMenu.SubMenus;
            try
            {
                hocieMenuItem.Type = BoMenuType.mt_STRING;
                hocieMenuItem.UniqueID = menuId;
                // The caption is found by using the menu ID itself as the translation key.
                hocieMenuItem.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage(menuId);
                hocieMenuItem.Enabled = true;
                // Count + 1 puts the entry after the existing ones: with 5 entries it gets
                // position 6.
                hocieMenuItem.Position = subMenus.Count + 1;

                subMenus.AddEx(hocieMenuItem);
            }
            finally
            {
                // The wrappers are released even when AddEx throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { subMenus, hocieMenuItem, parentMenu });
            }
        }

        private bool HasData(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var statusItem = items.Item("46");
            var statusComboBox = statusItem.Specific as SAPbouiCOM.ComboBox;
            try
            {
                int statusValue = -1;
                // On a failed parse, TryParse sets statusValue to 0. So "1 " trims to 1 and gives
                // false, while an empty or non-numeric value gives true.
                int.TryParse(statusComboBox.Value.TrimEnd(), out statusValue);
                return !(statusValue == 1);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { statusComboBox, statusItem, items });
            }
        }

        private bool HasQCTData(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var statusItem = items.Item("46");
            var statusComboBox = statusItem.Specific as SAPbouiCOM.ComboBox;

            var dataSources = form.DataSources;
            var dbDataSources = dataSources.DBDataSources;
            var sysNumberDBDataSource = dbDataSources.Item("OSRN");
            try
            {
                int statusValue = -1;
                int.TryParse(statusComboBox.Value.TrimEnd(), out statusValue);
                // Size > 0 guarantees that row 0 exists before GetValue reads it.
                if (statusValue != 1 && sysNumberDBDataSource.Size > 0)
                {
                    var itemCode = sysNumberDBDataSource.GetValue("ItemCode", 0).ToString();
                    int sysNumber = 0;
                    // A missing or non-numeric SysNumber parses as 0 and then fails the sysNumber
                    // > 0 test.
                    int.TryParse(sysNumberDBDataSource.GetValue("SysNumber", 0).ToString(), out sysNumber);
                    if (sysNumber > 0 && !String.IsNullOrEmpty(itemCode))
                    {
                        return QualityControlTestTools.QCTestExistsForTransactionType(itemCode, 0, "", sysNumber);
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            finally
            {
                // Releases all six wrappers from this method, including the data source chain,
                // whichever return path was taken.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { sysNumberDBDataSource, dbDataSources, dataSources, statusComboBox, statusItem, items });
            }
        }

    }
}
