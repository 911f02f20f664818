/*
 * Builds right-click menus for a form from a registry of ContextMenuItem objects, each tied to a
 * sort order. At each before-right-click event it keeps only the items whose IsEnabled returns
 * true. It resolves each kept item's uid, computing it for Dynamic items and using the fixed one
 * for Static items, and records the item in _menuUids. The Ex path queues the entries in a
 * ContextMenuManagerCreation object; FinalInitializeMenu then puts them on the form and
 * AfterRightClickEx removes them. The obsolete path adds entries directly under application menu
 * "1280", and AfterRightClick removes the recorded items again, so the before and after calls must
 * pair up for the same form.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu
{
    public partial class ContextMenuManager
    {
        /// <summary>
        /// Registered items with their sort order; the item is the key, so one item can be
        /// registered once, while several items may share a sort value.
        /// </summary>
        private Dictionary<ContextMenuItem, int> _contextMenuItems;
        /// <summary>
        /// Items that passed IsEnabled on the latest before-right-click, in sort order;
        /// AfterRightClick reads this list to know what to remove.
        /// </summary>
        private List<ContextMenuItem> _menuUids;
        /// <summary>
        /// When true and the form is not in view mode, standard matrix entries are prepared before
        /// the registered items.
        /// </summary>
        private bool _isStandardContextMenuEnabled = false;

        /// <summary>
        /// Set only by BeforeRightClickEx, so FinalInitializeMenu and AfterRightClickEx rely on
        /// that call having run first.
        /// </summary>
        public ContextMenuManagerCreation CreationManager { get; private set; }

        public ContextMenuManager() : this(false) { }

        public ContextMenuManager(bool isStandardContextMenuEnabled = false)
        {
            _contextMenuItems = new Dictionary<ContextMenuItem, int>();
            _menuUids = new List<ContextMenuItem>();
            _isStandardContextMenuEnabled = isStandardContextMenuEnabled;
        }

        /// <summary>
        /// One creation manager is reused across events: it is pointed at the new form and its
        /// queued entries are cleared, so entries from an earlier click do not carry over.
        /// </summary>
        private void InitializeCreationManager(string formUID)
        {
            if (CreationManager == null)
            {
                CreationManager = new ContextMenuManagerCreation(formUID);
            }
            else
            {
                CreationManager.FormUniqueID = formUID;
                CreationManager.ClearInformation();
            }
        }

        /// <summary>
        /// Only queues this click's entries in CreationManager; the form is changed later by
        /// FinalInitializeMenu.
        /// </summary>
        public void BeforeRightClickEx(SAPbouiCOM.Form form, PContextMenuInfo eventInfo, IUDOBean udo = null)
        {
            try
            {
                InitializeCreationManager(form.UniqueID);

                if (_isStandardContextMenuEnabled && form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    // The matrix collection is built on first need and then reused by later calls.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenuEx(form.TypeEx, eventInfo, CreationManager);
                }

                // Reset so only the items shown on this click are remembered.
                _menuUids.Clear();
                // Visits items by ascending sort value, for example values 20, 5 and 10 are
                // handled as 5, 10, 20; OrderBy is stable, so ties keep dictionary enumeration
                // order.
                foreach (var contextMenu in _contextMenuItems.OrderBy(x => x.Value))
                {
                    var contextMenuItem = contextMenu.Key;
                    int pos = contextMenu.Value;
                    // udo is passed by ref, so an item's IsEnabled can replace the bean that later
                    // items receive.
                    if (contextMenuItem.IsEnabled(form, ref udo, eventInfo))
                    {
                        // An item that is neither Dynamic nor Static keeps this empty uid.
                        var uid = string.Empty;
                        if (contextMenuItem.ContextMenuItemType == ContextMenuItemType.Dynamic)
                            uid = contextMenuItem.MenuItemUid(form, eventInfo);
                        else if (contextMenuItem.ContextMenuItemType == ContextMenuItemType.Static)
                            uid = contextMenuItem.Uid;

                        // The item's sort value is handed on as its position.
                        GetCreationMenuParamsEx(contextMenuItem, uid, form.Menu.Count, CreationManager, pos);
                        _menuUids.Add(contextMenuItem);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Obsolete("Please use BeforeRightClickEx")]
        public void BeforeRightClick(SAPbouiCOM.Form form, PContextMenuInfo eventInfo, IUDOBean udo = null)
        {
            try
            {
                // Every entry on this path goes under the application menu "1280", fetched again
                // on each call.
                var fMenu = ConnectionHolder.Application.Menus.Item("1280");

                if (_isStandardContextMenuEnabled && form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref fMenu);
                }

                _menuUids.Clear();
                foreach (var contextMenu in _contextMenuItems.OrderBy(x => x.Value))
                {
                    var contextMenuItem = contextMenu.Key;
                    if (contextMenuItem.IsEnabled(form, ref udo, eventInfo))
                    {
                        var uid = string.Empty;
                        if (contextMenuItem.ContextMenuItemType == ContextMenuItemType.Dynamic)
                            uid = contextMenuItem.MenuItemUid(form, eventInfo);
                        else if (contextMenuItem.ContextMenuItemType == ContextMenuItemType.Static)
                            uid = contextMenuItem.Uid;

                        // Position is the current submenu count of "1280", not the sort value, so
                        // entries are appended in loop order.
                        var oCreateionPackage = GetCreationMenuParams(contextMenuItem, uid, fMenu.SubMenus.Count);

                        if (string.IsNullOrEmpty(contextMenuItem.ParentMenueUID))
                        {
                            // Uids already present are not added again, yet the item is still
                            // recorded in _menuUids.
                            if (!fMenu.SubMenus.Exists(uid))
                            {
                                try
                                {
                                    fMenu.SubMenus.AddEx(oCreateionPackage);
                                }
                                catch (Exception e)
                                {
                                    // A failed top-level add is reported and the loop moves on;
                                    // failures under a parent menu are not caught here and
                                    // propagate.
                                    ExceptionHandler.RegisterError(string.Format("Adding Not exisiting Menu Failed {0}", uid), true);
                                }
                            }
                        }
                        else
                        {
                            // The parent is looked up among the submenus of "1280".
                            var menu = fMenu.SubMenus.Item(contextMenuItem.ParentMenueUID);
                            if (!menu.SubMenus.Exists(uid))
                            {
                                menu.SubMenus.AddEx(oCreateionPackage);
                            }
                        }
                        _menuUids.Add(contextMenuItem);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps ContextMenuType to the creation manager's MenuType and queues the entry with its
        /// translation key, parent uid and sort position; SubMenu and any other value become Popup.
        /// </summary>
        private void GetCreationMenuParamsEx(ContextMenuItem contextMenuItem, string uid, int count, ContextMenuManagerCreation manager, int pos)
        {
            ContextMenuManagerCreation.MenuType menuType;
            switch (contextMenuItem.ContextMenuType)
            {
                case ContextMenuType.Separator:
                    menuType = ContextMenuManagerCreation.MenuType.Separator;
                    break;
                case ContextMenuType.String:
                    menuType = ContextMenuManagerCreation.MenuType.Menu;
                    break;
                case ContextMenuType.SubMenu:
                default:
                    menuType = ContextMenuManagerCreation.MenuType.Popup;
                    break;
            }

            manager.AddNewMenu(uid, contextMenuItem.TranslationUid, menuType, contextMenuItem.ParentMenueUID, pos);
        }

        /// <summary>
        /// Builds the creation parameters for the obsolete path with the translated caption.
        /// </summary>
        private static SAPbouiCOM.MenuCreationParams GetCreationMenuParams(ContextMenuItem contextMenuItem, string uid, int position)
        {
            var creationParams =
                ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams)
                as SAPbouiCOM.MenuCreationParams;

            creationParams.UniqueID = uid;
            creationParams.String = Translation.GetTranslatedMessage(contextMenuItem.TranslationUid);
            creationParams.Type = GetContextMenuType(contextMenuItem.ContextMenuType);

            // Uids containing "Add" or "Del" go one slot earlier: with 5 existing submenus they
            // get 4 and others get 5. The match is a case-sensitive substring test, so "AddLine"
            // and "BtnDelete" both match.
            if (uid.Contains("Add") || uid.Contains("Del"))
                creationParams.Position = position - 1;
            else
                creationParams.Position = position;

            return creationParams;
        }

        /// <summary>
        /// Unknown types fall back to a string entry, unlike GetCreationMenuParamsEx, which falls
        /// back to Popup.
        /// </summary>
        private static SAPbouiCOM.BoMenuType GetContextMenuType(ContextMenuType contextMenuType)
        {
            switch (contextMenuType)
            {
                case ContextMenuType.Separator:
                    return SAPbouiCOM.BoMenuType.mt_SEPERATOR;
                 
                case ContextMenuType.String:
                    return SAPbouiCOM.BoMenuType.mt_STRING;

                case ContextMenuType.SubMenu:
                    return SAPbouiCOM.BoMenuType.mt_POPUP;

                default:
                    return SAPbouiCOM.BoMenuType.mt_STRING;
            }
        }

        
        [Obsolete("Please use AfterRightClickEx")]
        public void AfterRightClick(SAPbouiCOM.Form form, PContextMenuInfo eventInfo, IUDOBean udo = null)
        {
            try
            {
                var fMenu = ConnectionHolder.Application.Menus.Item("1280");

                // Child entries are removed before top-level ones, while their parent menus still
                // exist.
                foreach (var contextMenuItem in _menuUids.Where(p => !string.IsNullOrEmpty(p.ParentMenueUID)))
                {
                    // An item with an empty Uid gets its uid from MenuItemUid, using this event's
                    // form and info.
                    fMenu.SubMenus.Item(contextMenuItem.ParentMenueUID).SubMenus.RemoveEx(string.IsNullOrEmpty(contextMenuItem.Uid) ? contextMenuItem.MenuItemUid(form, eventInfo) : contextMenuItem.Uid);
                }

                foreach (var contextMenuItem in _menuUids.Where(p => string.IsNullOrEmpty(p.ParentMenueUID)))
                {
                    fMenu.SubMenus.RemoveEx(string.IsNullOrEmpty(contextMenuItem.Uid) ? contextMenuItem.MenuItemUid(form, eventInfo) : contextMenuItem.Uid);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same item is registered twice.
        /// </summary>
        public void Add(ContextMenuItem contextMenuItem, int sortOrder)
        {
            _contextMenuItems.Add(contextMenuItem, sortOrder);
        }

        internal void FinalInitializeMenu(SAPbouiCOM.Form form)
        {
            try
            {
                // Applies the entries queued by BeforeRightClickEx to the form.
                CreationManager.AddMenuToSAPForm(form);

            }
            catch (Exception e)
            {
                throw;
            }
        }

        internal void AfterRightClickEx(SAPbouiCOM.Form form)
        {
            try
            {
                // Removes from the form the menus the creation manager added.
                CreationManager.DistroyFormMenu(form);

            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
