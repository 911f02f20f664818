/*
 * Fills the four combo boxes of the MRP selection-criteria form when it opens. Scenarios come from
 * the @DORBEFEN_OSCE table, item groups from OITB and vendor groups from OCRG; the order-type
 * combo is only given a default selection. InitializeForm freezes the form, calls SetData, and in
 * its finally block makes the form visible and unfreezes it. SetData gets a COM handle for each
 * combo and for the "Scenario" user data source, fills them from the three query helpers, and
 * releases every handle in its own finally block. Each helper turns its recordset into a
 * dictionary from code to name.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.CostAccounting.Core;
using CylaLia.ProcessForce.API.Cache;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.Forecast
{
    [LoadForm("DORBEFEN_MrpSelCrt", "UI/Forms/Custom/MRP/MrpSelectionCriteria/MrpSelectionCriteriaForm.xml", new string[] { "DORBEFEN_MrpSelCrit" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.LocManView)]
    class MrpSelectionCriteriaForm : AbstractFormInitializer
    {
        public MrpSelectionCriteriaForm(Application application) : base(application)
        {
        }

        // An exception is shown through ExceptionHandler rather than passed on to the caller. The
        // finally block then shows and unfreezes the form, so a failed fill still leaves an open
        // form that the user can work with.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze the form while it is filled
                form.Freeze(true);
                SetData(form);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // The item ids must match the controls in the form's XML layout. All handles are fetched
        // before the try block so that the finally block can release every one of them.
        private void SetData(Form form)
        {
            Items items = form.Items;

            Item scenarioItem = items.Item("ScenCmb");
            ComboBox scenarioCombo = scenarioItem.Specific as ComboBox;
            ValidValues scenarioValidValues = scenarioCombo.ValidValues;

            Item ordTypeItem = items.Item("OrdTypeCmb");
            ComboBox ordTypeCombo = ordTypeItem.Specific as ComboBox;

            Item itmGrpItem = items.Item("ItmGrpCmb");
            ComboBox itmGrpCombo = itmGrpItem.Specific as ComboBox;
            ValidValues itmGrpValidValues = itmGrpCombo.ValidValues;

            Item venGrpItem = items.Item("VenGrpCmb");
            ComboBox venGrpCombo = venGrpItem.Specific as ComboBox;
            ValidValues venGrpValidValues = venGrpCombo.ValidValues;

            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            // The default scenario is written through this user data source, not by calling Select
            // on the combo.
            UserDataSource userDataSource = userDataSources.Item("Scenario");
                                               
            try
            {
                // Scenarios
                scenarioCombo.ExpandType = BoExpandType.et_DescriptionOnly;

                Dictionary<string, string> scenarios = GetScenarios();

                // If no scenarios are found, no default is written and the combo keeps what the
                // layout gives it.
                if(scenarios.Count > 0)
                {
                    // firstKey keeps the first non-empty key the enumeration yields. An empty code
                    // is still added as a valid value, but the next key then takes its place as
                    // the default.
                    string firstKey = "";
                    foreach(KeyValuePair<string, string> keyValuePair in scenarios)
                    {
                        if (string.IsNullOrEmpty(firstKey))
                        {
                            firstKey = keyValuePair.Key;
                        }

                        // The combo shows only the name because ExpandType is set to description
                        // only, while the code is the stored value.
                        scenarioValidValues.Add(keyValuePair.Key, keyValuePair.Value);
                    }

                    userDataSource.ValueEx = firstKey;
                }

                // Order types
                ordTypeCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                // This combo gets no values from code, so "All" must already be one of its valid
                // values in the layout.
                ordTypeCombo.Select("All", BoSearchKey.psk_ByValue);

                // Item groups
                itmGrpCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                Dictionary<string, string> itmGrps = GetItemGroups();
                foreach (KeyValuePair<string, string> keyValuePair in itmGrps)
                {
                    itmGrpValidValues.Add(keyValuePair.Key, keyValuePair.Value);
                }
                // "ALL" is matched by value and is not added by this loop, so it must already be
                // present in the combo's valid values. Note that the case differs from the order
                // type's "All".
                itmGrpCombo.Select("ALL", BoSearchKey.psk_ByValue);

                // Vendor groups
                venGrpCombo.ExpandType = BoExpandType.et_DescriptionOnly;
                Dictionary<string, string> venGrps = GetVendorGroups();
                foreach (KeyValuePair<string, string> keyValuePair in venGrps)
                {
                    venGrpValidValues.Add(keyValuePair.Key, keyValuePair.Value);
                }
                venGrpCombo.Select("ALL", BoSearchKey.psk_ByValue);
            }
            finally
            {
                // Handles are released roughly in reverse order of acquisition, so child objects
                // go before the collections they came from.
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(venGrpValidValues);
                Memory.ReleaseComObject(venGrpCombo);
                Memory.ReleaseComObject(venGrpItem);
                Memory.ReleaseComObject(itmGrpValidValues);
                Memory.ReleaseComObject(itmGrpCombo);
                Memory.ReleaseComObject(itmGrpItem);
                Memory.ReleaseComObject(ordTypeCombo);
                Memory.ReleaseComObject(ordTypeItem);
                Memory.ReleaseComObject(scenarioValidValues);
                Memory.ReleaseComObject(scenarioCombo);
                Memory.ReleaseComObject(scenarioItem);
                Memory.ReleaseComObject(items);
            }
        }


        // Vendor groups are filtered on Locked and GroupType. After the leading empty argument,
        // one value is passed for each where field in the same order. This returns only rows with
        // Locked "N" and GroupType "S".
        private Dictionary<string, string> GetVendorGroups()
        {
            QueryManager queryManager = new QueryManager();

            queryManager.SimpleTableName = "OCRG";

            queryManager.SetSimpleResultFields("GroupCode", "GroupName");
            queryManager.SetSimpleWhereFields("Locked", "GroupType");

            // The capacity of 1 is only a starting size; the dictionary grows as rows are added.
            Dictionary<string, string> groups = new Dictionary<string, string>(1);

            // The using block disposes the recordset on every path out, including the early
            // return.
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", "N", "S"))
            {
                int recordsetCount = recordset.RecordCount;

                // With no rows, the caller gets an empty dictionary and adds no valid values.
                if (recordsetCount == 0)
                {
                    return groups;
                }

                // The loop is bounded by RecordCount, and each row is read before MoveNext
                // advances. For example, with three rows the fields are read at positions 0, 1 and
                // 2.
                for (int index0 = 0; index0 < recordsetCount; ++index0)
                {
                    string key = recordset.Fields.Item("GroupCode").Value.ToString();
                    string value = recordset.Fields.Item("GroupName").Value.ToString();

                    // A repeated code does not throw. The row read last overwrites the name, so
                    // for codes A, B, A the name from the third row wins.
                    if(groups.ContainsKey(key))
                    {
                        groups[key] = value;
                    }
                    else
                    {
                        groups.Add(key, value);
                    }

                    recordset.MoveNext();
                }

                return groups;
            }
        }

        // Follows the same steps as GetVendorGroups against OITB, filtering only on Locked = "N".
        // Rows are keyed by ItmsGrpCod.
        private Dictionary<string, string> GetItemGroups()
        {
            QueryManager queryManager = new QueryManager();

            queryManager.SimpleTableName = "OITB";

            queryManager.SetSimpleResultFields("ItmsGrpCod", "ItmsGrpNam");
            queryManager.SetSimpleWhereFields("Locked");

            Dictionary<string, string> groups = new Dictionary<string, string>(1);

            // The single value after the empty leading argument matches the one where field,
            // Locked.
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", "N"))
            {
                int recordsetCount = recordset.RecordCount;

                if (recordsetCount == 0)
                {
                    return groups;
                }

                for (int index0 = 0; index0 < recordsetCount; ++index0)
                {
                    string key = recordset.Fields.Item("ItmsGrpCod").Value.ToString();
                    string value = recordset.Fields.Item("ItmsGrpNam").Value.ToString();

                    if (groups.ContainsKey(key))
                    {
                        groups[key] = value;
                    }
                    else
                    {
                        groups.Add(key, value);
                    }

                    recordset.MoveNext();
                }

                return groups;
            }
        }

        // Sets no where fields, so every row of the scenario table is returned. Each row is keyed
        // by Code with Name as its text.
        private Dictionary<string, string> GetScenarios()
        {
            QueryManager queryManager = new QueryManager();

            queryManager.SimpleTableName = "@DORBEFEN_OSCE";

            queryManager.SetSimpleResultFields("Code", "Name");

            Dictionary<string, string> scenarios = new Dictionary<string, string>(1);

            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters(""))
            {
                int recordsetCount = recordset.RecordCount;

                if (recordsetCount == 0)
                {
                    return scenarios;
                }

                for (int index0 = 0; index0 < recordsetCount; ++index0)
                {
                    string key = recordset.Fields.Item("Code").Value.ToString();
                    string value = recordset.Fields.Item("Name").Value.ToString();

                    // Duplicate codes resolve the same way as in the group helpers: the last row
                    // read sets the name.
                    if (scenarios.ContainsKey(key))
                    {
                        scenarios[key] = value;
                    }
                    else
                    {
                        scenarios.Add(key, value);
                    }
                                        
                    recordset.MoveNext();
                }

                return scenarios;
            }
        }

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {

                internal class Header
                {
                }
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
