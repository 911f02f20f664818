/*
 * Describes one context menu entry: its uid, translation key, menu and item kinds, an optional
 * parent menu uid and two callbacks. One callback decides, for a given form and menu event,
 * whether the entry is enabled. The other optional callback yields the menu item uid to use. The
 * static factories build enablement callbacks that compare the form's current mode with a fixed
 * set of allowed modes.
 */
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu
{
    public partial class ContextMenuItem
    {
        /// <summary>
        /// The bean is passed by ref, so a callback can replace the instance the caller holds.
        /// </summary>
        public delegate bool IsEnabledDelegate(Form form, ref IUDOBean udo, PContextMenuInfo eventInfo);

        public delegate string GetMenuItemUidDelegate(Form form, PContextMenuInfo eventInfo);

        public IsEnabledDelegate IsEnabled { get; private set; }

        public GetMenuItemUidDelegate MenuItemUid { get; private set; }

        public ContextMenuItem(string uid
            , string translationUid
            , ContextMenuType contextMenuType
            , ContextMenuItemType contextMenuItemType
            , IsEnabledDelegate isEnabledDelegate
            , GetMenuItemUidDelegate getMenuItemUidDelegate = null)
        {
            Uid = uid;
            TranslationUid = translationUid;
            ContextMenuType = contextMenuType;
            ContextMenuItemType = contextMenuItemType;
            IsEnabled = isEnabledDelegate;
            // Without a uid callback, MenuItemUid stays null.
            if (getMenuItemUidDelegate != null)
            {
                MenuItemUid = getMenuItemUidDelegate;
            }
        }
        /// <summary>
        /// Same as the first constructor, but also records the parent menu uid, which otherwise
        /// stays empty.
        /// </summary>
        public ContextMenuItem(string uid
            , string translationUid
            , ContextMenuType contextMenuType
            , ContextMenuItemType contextMenuItemType
            , IsEnabledDelegate isEnabledDelegate,string ParentMenu
            , GetMenuItemUidDelegate getMenuItemUidDelegate = null)
        {
            Uid = uid;
            TranslationUid = translationUid;
            ContextMenuType = contextMenuType;
            ContextMenuItemType = contextMenuItemType;
            IsEnabled = isEnabledDelegate;
            ParentMenueUID = ParentMenu;
            if (getMenuItemUidDelegate != null)
            {
                MenuItemUid = getMenuItemUidDelegate;
            }
        }
        public string Uid { get; private set; }

        public string TranslationUid { get; private set; }

        public ContextMenuType ContextMenuType { get; private set; }

        public ContextMenuItemType ContextMenuItemType { get; private set; }
        public string ParentMenueUID = string.Empty;
        public bool SubMenu = false;


        /// <summary>
        /// The callback returns true as soon as the form's mode equals one of the given modes. With
        /// no modes passed, it always returns false.
        /// </summary>
        public static IsEnabledDelegate GetDelegateIsFormMode(params BoFormMode[] modes)
        {
            return (Form form, ref IUDOBean udo, PContextMenuInfo eventInfo) =>
            {
                foreach (var m in modes)
                {
                    if (m == form.Mode)
                    {
                        return true;
                    }
                }

                return false;
            };
        }
        /// <summary>
        /// With onlyOnForm set, the entry is disabled whenever the event names an item. For modes
        /// fm_OK_MODE and fm_UPDATE_MODE with an empty ItemUID, a form in fm_ADD_MODE still gives
        /// false.
        /// </summary>
        public static IsEnabledDelegate CreateEnabledOnModeDel(bool onlyOnForm, params BoFormMode[] modes)
        {
            return (Form form, ref IUDOBean udo, PContextMenuInfo eventInfo) =>
            {
                if (onlyOnForm && (eventInfo.ItemUID != ""))
                    return false;
                return modes.Contains(form.Mode);
            };
        }
    }
}
