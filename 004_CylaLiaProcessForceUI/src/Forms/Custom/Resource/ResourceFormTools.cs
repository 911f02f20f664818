/*
 * Builds one shared table of selectable field ids and captions for each planning-information table
 * type. The table is used to fill UI data tables and to switch resource-form controls between
 * SQL-query input and field input. The static constructor fills ValidValues once: a single
 * placeholder for NORMAL, the "U_" fields of a manufacturing order and of its routing operations,
 * and a fixed list of "#" keys for OPERATION_RESOURCE. LoadTranslations overwrites some of those
 * captions in place with captions taken from a translated manufacturing order form, so it affects
 * what SetPlanningInformationDataTable writes afterwards. EnablePlanningInformationColumns only
 * reads the resource document and changes which matrix cells and warning controls are editable.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Enumerators;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Resource
{
    internal class ResourceFormTools
    {
        /// <summary>
        /// Shared mutable state: the outer key is the table type and the inner map goes from field
        /// id to displayed caption. Every method in the class reads it, and LoadTranslations
        /// rewrites its values.
        /// </summary>
        internal static Dictionary<ResourcePlanningInformationTableType, Dictionary<string, string>> ValidValues = new Dictionary<ResourcePlanningInformationTableType, Dictionary<string, string>>(1);
        /// <summary>
        /// Runs once, before the first use of the class. InitializeValidValues uses Dictionary.Add,
        /// so a second call on the already-filled table would throw ArgumentException for the
        /// duplicate table-type keys.
        /// </summary>
        static ResourceFormTools()
        {
            InitializeValidValues();
        }

        internal static void InitializeValidValues()
        {
            ValidValues.Add(ResourcePlanningInformationTableType.NORMAL, new Dictionary<string, string>(1));
            // NORMAL gets exactly one placeholder entry whose caption is the translated "undefined
            // type" message.
            ValidValues[ResourcePlanningInformationTableType.NORMAL].Add("", CylaLia.Core.Translations.Translation.GetTranslatedMessage("ResourcePlanningInformation_UndefinedType"));

            // This manufacturing order document is created only to read its field metadata and the
            // field metadata of its routing-operation child lines.
            IManufacturingOrder ManufacturingOrder = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ManufacturingOrder);

            Dictionary<string, string> dictionary = new Dictionary<string, string>(1);
            // Keeps only fields whose database name starts with "U_" and maps that name to its
            // field description. Add throws if the same database name appears twice.
            foreach (KeyValuePair<string, string> keyValuePair in ((UDOBean)ManufacturingOrder)
                 .FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription)))
            {
                dictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }

            ValidValues.Add(ResourcePlanningInformationTableType.MANUFACTURINGORDER, dictionary);


            dictionary = new Dictionary<string, string>(1);
            // This query is lazy, so each foreach below runs it again. That produces two separate
            // dictionaries with the same entries, one for MFGORDER_OPERATION and one for
            // OPERATION. LoadTranslations later overwrites captions in each of them independently,
            // so they must stay separate instances.
            IEnumerable<KeyValuePair<string, string>> enumerable = ((ChildBeans)ManufacturingOrder
                .RoutingOperations).FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription));
            foreach (KeyValuePair<string, string> keyValuePair in enumerable)
            {
                dictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }
            ValidValues.Add(ResourcePlanningInformationTableType.MFGORDER_OPERATION, dictionary);
            dictionary = new Dictionary<string, string>(1);
            foreach (KeyValuePair<string, string> keyValuePair in enumerable)
            {
                dictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }
            ValidValues.Add(ResourcePlanningInformationTableType.OPERATION, dictionary);
            // OPERATION_RESOURCE keys are fixed "#" tokens rather than database fields. There are
            // 13 of them, each with a translated caption, and LoadTranslations never changes them.
            dictionary = new Dictionary<string, string>(1);
            dictionary.Add("#OprStart", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartOperationStartTime"));
            dictionary.Add("#OprEnd", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_GANTTChartOperationEndTime"));
            dictionary.Add("#OprDur", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OperationDuration"));
            dictionary.Add("#RscStartSet", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupStartTime"));
            dictionary.Add("#RscStartSto", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceStockStartTime"));
            dictionary.Add("#RscStartRun", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceRunStartTime"));
            dictionary.Add("#RscStartQue", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceQueueStartTime"));
            dictionary.Add("#RscEndSet", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupEndTime"));
            dictionary.Add("#RscEndSto", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceStockEndTime"));
            dictionary.Add("#RscEndRun", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceRunEndTime"));
            dictionary.Add("#RscEndQue", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceQueueEndTime"));
            dictionary.Add("#RscRunDuration", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceRunDuration"));
            dictionary.Add("#RscSetDuration", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupDuration"));
            ValidValues.Add(ResourcePlanningInformationTableType.OPERATION_RESOURCE, dictionary);
        }

        internal static void EnablePlanningInformationColumns(Form form, IResource udo, bool onlyWarning = false)
        {
            Items items = form.Items;
            Item item = items.Item("DORBEFEN_RSC3");
            Matrix matrix = item.Specific as Matrix;
            CommonSetting commonSetting = matrix.CommonSetting;
            Item item2 = items.Item("WrnTabCmb");
            Item item3 = items.Item("WrnFldTbx");
            Item item4 = items.Item("WrnSQrTbx");

            Item item5 = items.Item("rscCodBox");
            try
            {
                // Focus is moved to the code box before any item's Enabled state is changed.
                item5.Click(BoCellClickType.ct_Regular);
                // When onlyWarning is true, the per-row matrix loop is skipped and only the three
                // warning controls are updated.
                if (onlyWarning == false)
                {
                    int count = udo.PlanningInformation.Count;
                    for (int i = 0; i < count; i++)
                    {
                        udo.PlanningInformation.SetCurrentLine(i);
                        if (udo.PlanningInformation.U_IsSqlQueryEnabled == YesNoType.YES)
                        {
                            commonSetting.SetCellEditable(i + 1, 3, false);
                            commonSetting.SetCellEditable(i + 1, 4, false);
                            commonSetting.SetCellEditable(i + 1, 7, true);
                        }
                        else
                        {
                            commonSetting.SetCellEditable(i + 1, 3, true);
                            commonSetting.SetCellEditable(i + 1, 4, true);
                            commonSetting.SetCellEditable(i + 1, 7, false);
                        }
                    }
                }

                // With the warning SQL flag set, only the WrnSQrTbx box is editable, and WrnTabCmb
                // and WrnFldTbx are disabled. Otherwise it is the other way round. The early
                // return still runs the finally block.
                if (udo.U_IsWarnSqlEnabled == YesNoType.YES)
                {
                    item2.Enabled = false;
                    item3.Enabled = false;
                    item4.Enabled = true;
                    return;
                }
                item2.Enabled = true;
                item3.Enabled = true;
                item4.Enabled = false;
            }
            finally
            {
                // Releases every COM object obtained in this method, on normal exit, on the early
                // return and on an exception. The form and the resource passed in by the caller
                // are left alone.
                Memory.ReleaseComObject(item5);
                Memory.ReleaseComObject(item4);
                Memory.ReleaseComObject(item3);
                Memory.ReleaseComObject(item2);
                Memory.ReleaseComObject(commonSetting);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Replaces the whole content of the data table with the entries for the given type. The
        /// table needs columns named FieldId and FieldDesc. A type that is not in ValidValues
        /// throws KeyNotFoundException before rows.Clear runs, so the table is left untouched. For
        /// OPERATION_RESOURCE the table ends up with 13 rows.
        /// </summary>
        internal static void SetPlanningInformationDataTable(ResourcePlanningInformationTableType type, DataTable data)
        {
            DataRows rows = data.Rows;
            try
            {
                Dictionary<string, string> dictionaryToPass = ValidValues[type];
                rows.Clear();
                foreach (KeyValuePair<string, string> keyValuePair in dictionaryToPass)
                {
                    rows.Add(1);
                    // The row just added is the last one, and SetValue takes a 0-based row index.
                    int index = rows.Count - 1;
                    data.SetValue("FieldId", index, keyValuePair.Key);
                    data.SetValue("FieldDesc", index, keyValuePair.Value);
                }
            }
            finally
            {
                Memory.ReleaseComObject(rows);
            }
        }

        /// <summary>
        /// Loads the manufacturing order form XML from a path relative to the working directory and
        /// gets its translation for the connected UI language. It then copies captions from that
        /// XML into the MANUFACTURINGORDER, MFGORDER_OPERATION and OPERATION entries of
        /// ValidValues.
        /// </summary>
        internal static void LoadTranslations()
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(@"UI/Forms/Custom/ManufacturingOrder/DORBEFEN_ManufacturingOrderForm.xml");

            BoLanguages _ConnectedLanguage = CylaLia.Core.Connection.ConnectionHolder.Application.Language;

            string lang = _ConnectedLanguage.ToString();

            string code = "DORBEFEN_ManufacOrd";
            string xml = string.Empty;
            // The translation cache is keyed by form code, then by language. On a cache hit the
            // stored XML is reused. If the code is cached but the language is not, the new result
            // is stored even when it is empty. If the code itself is missing, a result is stored
            // only when it is non-empty.
            if (AbstractFormInitializer.translations.ContainsKey(code))
            {
                if (AbstractFormInitializer.translations[code].ContainsKey(lang))
                {
                    xml = AbstractFormInitializer.translations[code][lang];
                }
                else
                {

                    xml = Translation.GetTranslatedForm(lang, "DORBEFEN_ManufacOrd_", true, "", xmldoc, "DORBEFEN_ManufacOrd_X");
                    AbstractFormInitializer.translations[code].Add(lang, xml);
                }
            }
            else
            {
                xml = Translation.GetTranslatedForm(lang, "DORBEFEN_ManufacOrd_", true, "", xmldoc, "DORBEFEN_ManufacOrd_X");
                if (!string.IsNullOrEmpty(xml))
                {
                    AbstractFormInitializer.translations.Add(code, new Dictionary<string, string>());
                    AbstractFormInitializer.translations[code].Add(lang, xml);
                }

            }

            // If no cached translation exists and GetTranslatedForm returns empty, nothing is
            // cached and the captions are left as they are.
            if (string.IsNullOrEmpty(xml))
                return;
            XDocument doc = XDocument.Parse(xml);
            // Selects every item element at any depth. The nested loops below look items up by
            // position in this sequence.
            var nodes = doc.Descendants("item").Select(node => node);
            Dictionary<string, string> ManufacturingOrderDic = new Dictionary<string, string>(1);
            int childrenCount = nodes.Count();

            // Look thru all items in the form to find child
            for (int i = 0; i < childrenCount; i++)
            {
                XElement el = nodes.ElementAt(i);
                // Only items whose type attribute is "8" and that have a specific child are used
                // here. The caption of the first specific element is taken, and the linkto
                // attribute names the uid of the item to match.
                if (el.Attributes("type").Count() != 0 && el.Attribute("type").Value.ToString() == "8")
                {
                    var nextchilds = el.Descendants("specific");
                    if (nextchilds.Count() > 0)
                    {
                        var linkedlabelcaption = nextchilds.First().Attribute("caption").Value;
                        string linktobox = el.Attribute("linkto").Value.ToString();

                        // Searches all items for the one whose uid equals the linkto value. If
                        // that item's first databind points to table "@DORBEFEN_OMOR", the
                        // databind alias is mapped to the caption; when an alias appears more than
                        // once, its first caption is kept.
                        for (int j = 0; j < childrenCount; j++)
                        {
                            XElement el2 = nodes.ElementAt(j);
                            if (el2.Attribute("uid").Value == linktobox)
                            {
                                var el3 = el2.Descendants("specific");
                                if (el3.Count() > 0)
                                {
                                    var el4 = el3.Descendants("databind");
                                    if (el4.Count() > 0)
                                    {
                                        var udtable = el4.First();
                                        if (udtable.Attribute("table").Value == "@DORBEFEN_OMOR")
                                        {
                                            var udalias = udtable.Attribute("alias").Value;
                                            if (!ManufacturingOrderDic.ContainsKey(udalias))
                                                ManufacturingOrderDic.Add(udalias, linkedlabelcaption);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Only ids already in the table get new captions, and aliases from the form that are
            // not in the table are ignored. For example, an alias "U_Foo" whose linked caption is
            // "Foo Caption" replaces the description stored under key "U_Foo". ToList copies the
            // keys first, so the loop can assign through the indexer without changing the
            // collection it is enumerating.
            foreach (string x in ValidValues[ResourcePlanningInformationTableType.MANUFACTURINGORDER].Keys.ToList())
            {
                if (ManufacturingOrderDic.ContainsKey(x))
                    ValidValues[ResourcePlanningInformationTableType.MANUFACTURINGORDER][x] = ManufacturingOrderDic[x];
            }

            Dictionary<string, string> ROputDic = new Dictionary<string, string>(1);

            // Only the first item with uid "Operation" is used. Its path goes through the first
            // specific, then the first columns and then the first action element. Each column that
            // has both a title and a databind alias maps that alias to its title, and the first
            // title wins for a repeated alias.
            var ROnodes = doc.Descendants("item").Where(node => node.Attribute("uid").Value == "Operation").Select(node => node);
            if (ROnodes.Count() > 0)
            {
                var ROspecifics = ROnodes.First().Descendants("specific");
                if (ROspecifics.Count() > 0)
                {
                    var ROGrid = ROspecifics.First().Descendants("columns");
                    if (ROGrid.Count() > 0)
                    {
                        var ROColumns = ROGrid.First().Descendants("action");
                        if (ROColumns.Count() > 0)
                        {
                            foreach (XElement elColumn in ROColumns.First().Descendants("column"))
                            {
                                var ROColTitle = elColumn.Attributes("title");
                                if (ROColTitle.Count() > 0)
                                {
                                    var ROUDTable = elColumn.Descendants("databind");
                                    if (ROUDTable.Count() > 0)
                                    {
                                        var ROUDAlias = ROUDTable.First().Attributes("alias");
                                        if (ROUDAlias.Count() > 0)
                                        {
                                            var ROUDAliasValue = ROUDAlias.First().Value;
                                            if (!ROputDic.ContainsKey(ROUDAliasValue))
                                                ROputDic.Add(ROUDAliasValue, ROColTitle.First().Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Applies the column titles to MFGORDER_OPERATION only, and only for keys that are
            // already present.
            foreach (string x in ValidValues[ResourcePlanningInformationTableType.MFGORDER_OPERATION].Keys.ToList())
            {
                if (ROputDic.ContainsKey(x))
                    ValidValues[ResourcePlanningInformationTableType.MFGORDER_OPERATION][x] = ROputDic[x];
            }

            Dictionary<string, string> RROutputDic = new Dictionary<string, string>(1);

            // Reads the "OprRscGrd" grid the same way, but it maps each GridColumn's UniqueID to
            // its Title. A column is used only if it has both attributes.
            var RRonodes = doc.Descendants("item").Where(node => node.Attribute("uid").Value == "OprRscGrd").Select(node => node);
            if (RRonodes.Count() > 0)
            {
                var RRspecifics = RRonodes.First().Descendants("specific");
                if (RRspecifics.Count() > 0)
                {
                    var RRColumns = RRspecifics.First().Descendants("GridColumns");
                    if (RRColumns.Count() > 0)
                    {
                        foreach (XElement elColumn in RRColumns.First().Descendants("GridColumn"))
                        {
                            var RRColTitle = elColumn.Attributes("Title");
                            var RRColUniqueID = elColumn.Attributes("UniqueID");
                            if (RRColTitle.Count() > 0 && RRColUniqueID.Count() > 0)
                            {
                                string UniqueID = RRColUniqueID.First().Value;
                                if (!RROutputDic.ContainsKey(UniqueID))
                                {
                                    RROutputDic.Add(UniqueID, RRColTitle.First().Value);
                                }
                            }
                        }
                    }
                }
            }

            // These titles go to OPERATION, whose keys are "U_" field names. A grid column
            // therefore changes a caption only when its UniqueID exactly equals one of those
            // names.
            foreach (string x in ValidValues[ResourcePlanningInformationTableType.OPERATION].Keys.ToList())
            {
                if (RROutputDic.ContainsKey(x))
                    ValidValues[ResourcePlanningInformationTableType.OPERATION][x] = RROutputDic[x];
            }
        }
    }
}
