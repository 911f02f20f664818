/*
 * Renames the menu entries of three dictionary UDOs in the SAP Business One client to translated
 * captions. The constructor builds an IN list from the UDO codes, queries OUDO for each UDO's menu
 * caption and parent menu, and groups the rows by parent menu ID. Translate then walks each
 * parent's submenus, finds matching entries and sets their translated caption. It also records
 * each matched item's UID so that later calls can still find it after its caption has changed. One
 * shared instance is created in a static field, which runs the database query when the type is
 * first used.
 */
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.Tools.Menu
{
    [Log]
    internal class DictionaryUdoMenuTranslator
    {
        /// <summary>
        /// Created on first use of the type, so ConnectionHolder.Company must already be usable at
        /// that point, because the constructor queries the database.
        /// </summary>
        private static DictionaryUdoMenuTranslator _translator = new DictionaryUdoMenuTranslator();

        /// <summary>
        /// Codes of the UDOs whose menus are renamed; they also form the query's IN list.
        /// </summary>
        private List<string> _dictionaryUdoCodes;

        /// <summary>
        /// Keyed by UDO code; Translate indexes it with each row's UdoCode, so every code the query
        /// can return needs an entry here or a KeyNotFoundException is thrown.
        /// </summary>
        private Dictionary<string, string> _menuCaptionTranslations;
        /// <summary>
        /// Parent menu ID mapped to the UDO menu entries found under that parent.
        /// </summary>
        private Dictionary<string, List<DictionaryUdoMenu>> _menuCaptions;
        /// <summary>
        /// {0} is replaced once by InitializeSqlQuery with the quoted code list.
        /// </summary>
        private string _sqlQuery = @"SELECT ""Code"" ""UdoCode"", ""MenuCapt"" ""MenuCaption"", ""FatherMenu"" ""ParentMenuId"", ""MenuUid"" ""MenuId"" FROM OUDO WHERE ""Code"" IN ( {0} ) ORDER BY ""FatherMenu""";


        /// <summary>
        /// Order matters: the codes must exist before the query text is built, and the query text
        /// before it is executed.
        /// </summary>
        public DictionaryUdoMenuTranslator()
        {
            InitializeUdoCodes();
            InitializeMenuCaptionTranslations();
            InitializeSqlQuery();
            InitializeMenuCaptions();
        }

        private void InitializeUdoCodes()
        {
            _dictionaryUdoCodes = new List<string>();
            _dictionaryUdoCodes.Add("DORBEFEN_ScrapReasonGroup");
            _dictionaryUdoCodes.Add("DORBEFEN_ReworkReasonGroup");
            _dictionaryUdoCodes.Add("DORBEFEN_DownTimeReasonGroup");
        }

        private void InitializeMenuCaptionTranslations()
        {
            _menuCaptionTranslations = new Dictionary<string, string>();
            _menuCaptionTranslations.Add("DORBEFEN_ScrapReasonGroup", Translation.GetTranslatedMessage("DORBEFEN_ScrapReasonGroupTableUdoDescription"));
            _menuCaptionTranslations.Add("DORBEFEN_ReworkReasonGroup", Translation.GetTranslatedMessage("DORBEFEN_ReworkReasonGroupTableUdoDescription"));
            _menuCaptionTranslations.Add("DORBEFEN_DownTimeReasonGroup", Translation.GetTranslatedMessage("DORBEFEN_DownTimeReasonGroupTableUdoDescription"));
        }

        private void InitializeSqlQuery()
        {
            int dictionaryCodesCount = _dictionaryUdoCodes.Count;
            StringBuilder sqlParameters = new StringBuilder();

            for (int index = 0; index < dictionaryCodesCount; index++)
            {
                // The last code gets no trailing separator. For three codes this yields
                // N'DORBEFEN_ScrapReasonGroup', N'DORBEFEN_ReworkReasonGroup',
                // N'DORBEFEN_DownTimeReasonGroup'.
                if (index == (dictionaryCodesCount - 1))
                {
                    sqlParameters.Append(string.Format("N'{0}'", _dictionaryUdoCodes[index]));
                }
                else
                {
                    sqlParameters.Append(string.Format("N'{0}', ", _dictionaryUdoCodes[index]));
                }
            }
            // Fills the IN ( {0} ) placeholder, giving IN ( N'DORBEFEN_ScrapReasonGroup',
            // N'DORBEFEN_ReworkReasonGroup', N'DORBEFEN_DownTimeReasonGroup' ).
            _sqlQuery = string.Format(_sqlQuery, sqlParameters.ToString());
        }

        private void InitializeMenuCaptions()
        {
            _menuCaptions = new Dictionary<string, List<DictionaryUdoMenu>>();
            // The recordset is a COM object, so the outer finally releases it on every path,
            // including the early return.
            SAPbobsCOM.Recordset resultSet = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset;
            try
            {
                resultSet.DoQuery(_sqlQuery);
                int resultCount = resultSet.RecordCount;
                if (resultCount == 0)
                {
                    // This leaves _menuCaptions empty, so Translate changes nothing.
                    return;
                }

                SAPbobsCOM.Fields resultFields = resultSet.Fields;
                // Field objects are fetched once and follow the current row, so reading Value
                // after MoveNext yields the next row's data.
                SAPbobsCOM.Field udoCodeField = resultFields.Item("UdoCode");
                SAPbobsCOM.Field menuCaptionField = resultFields.Item("MenuCaption");
                SAPbobsCOM.Field parentMenuIdField = resultFields.Item("ParentMenuId");

                try
                {
                    for (int index = 0; index < resultCount; index++)
                    {
                        // Converted to a string so it can serve both as the dictionary key and as
                        // a menu UID in Translate.
                        dynamic parentMenuId = parentMenuIdField.Value.ToString();
                        if (!_menuCaptions.ContainsKey(parentMenuId))
                        {
                            _menuCaptions.Add(parentMenuId, new List<DictionaryUdoMenu>());
                        }

                        DictionaryUdoMenu dictionaryUdoMenu = new DictionaryUdoMenu()
                        {
                            UdoCode = udoCodeField.Value,
                            MenuCaption = menuCaptionField.Value,
                        };
                        _menuCaptions[parentMenuId].Add(dictionaryUdoMenu);

                        // Must stay at the end of the loop body, otherwise the first row would be
                        // skipped or read twice.
                        resultSet.MoveNext();
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition, even if reading a row throws.
                    Memory.ReleaseComObject(parentMenuIdField);
                    Memory.ReleaseComObject(menuCaptionField);
                    Memory.ReleaseComObject(udoCodeField);
                    Memory.ReleaseComObject(resultFields);
                }
            }
            finally
            {
                Memory.ReleaseComObject(resultSet);
            }
        }

        public static DictionaryUdoMenuTranslator Translator { get { return _translator; } }

        public void Translate()
        {
            // Translations are reloaded on each call, so a language changed since construction is
            // picked up.
            InitializeMenuCaptionTranslations();
            foreach (string parentMenuId in _menuCaptions.Keys)
            {
                SAPbouiCOM.MenuItem parentMenu = ConnectionHolder.Application.Menus.Item(parentMenuId);
                SAPbouiCOM.Menus subMenus = parentMenu.SubMenus;
                // Taken once per parent and reused for every entry under it.
                int subMenusCount = subMenus.Count;
                try
                {
                    foreach (DictionaryUdoMenu dictionaryMenuSettings in _menuCaptions[parentMenuId])
                    {
                        for (int index = 0; index < subMenusCount; index++)
                        {
                            SAPbouiCOM.MenuItem subMenuItem = subMenus.Item(index);
                            try
                            {
                                // On the first call an item is found by its original caption. Once
                                // matched, its UID is stored in MenuId. A later call therefore
                                // still finds an item whose caption has already been translated.
                                if (dictionaryMenuSettings.MenuCaption == subMenuItem.String
                                    || dictionaryMenuSettings.MenuId == subMenuItem.UID)
                                {
                                    subMenuItem.String = _menuCaptionTranslations[dictionaryMenuSettings.UdoCode];
                                    dictionaryMenuSettings.MenuId = subMenuItem.UID;
                                    // Stops at the first matching submenu, so each UDO entry
                                    // renames at most one item.
                                    break;
                                }
                            }
                            finally
                            {
                                // Every submenu item fetched is released, whether it matched or
                                // not.
                                Memory.ReleaseComObject(subMenuItem);
                            }
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(subMenus);
                    Memory.ReleaseComObject(parentMenu);
                }

            }
        }
    }
}
