/*
 * Edits up to nine resource planning info entries of a user-defined object on a SAP Business One
 * form. Each entry is either a query text or a table-and-field reference written as @TABLE.FIELD.
 * Init reads the UDO fields U_Info1 to U_Info8 and U_Wrnng into per-row user data sources through
 * SetValue, which picks query or reference mode and sets which row controls are editable; Save
 * runs the reverse path through GetValue. Row n is tied by name to data sources IsQry{n},
 * InfQry{n}, InfoTab{n}, InfoFld{n} and LInfo{n} and to items typCbx{n}, fld{n}Cbx and Qry{n},
 * with row 9 holding the warning entry and no label. GetValues builds the key/description lists
 * for a source type and keeps them in a static cache shared by every form instance.
 */
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Structures;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo
{
    [LoadForm("DORBEFEN_RscPlParam", "UI/Forms/Custom/ResourcePlanningInfo/CT_RscPlanningInfoForm.xml", new string[] { "DORBEFEN_RscPlanInfFrm" }, RequiredLicenceType.Professional, RequiredLicenceType.CostAccounting)]
    partial class ResourcePlanningInfoForm : AbstractFormInitializer
    {
        static ResourcePlanningInfoForm()
        {
            // Matches "@", then a table code of three or four word characters plus up to two
            // digits, a dot and a field name. For "@MOR12.U_Qty" the Table group gets MOR12 (MOR1
            // from the first part, 2 from the digit part) and the Field group gets U_Qty.
            regex = "[@]{1}(?<Table>\\w{3,4}\\d{0,2})[.](?<Field>\\w+)[\\s|\\W]*";
            // Cache of value lists keyed by source type; being static, it is filled once per
            // process and shared across forms.
            ValidValues = new Dictionary<string, Dictionary<string, string>>();
        }

        public ResourcePlanningInfoForm(Application application)
            : base(application)
        {
        }

        // For each of the nine rows, both the type combo and the field combo are set to show
        // descriptions only, and each COM wrapper is released right after use. The form stays
        // frozen during these changes and is made visible only afterwards.
        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            Items mItems = form.Items;
            for (int i = 1; i <= 9; i++)
            {
                Item mComboBoxTypeItem = mItems.Item($"typCbx{i}");
                mComboBoxTypeItem.DisplayDesc = true;
                ComboBox mComboBoxTypeItemComboBox = mComboBoxTypeItem.Specific as ComboBox;
                mComboBoxTypeItemComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                Memory.ReleaseComObject(mComboBoxTypeItemComboBox, mComboBoxTypeItem);

                Item mComboBoxItem = mItems.Item($"fld{i}Cbx");
                mComboBoxItem.DisplayDesc = true;
                ComboBox mComboBoxItemComboBox = mComboBoxItem.Specific as ComboBox;
                mComboBoxItemComboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                Memory.ReleaseComObject(mComboBoxItemComboBox, mComboBoxItem);
            }
            form.Visible = true;
            form.Freeze(false);
        }

        // Expects the bean to be a UDOBean; the as-cast gives null otherwise and the first
        // FieldDictionary access throws. Focus moves to the "hide" item before any row control has
        // its editability changed, and the finally block unfreezes the form even if a field lookup
        // throws.
        public static void Init(Form thisForm, IUDOBean bean)
        {
            
            thisForm.ActiveItem = "hide";
            thisForm.Freeze(true);

            try
            {
                UDOBean udo = bean as UDOBean;

                SetValue(1, udo.FieldDictionary["U_Info1"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo1"].Value);
                SetValue(2, udo.FieldDictionary["U_Info2"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo2"].Value);
                SetValue(3, udo.FieldDictionary["U_Info3"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo3"].Value);
                SetValue(4, udo.FieldDictionary["U_Info4"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo4"].Value);
                SetValue(5, udo.FieldDictionary["U_Info5"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo5"].Value);
                SetValue(6, udo.FieldDictionary["U_Info6"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo6"].Value);
                SetValue(7, udo.FieldDictionary["U_Info7"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo7"].Value);
                SetValue(8, udo.FieldDictionary["U_Info8"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, udo.FieldDictionary["U_LInfo8"].Value);
                // Row 9 carries the warning text and gets no label, so LInfo9 is never written
                // here.
                SetValue(9, udo.FieldDictionary["U_Wrnng"].Value, thisForm.DataSources.UserDataSources, thisForm.Items);
            }
            finally
            {
                thisForm.Freeze(false);
            }
        }

        // Mirrors Init: each entry is rebuilt by GetValue from the row's data sources, so row mode
        // decides whether a query text or an @TABLE.FIELD reference is stored. The form is
        // unfrozen in finally even when a write fails.
        public static void Save(Form thisForm, IUDOBean bean)
        {
            thisForm.Freeze(true);
            try
            {
                UDOBean udo = bean as UDOBean;
                udo.FieldDictionary["U_Info1"].Value = GetValue(thisForm.DataSources.UserDataSources, 1);
                udo.FieldDictionary["U_Info2"].Value = GetValue(thisForm.DataSources.UserDataSources, 2);
                udo.FieldDictionary["U_Info3"].Value = GetValue(thisForm.DataSources.UserDataSources, 3);
                udo.FieldDictionary["U_Info4"].Value = GetValue(thisForm.DataSources.UserDataSources, 4);
                udo.FieldDictionary["U_Info5"].Value = GetValue(thisForm.DataSources.UserDataSources, 5);
                udo.FieldDictionary["U_Info6"].Value = GetValue(thisForm.DataSources.UserDataSources, 6);
                udo.FieldDictionary["U_Info7"].Value = GetValue(thisForm.DataSources.UserDataSources, 7);
                udo.FieldDictionary["U_Info8"].Value = GetValue(thisForm.DataSources.UserDataSources, 8);
                udo.FieldDictionary["U_Wrnng"].Value = GetValue(thisForm.DataSources.UserDataSources, 9);

                // Labels are copied verbatim from LInfo1 to LInfo8; no label is saved for the
                // warning row.
                udo.FieldDictionary["U_LInfo1"].Value = thisForm.DataSources.UserDataSources.Item("LInfo1").Value;
                udo.FieldDictionary["U_LInfo2"].Value = thisForm.DataSources.UserDataSources.Item("LInfo2").Value;
                udo.FieldDictionary["U_LInfo3"].Value = thisForm.DataSources.UserDataSources.Item("LInfo3").Value;
                udo.FieldDictionary["U_LInfo4"].Value = thisForm.DataSources.UserDataSources.Item("LInfo4").Value;
                udo.FieldDictionary["U_LInfo5"].Value = thisForm.DataSources.UserDataSources.Item("LInfo5").Value;
                udo.FieldDictionary["U_LInfo6"].Value = thisForm.DataSources.UserDataSources.Item("LInfo6").Value;
                udo.FieldDictionary["U_LInfo7"].Value = thisForm.DataSources.UserDataSources.Item("LInfo7").Value;
                udo.FieldDictionary["U_LInfo8"].Value = thisForm.DataSources.UserDataSources.Item("LInfo8").Value;
            }
            finally { thisForm.Freeze(false); }
        }

        // Returns a map from field key to description for a source type, served from ValidValues
        // after the first call. On a cache miss an empty manufacturing order document is created
        // only to read its field metadata.
        internal static Dictionary<string, string> GetValues(string Type)
        {
            // Dictionary<key,description>
            Dictionary<string, string> vlaues = null;
            if (ValidValues.ContainsKey(Type))
            {
                vlaues = ValidValues[Type];
            }
            else
            {
                IManufacturingOrder objMO = UdoFactoryClass.CreateDocument("", ObjectTypes.ManufacturingOrder);
                vlaues = new Dictionary<string, string>();
                switch (Type)
                {
                    case "OMOR":
                        // Keeps only user-defined fields (database names starting with "U_") of
                        // the order header; ToDictionary throws if two entries share a database
                        // name.
                        vlaues = ((UDOBean)objMO).FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription)).ToDictionary(p => p.Key, p => p.Value);
                        ValidValues.Add(Type, vlaues);
                        break;
                    case "MOR12":
                        // MOR12 and MOR16 both read the routing operation fields, so the two types
                        // get equal lists held in separate dictionaries.
                        vlaues = ((ChildBeans)objMO.RoutingOperations).FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription)).ToDictionary(p => p.Key, p => p.Value);
                        ValidValues.Add(Type, vlaues);
                        break;
                    case "MOR16":
                        vlaues = ((ChildBeans)objMO.RoutingOperations).FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription)).ToDictionary(p => p.Key, p => p.Value);
                        ValidValues.Add(Type, vlaues);
                        break;
                    case "Dyn":
                        // Dyn yields fixed placeholder keys starting with "#". Their descriptions
                        // are translated on the first request and later calls return the cached
                        // texts.
                        vlaues.Add("#OprStart", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartOperationStartTime"));
                        vlaues.Add("#OprEnd", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartOperationEndTime"));
                        vlaues.Add("#OprDur", Translation.GetTranslatedMessage("DORBEFEN_OperationDuration"));
                        vlaues.Add("#RscStartSet", Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupStartTime"));
                        vlaues.Add("#RscStartSto", Translation.GetTranslatedMessage("DORBEFEN_ResourceStockStartTime"));
                        vlaues.Add("#RscStartRun", Translation.GetTranslatedMessage("DORBEFEN_ResourceRunStartTime"));
                        vlaues.Add("#RscStartQue", Translation.GetTranslatedMessage("DORBEFEN_ResourceQueueStartTime"));
                        vlaues.Add("#RscEndSet", Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupEndTime"));
                        vlaues.Add("#RscEndSto", Translation.GetTranslatedMessage("DORBEFEN_ResourceStockEndTime"));
                        vlaues.Add("#RscEndRun", Translation.GetTranslatedMessage("DORBEFEN_ResourceRunEndTime"));
                        vlaues.Add("#RscEndQue", Translation.GetTranslatedMessage("DORBEFEN_ResourceQueueEndTime"));
                        vlaues.Add("#RscRunDuration", Translation.GetTranslatedMessage("DORBEFEN_ResourceRunDuration"));
                        vlaues.Add("#RscSetDuration", Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupDuration"));
                        ValidValues.Add(Type, vlaues);
                        break;
                    // Any other type returns a new empty dictionary that is not cached, so each
                    // such call creates a document again.
                    default:

                        break;
                }
            }

            return vlaues;
        }

        // Turns one row back into stored text. With IsQry "Y" it returns the trimmed query;
        // otherwise a table "OMOR" and field "U_Color" give "@OMOR.U_Color", the same form
        // SetValue parses.
        private static string GetValue(UserDataSources datasources, int number)
        {
            UserDataSource isQuery = datasources.Item($"IsQry{number}");
            UserDataSource qry = datasources.Item($"InfQry{number}");
            UserDataSource tableDataSource = datasources.Item($"InfoTab{number}");
            UserDataSource fieldDataSource = datasources.Item($"InfoFld{number}");

            // The query flag takes priority; table and field values are ignored in query mode.
            if (isQuery.Value.Trim() == "Y")
            {
                return qry.ValueEx.Trim();
            }
            else
            {
                // The check uses the untrimmed value, so a table of only spaces is not treated as
                // empty and yields "@." followed by the field.
                if (string.IsNullOrEmpty(tableDataSource.Value))
                {
                    return string.Empty;
                }
                else
                {
                    return $"@{tableDataSource.Value.Trim()}.{fieldDataSource.Value.Trim()}";
                }
            }

        }

        // Uses -1 as the mode mask, all bits set, so the editable setting applies in every form
        // mode.
        internal static void SetFormItemEnabled(Item item, bool enabled)
        {
            item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, (enabled) ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
        }

        // Loads one row from stored text: query texts go to InfQry{n}, and anything else is parsed
        // with the regex into a table code for the type combo and a field name for InfoFld{n}.
        private static void SetValue(int number, string textToParse, UserDataSources datasources, Items itms, string label = "")
        {
            UserDataSource isQuery = datasources.Item($"IsQry{number}");
            UserDataSource qry = datasources.Item($"InfQry{number}");
            UserDataSource tableDataSource = datasources.Item($"InfoTab{number}");
            ComboBox infoTable = itms.Item($"typCbx{number}").Specific as ComboBox;
            UserDataSource fieldDataSource = datasources.Item($"InfoFld{number}");

            // An empty label leaves whatever LInfo{n} already holds.
            if (label != "")
            {
                datasources.Item($"LInfo{number}").Value = label;
            }

            // textToParse must not be null, since checkifQuery calls ToUpper on it.
            bool query = checkifQuery(textToParse);
            if (query)
            {
                isQuery.Value = "Y";
                qry.Value = textToParse;
                // In query mode only the Qry item stays editable; the type and field combos are
                // locked.
                SetFormItemEnabled(itms.Item($"fld{number}Cbx"), !query);
                SetFormItemEnabled(itms.Item($"typCbx{number}"), !query);
                SetFormItemEnabled(itms.Item($"Qry{number}"), query);
            }
            else
            {
                isQuery.Value = "N";
                qry.Value = string.Empty;
                // Only the first regex match is used. Text with no match leaves Table and Field
                // empty, and the row is still set to reference mode.
                MatchCollection mc = Regex.Matches(textToParse, regex);
                string Table = string.Empty;
                string Field = string.Empty;
                foreach (var item in mc)
                {
                    GroupCollection gc = ((Match)item).Groups;
                    Table = gc["Table"].Value;
                    Field = gc["Field"].Value;
                    break;
                }
                SetFormItemEnabled(itms.Item($"fld{number}Cbx"), !query);
                SetFormItemEnabled(itms.Item($"typCbx{number}"), !query);
                SetFormItemEnabled(itms.Item($"Qry{number}"), query);
                // The type combo is selected by value using the parsed table code, such as OMOR or
                // MOR12.
                infoTable.Select(Table, BoSearchKey.psk_ByValue);
                fieldDataSource.Value = Field;
            }

        }

        // Prefix test after trimming and uppercasing: "  exec proc" is a query, "@OMOR.U_X" is
        // not. There is no word boundary check, so any text starting with these letters, such as
        // "Selection", also counts as a query.
        private static bool checkifQuery(string TextToCheck)
        {

            return TextToCheck.ToUpper().Trim().StartsWith("SELECT")
                || TextToCheck.ToUpper().Trim().StartsWith("CALL")
                || TextToCheck.ToUpper().Trim().StartsWith("EXEC")
                || TextToCheck.ToUpper().Trim().StartsWith("EXECUTE");
        }

    }
}
