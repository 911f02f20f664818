/*
 * Keeps a SQL condition and a readable summary for each item-property selector form in static
 * dictionaries that the whole process shares, and hands them to other forms linked to a selector.
 * Add(Form) reads the selector's "Ignore", "AND" and "Exactly" user data sources and the
 * "IsChecked" column of its "Prps" data table. It turns them into a QryGroup condition for MSSQL
 * or HANA and stores it, with a translated description, under the selector's UniqueID. BindForms
 * links a form UID to a selector UID, and GetSqlQuery and GetDescription follow that link, so they
 * return text only after both BindForms and Add have run for the pair. Dispose and DisposeAll drop
 * stored entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    /// <summary>
    /// Every member is static, so all callers share one set of dictionaries and there is no
    /// per-instance state.
    /// </summary>
    class ItemPropertiesDataTransferer
    {
        /// <summary>
        /// Creates the three dictionaries before any static member runs, so BindForms, Add and the
        /// getters never meet a null dictionary.
        /// </summary>
        static ItemPropertiesDataTransferer()
        {
            SqlQueries = new Dictionary<string, string>();
            Descriptions = new Dictionary<string, string>();
            Bindings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Maps a form UID, the key later passed to GetSqlQuery and GetDescription, to the selector
        /// UID whose entries it reads; a second call for the same key replaces the earlier link, so
        /// a form follows one selector at a time.
        /// </summary>
        public static void BindForms(string pfForm, string ipsForm)
        {
            if (Bindings.ContainsKey(pfForm))
            {
                Bindings[pfForm] = ipsForm;
            }else
                Bindings.Add(pfForm, ipsForm);
        }


        /// <summary>
        /// Stores a ready-made condition and description under a UID without reading any form; an
        /// existing entry for that UID is overwritten, not merged.
        /// </summary>
        public static void Add(string formUid, string query, string description)
        {
            if (SqlQueries.ContainsKey(formUid))
            {
                SqlQueries[formUid] = query;
            }
            else
                SqlQueries.Add(formUid, query);
            if (Descriptions.ContainsKey(formUid))
            {
                Descriptions[formUid] = description;
            }
            else
                Descriptions.Add(formUid, description);
        }

        /// <summary>
        /// Forms whose TypeEx is not "DORBEFEN_ItmPrpSct" leave the dictionaries unchanged. Each
        /// call rebuilds both entries from the current form state, so it must run again after the
        /// selection changes.
        /// </summary>
        public static void Add(Form form)
        {
            if (form.TypeEx == "DORBEFEN_ItmPrpSct")
            {
                string ignore = form.DataSources.UserDataSources.Item("Ignore").ValueEx;
                // When the filter is ignored, the description is refreshed and any SQL stored
                // earlier for this form is cleared.
                if (!string.IsNullOrEmpty(ignore) && ignore == "Y")
                {//INGORE!!!
                    // An empty stored condition makes GetSqlQuery return "" when conditionOnly is
                    // true, or a query over OITM with no WHERE clause otherwise.
                    SqlQueries[form.UniqueID] = "";
                    var description = ExtractDescription(form);
                    if (Descriptions.ContainsKey(form.UniqueID))
                    {
                        Descriptions[form.UniqueID] = description;
                    }
                    else
                        Descriptions.Add(form.UniqueID, description);

                    return;
                }

                // Both values are rebuilt from the current form state and overwrite any earlier
                // entry for this UniqueID.
                string query = ExtractSqlQuery(form);
                string desc = ExtractDescription(form);
                if (SqlQueries.ContainsKey(form.UniqueID))
                {
                    SqlQueries[form.UniqueID] = query;
                }
                else
                    SqlQueries.Add(form.UniqueID, query);
                if (Descriptions.ContainsKey(form.UniqueID))
                {
                    Descriptions[form.UniqueID] = desc;
                }
                else
                    Descriptions.Add(form.UniqueID, desc);
            }
        }

        /// <summary>
        /// Builds only the condition text, without WHERE; row i of "Prps" maps to column
        /// QryGroup{i+1}, so the data table's row order must match the property numbering. MSSQL
        /// gets bare names with N'' literals, HANA quoted names with n'' literals.
        /// </summary>
        static string ExtractSqlQuery(Form form)
        {
            List<Tuple<int, string>> indexedItems = new List<Tuple<int, string>>();
            List<Tuple<int, string>> indexedNotItems = new List<Tuple<int, string>>();

            string andChoiceIdx = form.DataSources.UserDataSources.Item("AND").ValueEx;
            // An empty "AND" value or "1" selects OR; any other value selects AND.
            string andOrChoice = string.IsNullOrEmpty(andChoiceIdx) || andChoiceIdx == "1" ? "OR" : "AND";

            string exactlyChoice = form.DataSources.UserDataSources.Item("Exactly").ValueEx;
            // Exact mode is on for any value other than empty or "N".
            int exactly = string.IsNullOrEmpty(exactlyChoice) || exactlyChoice == "N" ? 0 : 1;

            var prpDataTable = form.DataSources.DataTables.Item("Prps");
            StringBuilder sqlQuery = new StringBuilder();
            bool first = true;
            // In exact mode unchecked rows count too, so the condition also requires those
            // properties to be 'N'. Rows whose IsChecked is neither "Y" nor "N" are left out of
            // both lists.
            if (exactly != 0)
            {//Match "Exaclty" "x" properties
                for (int i = 0; i < prpDataTable.Rows.Count; i++)
                {
                    string val = prpDataTable.GetValue("IsChecked", i);
                    if (val.Equals("Y"))
                    {
                        indexedItems.Add(Tuple.Create(i, val));
                    }
                    else if (val.Equals("N"))
                    {
                        indexedNotItems.Add(Tuple.Create(i, val));
                    }
                }

                // Example on MSSQL with rows Y, N, Y: the checked rows give "(QryGroup1 = N'Y' OR
                // QryGroup3 = N'Y')" and the unchecked row adds " AND QryGroup2 = N'N'". The
                // opening parenthesis comes with the first checked row, the closing one after the
                // loop.
                if (andOrChoice.Equals("OR"))//in OR condition
                {
                    foreach (var item in indexedItems)
                    {
                        if (first)
                        {
                            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                                sqlQuery.Append(string.Format("(QryGroup{0} = N'{1}'", item.Item1 + 1, "Y"));
                            else if (ConnectionHolder.DbType == DatabaseType.HANA)
                                sqlQuery.Append(string.Format("(\"QryGroup{0}\" = n'{1}'", item.Item1 + 1, "Y"));
                            first = false;
                        }
                        else if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                            sqlQuery.Append(string.Format(" OR QryGroup{0} = N'{1}'", item.Item1 + 1, "Y", "OR"));
                        else if (ConnectionHolder.DbType == DatabaseType.HANA)
                            sqlQuery.Append(string.Format(" OR \"QryGroup{0}\" = n'{1}'", item.Item1 + 1, "Y", "OR"));
                    }
                    sqlQuery.Append(")");
                    foreach (var item in indexedNotItems)
                    {
                        if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                            sqlQuery.Append(string.Format(" AND QryGroup{0} = N'{1}'", item.Item1 + 1, "N", "AND"));
                        else if (ConnectionHolder.DbType == DatabaseType.HANA)
                            sqlQuery.Append(string.Format(" AND \"QryGroup{0}\" = n'{1}'", item.Item1 + 1, "N", "AND"));
                    }
                    //check if there were checked items and this query string has " And" in ....
                    if (indexedItems.Count.Equals(0))
                    {
                        // With no checked rows the text starts with ")" and then " AND", exactly
                        // five characters; removing them leaves " QryGroup2 = N'N' AND ..." with a
                        // leading space. With no rows at all only ")" is present, Math.Min keeps
                        // Remove within the length, and the result is "".
                        sqlQuery.Remove(0, Math.Min(5, sqlQuery.Length));
                    }
                }
                else if (andOrChoice.Equals("AND"))//in AND condition
                {
                    // Every row is written with its own value, so Y, N gives "QryGroup1 = N'Y' AND
                    // QryGroup2 = N'N'", and an empty value still produces a comparison with an
                    // empty literal.
                    for (int i = 0; i < prpDataTable.Rows.Count; i++)
                    {
                        string val = prpDataTable.GetValue("IsChecked", i);
                        // Doubling single quotes keeps the value inside its SQL string literal.
                        val = val?.Replace("'", "''");
                        if (first)
                        {
                            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                                sqlQuery.Append(string.Format("QryGroup{0} = N'{1}'", i + 1, val));
                            else if (ConnectionHolder.DbType == DatabaseType.HANA)
                                sqlQuery.Append(string.Format("\"QryGroup{0}\" = n'{1}'", i + 1, val));
                            first = false;
                        }
                        else if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                            sqlQuery.Append(string.Format(" {2} QryGroup{0} = N'{1}'", i + 1, val, andOrChoice));
                        else if (ConnectionHolder.DbType == DatabaseType.HANA)
                            sqlQuery.Append(string.Format(" {2} \"QryGroup{0}\" = n'{1}'", i + 1, val, andOrChoice));
                    }
                }
            }
            else
            {
                // Only rows checked "Y" appear, joined by the chosen operator: rows Y, N, Y with
                // OR give "QryGroup1 = N'Y' OR QryGroup3 = N'Y'". No parentheses are added, and
                // with nothing checked the result is "".
                for (int i = 0; i < prpDataTable.Rows.Count; i++)
                {
                    //query properties
                    string val = prpDataTable.GetValue("IsChecked", i);
                    if (!string.IsNullOrEmpty(val) && val == "Y")
                    {
                        if (first)
                        {
                            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                                sqlQuery.Append(string.Format("QryGroup{0} = N'{1}'", i + 1, val));
                            else if (ConnectionHolder.DbType == DatabaseType.HANA)
                                sqlQuery.Append(string.Format("\"QryGroup{0}\" = n'{1}'", i + 1, val));
                            first = false;
                        }
                        else
                        {
                            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                                sqlQuery.Append(string.Format(" {2} QryGroup{0} = N'{1}'", i + 1, val, andOrChoice));
                            else if (ConnectionHolder.DbType == DatabaseType.HANA)
                                sqlQuery.Append(string.Format(" {2} \"QryGroup{0}\" = n'{1}'", i + 1, val, andOrChoice));
                        }
                    }
                }
            }
            return sqlQuery.ToString();
        }

        /// <summary>
        /// Builds the summary from the same data sources that ExtractSqlQuery reads; the label in
        /// brackets is the translated OR or AND.
        /// </summary>
        static string ExtractDescription(Form form)
        {
            string ignore = form.DataSources.UserDataSources.Item("Ignore").ValueEx;
            if (!string.IsNullOrEmpty(ignore) && ignore == "Y")
            {
                return Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
            }

            int itemsCount = GetSelectedPropertiesCount(form);

            string andChoiceIdx = form.DataSources.UserDataSources.Item("AND").ValueEx;
            string andOrChoice = string.IsNullOrEmpty(andChoiceIdx) || andChoiceIdx == "1" ? Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_OR") : Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_AND");

            string exactlyChoice = form.DataSources.UserDataSources.Item("Exactly").ValueEx;
            bool exactly = string.IsNullOrEmpty(exactlyChoice) || exactlyChoice == "N" ? false : true;

            // With zero checked rows, exact mode reports none of the properties; otherwise the
            // text matches an ignored filter, in line with the empty condition ExtractSqlQuery
            // builds in that case.
            if (itemsCount == 0) //when user doesn't select any property - ignore
            {
                if (exactly) return Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_NoneOfTheProperties");
                else return Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
            }

            // A count of 64 is checked before exact mode, so 64 checked rows give the
            // all-properties text even when "Exactly" is on. Otherwise 3 checked rows in exact
            // mode with OR give the ExactlyMatch text, then "3", the Properties text and the OR
            // label in brackets.
            if (itemsCount == 64)//when user wants all properties checked - All properties
            {
                return $"{Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_AllProperties")} [{andOrChoice}]";
            }
            else if (exactly)
            {
                return $"{Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_ExactlyMatch")} {itemsCount} {Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Properties")} [{andOrChoice}]";
            }
            else
            {
                return $"{itemsCount} {Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Properties")} [{andOrChoice}]";
            }
        }

        /// <summary>
        /// Counts only rows whose IsChecked is exactly "Y"; "N", empty and any other value are not
        /// counted.
        /// </summary>
        static int GetSelectedPropertiesCount(Form form)
        {
            var prpDataTable = form.DataSources.DataTables.Item("Prps");
            int itemsCount = 0;
            for (int i = 0; i < prpDataTable.Rows.Count; i++)
            {
                string val = prpDataTable.GetValue("IsChecked", i);
                if (!string.IsNullOrEmpty(val) && val == "Y")
                {
                    itemsCount += 1;
                }
            }
            return itemsCount;
        }

        /// <summary>
        /// Resolves formUid through Bindings to the selector UID and returns "" when either lookup
        /// fails. When conditionOnly is false the condition is wrapped, e.g. "SELECT * FROM OITM
        /// WHERE (QryGroup1 = N'Y' OR QryGroup3 = N'Y')".
        /// </summary>
        public static string GetSqlQuery(string formUid, bool conditionOnly = true)
        {
            if (!Bindings.ContainsKey(formUid)) return "";

            string ipsUid = Bindings[formUid];
            if (!SqlQueries.ContainsKey(ipsUid)) return "";

            if (conditionOnly)
                return SqlQueries[ipsUid];

            string query = "";

            // An empty condition selects the whole OITM table; a DbType other than MSSQL or HANA
            // leaves the result "".
            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                query = string.IsNullOrEmpty(SqlQueries[ipsUid]) ? "SELECT * FROM OITM" : string.Format("SELECT * FROM OITM WHERE ({0})", SqlQueries[ipsUid]);
            else if (ConnectionHolder.DbType == DatabaseType.HANA)
                query = string.IsNullOrEmpty(SqlQueries[ipsUid]) ? "SELECT * FROM \"OITM\"" : string.Format("SELECT * FROM \"OITM\" WHERE ({0})", SqlQueries[ipsUid]);

            return query;
        }

        /// <summary>
        /// Uses the same two-step lookup as GetSqlQuery and returns "" when the form is unbound or
        /// its selector has no stored description.
        /// </summary>
        public static string GetDescription(string formUid)
        {
            if (!Bindings.ContainsKey(formUid)) return "";

            string ipsUid = Bindings[formUid];
            if (!Descriptions.ContainsKey(ipsUid)) return "";

            return Descriptions[ipsUid];
        }

        /// <summary>
        /// Takes the selector UID, the key Add used, and skips keys that are not present. Bindings
        /// is left as is, so forms still bound to this selector get "" from the getters until Add
        /// runs again.
        /// </summary>
        public static void Dispose(string formUid)
        {
            if (SqlQueries.ContainsKey(formUid))
                SqlQueries.Remove(formUid);

            if (Descriptions.ContainsKey(formUid))
                Descriptions.Remove(formUid);
        }

        /// <summary>
        /// Replaces all three dictionaries, Bindings included, with new empty ones; code holding
        /// the old Bindings object keeps its old contents.
        /// </summary>
        public static void DisposeAll()
        {
            SqlQueries = new Dictionary<string, string>();
            Descriptions = new Dictionary<string, string>();
            Bindings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Keyed by selector UniqueID; each value is a condition without WHERE.
        /// </summary>
        private static Dictionary<string, string> SqlQueries { get; set; }
        private static Dictionary<string, string> Descriptions { get; set; }
        /// <summary>
        /// Keys are the UIDs passed to the getters, values are selector UIDs; it is public and
        /// settable, so outside code can read or replace it.
        /// </summary>
        public static Dictionary<string, string> Bindings { get; set; }
    }
}
