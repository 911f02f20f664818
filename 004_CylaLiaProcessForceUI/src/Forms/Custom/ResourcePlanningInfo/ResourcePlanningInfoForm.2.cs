/*
 * Lets the user set up nine info slots on a resource planning record, each holding either a
 * table-and-field reference such as "@OMOR.U_Color" or query text. Init reads the bean's U_Info1
 * to U_Info8 and U_Wrnng fields into the form's user data sources through SetValue, which parses
 * each text and switches which controls are editable. Save runs the other way, rebuilding each
 * text with GetValue and writing it back to the bean. GetValues supplies field-name-to-description
 * lists by type code, cached in a static dictionary shared by every form instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourcePlanningInfo
{
    [LoadForm("UI/Forms/Custom/ResourcePlanningInfo/CT_RscPlanningInfoForm.xml", new string[] { "DORBEFEN_RscPlanInfFrm" }, RequiredLicenceType.Professional, RequiredLicenceType.Standard)]
   
    class ResourcePlanningInfoForm : AbstractFormInitializer
    {
        // Matches "@", a table code of three or four word characters plus up to two digits, a dot,
        // then the field name. For "@MOR12.U_Qty", greedy \w{3,4} takes "MOR1" and \d{0,2} takes
        // "2", so Table is "MOR12" and Field is "U_Qty". The static constructor assigns the same
        // pattern again.
        static string regex = @"[@]{1}(?<Table>\w{3,4}\d{0,2})[.](?<Field>\w+)[\s|\W]*";

        // Filled lazily by GetValues and keyed by type code. Nothing here ever clears it, so the
        // first result for a type stays for the life of the process.
        static Dictionary<string, Dictionary<string, string>> ValidValues = new Dictionary<string, Dictionary<string, string>>();

        public ResourcePlanningInfoForm(Application application) : base(application)
        {
        }

        // Sets both combo boxes of each of the nine rows to show only descriptions. The form stays
        // frozen during the changes and is made visible only afterwards.
        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            Items itms = form.Items;
            for (int i = 1; i <= 9; i++)
            {
                Item combo = itms.Item(string.Format("typCbx{0}", i));
                combo.DisplayDesc = true;
                ComboBox specCombo = combo.Specific as ComboBox;
                specCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                // Each iteration releases its COM wrappers before the variables are reused for the
                // next combo.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(specCombo, combo);

                combo = itms.Item(string.Format("fld{0}Cbx", i));
                combo.DisplayDesc = true;
                specCombo = combo.Specific as ComboBox;
                specCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(specCombo, combo);
            }
            form.Freeze(false);
            form.Visible = true;
        }

        // Must run after InitializeForm has set up the items and data sources. SetValue looks up
        // each of them by name and would fail on a missing one.
        public static void Init(Form thisForm, IUDOBean bean)
        {
            thisForm.ActiveItem = "hide";
            thisForm.Freeze(true);
            try
            {
                UDOBean Bean = bean as UDOBean;                
                // A missing key in FieldDictionary throws here. The finally block still unfreezes
                // the form.
                SetValue(1, Bean.FieldDictionary["U_Info1"].Value, thisForm.DataSources.UserDataSources,thisForm.Items, Bean.FieldDictionary["U_LInfo1"].Value);
                SetValue(2, Bean.FieldDictionary["U_Info2"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, Bean.FieldDictionary["U_LInfo2"].Value);
                SetValue(3, Bean.FieldDictionary["U_Info3"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, Bean.FieldDictionary["U_LInfo3"].Value);
                SetValue(4, Bean.FieldDictionary["U_Info4"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, Bean.FieldDictionary["U_LInfo4"].Value);
                SetValue(5, Bean.FieldDictionary["U_Info5"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, Bean.FieldDictionary["U_LInfo5"].Value);
                SetValue(6, Bean.FieldDictionary["U_Info6"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, Bean.FieldDictionary["U_LInfo6"].Value);
                SetValue(7, Bean.FieldDictionary["U_Info7"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, Bean.FieldDictionary["U_LInfo7"].Value);
                SetValue(8, Bean.FieldDictionary["U_Info8"].Value, thisForm.DataSources.UserDataSources, thisForm.Items, Bean.FieldDictionary["U_LInfo8"].Value);
                // Slot 9 holds the warning text and gets no label. The default empty label leaves
                // LInfo9 untouched.
                SetValue(9, Bean.FieldDictionary["U_Wrnng"].Value, thisForm.DataSources.UserDataSources, thisForm.Items);
            }
            finally
            {
                thisForm.Freeze(false);
            }
        }


        // Mirrors Init. Labels are copied straight from the LInfo data sources, while the info
        // texts are rebuilt from the controls by GetValue.
        public static void Save(Form thisForm, IUDOBean bean)
        {
            thisForm.Freeze(true);
            try
            {
                UDOBean Bean = bean as UDOBean;
                var DataSources = thisForm.DataSources.UserDataSources;
                for (int i = 1; i <= 8; i++)
                {
                    Bean.FieldDictionary[string.Format("U_Info{0}", i)].Value = GetValue(DataSources, i);
                    Bean.FieldDictionary[string.Format("U_LInfo{0}", i)].Value = DataSources.Item(string.Format("LInfo{0}", i)).Value;
                    
                }
                // Slot 9 has no label field, so only its text is saved.
                Bean.FieldDictionary["U_Wrnng"].Value = GetValue(DataSources, 9);
            }
            finally
            {
                thisForm.Freeze(false);
            }
        }

        // Returns the cached dictionary when there is one. On a miss it builds the list from the
        // field metadata of a new manufacturing order bean. An unknown type returns a fresh empty
        // dictionary that is not cached, but the bean has already been created by then.
        internal static Dictionary<string,string> GetValues(string Type)
        {
            if (ValidValues.ContainsKey(Type))
                return ValidValues[Type];
            API.Documents.ManufacturingOrder.IManufacturingOrder Bean = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OManufacturingOrder);
            Dictionary<string, string> Dict = new Dictionary<string, string>();
            switch (Type)
            {
                case "OMOR":
                    // Keeps only fields whose database name starts with "U_", keyed by that name
                    // with its description as the value. Dict.Add throws if a name appears twice.
                    foreach (var Entry in ((UDOBean)Bean).FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription)))
                        Dict.Add(Entry.Key, Entry.Value);
					ValidValues.Add(Type, Dict);
                    break;
                // MOR12 and MOR16 both read the user fields of the RoutingOperations child bean,
                // so their lists are the same.
                case "MOR12":
                    foreach (var Entry in ((ChildBeans)Bean.RoutingOperations).FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription)))
                        Dict.Add(Entry.Key, Entry.Value);
					ValidValues.Add(Type, Dict);
                    break;
                case "MOR16":
                    foreach (var Entry in ((ChildBeans)Bean.RoutingOperations).FieldDictionary.GetFieldInformations.Where(p => p.DatabasePropertyName.StartsWith("U_")).Select(p => new KeyValuePair<string, string>(p.DatabasePropertyName, p.FieldDescription)))
                        Dict.Add(Entry.Key, Entry.Value);
                    ValidValues.Add(Type, Dict);
                    break;
                // These texts are translated once, on the first call, and then cached. A later
                // change of language is not reflected.
                case "Dyn":
                    Dict.Add("#OprStart", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartOperationStartTime"));
                    Dict.Add("#OprEnd", Translation.GetTranslatedMessage("DORBEFEN_GANTTChartOperationEndTime"));
                    Dict.Add("#OprDur", Translation.GetTranslatedMessage("DORBEFEN_OperationDuration"));
                    Dict.Add("#RscStartSet", Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupStartTime"));
                    Dict.Add("#RscStartSto", Translation.GetTranslatedMessage("DORBEFEN_ResourceStockStartTime"));
                    Dict.Add("#RscStartRun", Translation.GetTranslatedMessage("DORBEFEN_ResourceRunStartTime"));
                    Dict.Add("#RscStartQue", Translation.GetTranslatedMessage("DORBEFEN_ResourceQueueStartTime"));
                    Dict.Add("#RscEndSet", Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupEndTime"));
                    Dict.Add("#RscEndSto", Translation.GetTranslatedMessage("DORBEFEN_ResourceStockEndTime"));
                    Dict.Add("#RscEndRun", Translation.GetTranslatedMessage("DORBEFEN_ResourceRunEndTime"));
                    Dict.Add("#RscEndQue", Translation.GetTranslatedMessage("DORBEFEN_ResourceQueueEndTime"));
                    Dict.Add("#RscRunDuration", Translation.GetTranslatedMessage("DORBEFEN_ResourceRunDuration"));
                    Dict.Add("#RscSetDuration", Translation.GetTranslatedMessage("DORBEFEN_ResourceSetupDuration"));

                    ValidValues.Add(Type, Dict);
                    break;
                default:
                    return Dict;
             
            }
            return ValidValues[Type];
        }

        // When IsQry is "Y", returns the trimmed query text, read through ValueEx. Otherwise it
        // returns an empty string if no table is chosen. With table "OMOR" and field "U_Color" it
        // returns "@OMOR.U_Color", the form that SetValue's regex parses back.
        static private string GetValue(UserDataSources datasources, int number)
        {
            var IsQry = datasources.Item(string.Format("IsQry{0}", number));
            var InfQry = datasources.Item(string.Format("InfQry{0}", number));
            var InfoTable = datasources.Item(string.Format("InfoTab{0}", number));
            var InfoField = datasources.Item(string.Format("InfoFld{0}", number));
            if (IsQry.Value.Trim() == "Y")
                return InfQry.ValueEx.Trim();
            else
            {
                if (string.IsNullOrEmpty(InfoTable.Value))
                    return string.Empty;
                return string.Format("@{0}.{1}", InfoTable.Value.Trim(), InfoField.Value.Trim());
            }
        }

        internal static void SetFormItemEnabled(Item item, bool enabled)
        {
            // The mode mask -1 has all bits set, so the editable rule applies in every form mode.
            item.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, enabled ? BoModeVisualBehavior.mvb_True : BoModeVisualBehavior.mvb_False);
        }

        // Splits textToParse into the data sources of slot number. Query text goes into InfQry and
        // enables only the query item. Any other text is parsed as "@Table.Field", filling the
        // table combo and field source and enabling only the combos.
        static private void SetValue(int number, string textToParse, UserDataSources datasources, Items itms, string label = "")
        {
            var IsQry = datasources.Item(string.Format("IsQry{0}", number));
            var InfQry = datasources.Item(string.Format("InfQry{0}", number));
            var InfoTable = datasources.Item(string.Format("InfoTab{0}", number));
            var TableCbx = itms.Item(string.Format("typCbx{0}", number)).Specific as ComboBox;
            var InfoField = datasources.Item(string.Format("InfoFld{0}", number));
            // An empty label skips the write, so the previous LInfo value stays.
            if (label != "")
                datasources.Item(string.Format("LInfo{0}", number)).Value = label;
            // A null textToParse throws inside checkifQuery.
            bool IsQuery = checkifQuery(textToParse);
            if (IsQuery)
            {
                IsQry.Value = "Y";
                InfQry.Value = textToParse;
                SetFormItemEnabled(itms.Item(string.Format("fld{0}Cbx", number)), !IsQuery);
                SetFormItemEnabled(itms.Item(string.Format("typCbx{0}", number)), !IsQuery);
                SetFormItemEnabled(itms.Item(string.Format("Qry{0}",number)), IsQuery);
                // Returns early, so the table combo and field keep whatever they held before.
                return;
            }
            IsQry.Value = "N";
            InfQry.Value = string.Empty;
            var result = Regex.Matches(textToParse, regex);
            string Table = string.Empty;
            string Field = string.Empty;
            // Only the first match is used. If nothing matches, Table and Field stay empty.
            foreach (var res in result) 
            {
                var parts = ((Match)res).Groups;
                Table = parts["Table"].Value;
                Field = parts["Field"].Value;
                break;
            }
            SetFormItemEnabled(itms.Item(string.Format("fld{0}Cbx", number)), !IsQuery);
            SetFormItemEnabled(itms.Item(string.Format("typCbx{0}", number)), !IsQuery);
            SetFormItemEnabled(itms.Item(string.Format("Qry{0}", number)), IsQuery);
            // Selects by value, so the parsed table code has to exist among the combo's valid
            // values.
            TableCbx.Select(Table,BoSearchKey.psk_ByValue);
            InfoField.Value = Field;
        }

        static private bool checkifQuery(string TextToCheck)
        {
            // The check ignores case and leading or trailing spaces, and only tests the prefix. "
            // select * from X" returns true, and so does any text starting with "EXEC", which
            // already includes "EXECUTE".
            return TextToCheck.ToUpper().Trim().StartsWith("SELECT")
                || TextToCheck.ToUpper().Trim().StartsWith("CALL")
                || TextToCheck.ToUpper().Trim().StartsWith("EXEC")
                || TextToCheck.ToUpper().Trim().StartsWith("EXECUTE");
        }

        static ResourcePlanningInfoForm()
        {
            regex = "[@]{1}(?<Table>\\w{3,4}\\d{0,2})[.](?<Field>\\w+)[\\s|\\W]*";
            ValidValues = new Dictionary<string, Dictionary<string, string>>();
        }
    }
}
