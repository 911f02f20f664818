/*
 * Prepares a SAP Business One form whose layout comes from an XML definition. InitializeForm
 * freezes the form, switches it to pane 1, then calls SetControls and SetUserDataSources in turn.
 * SetControls sets the display mode of six combo boxes and fills two of them: one with item groups
 * and one with partner groups read from OCRG. SetUserDataSources resets the filter fields to their
 * defaults and lists every warehouse returned by GetNonDropShipWarehouses in a matrix, each
 * ticked. Each method releases the COM wrappers it obtains in finally blocks, so they are freed
 * even when a step throws.
 */
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.GenerateForecast
{
    /// <summary>
    /// The attribute ties this initializer to the form type, its XML layout path and two licence
    /// types.
    /// </summary>
    [LoadForm("DORBEFEN_GenForcst",
      @"UI/Forms/Custom/MRP/GenerateForecast/GenerateForecastForm.xml",
                new string[] { "DORBEFEN_GenForcst" },
               RequiredLicenceType.PF_CustomFunctionality,
               RequiredLicenceType.PF_License)]

    class GenerateForecastForm : AbstractFormInitializer
    {
        public GenerateForecastForm(Application application) : base(application)
        {
        }

        // Any exception is reported through the shared handler instead of being rethrown, so a
        // failing setup leaves a partly filled but visible form.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing suspends redrawing while combos, data sources and the matrix are
                // filled; the finally block always unfreezes it.
                form.Freeze(true);
                // Pane 1 is set before any control is filled, so the form opens on that pane.
                form.PaneLevel = 1;
                SetControls(form);
                SetUserDataSources(form);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even after an exception, so the form is shown and unfrozen in every case.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetControls(Form form)
        {
            // All six combos get description-only display, but only the item group and vendor
            // group combos have values added here.
            var comboBoxIds = new List<string> {"SelItemCmb",
                                                         "ItmGrpCmb",
                                                         "StatusCmb",
                                                          "DefaultCmb",
                                                          "DefMrpCmb",
                                                          "VenGrpCmb"
            };
            var formItems = form.Items;
            foreach (string comboBoxId in comboBoxIds)
            {
                var formItem = formItems.Item(comboBoxId);
                var comboBox = formItem.Specific as ComboBox;
                try
                {
                    // With this expand type the combo shows each entry's description rather than
                    // its value.
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    if (comboBoxId == "ItmGrpCmb")
                    {
                        // Each returned group supplies a Code, stored as the entry's value, and a
                        // Description, shown to the user.
                        var itemGroupsDictionary = ItemUtils.GetItemGroups("");
                        var validValues = comboBox.ValidValues;
                        try
                        {
                            foreach (var itemGroup in itemGroupsDictionary)
                            {
                                validValues.Add(itemGroup.Code, itemGroup.Description);
                            }
                        }
                        finally
                        {
                            // The ValidValues wrapper is released in finally, so it is freed even
                            // if an Add call throws partway through the loop.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                        }
                        // Selects the entry whose value is "-1", which matches the "-1" default
                        // that SetUserDataSources later gives the ItemGroup data source.
                        comboBox.Select("-1", BoSearchKey.psk_ByValue);
                    }
                    else if (comboBoxId == "VenGrpCmb")
                    {
                        var vendorGroupsDictionary = GetVendorGroups();
                        var validValues = comboBox.ValidValues;
                        try
                        {
                            foreach (var itemGroup in vendorGroupsDictionary)
                            {
                                validValues.Add(itemGroup.Key, itemGroup.Value);
                            }
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(validValues);
                        }
                        // Same "-1" selection as the item group combo, matching the VenGroup
                        // default.
                        comboBox.Select("-1", BoSearchKey.psk_ByValue);
                    }
                }
                finally
                {
                    // Both wrappers are released on every pass, including passes for combos that
                    // only had their display mode changed.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(comboBox);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItem);
                }
            }
        }

        // Builds a map from GroupCode to GroupName for OCRG rows filtered on GroupType. An empty
        // result gives an empty dictionary. The initial capacity of 1 is only a starting size and
        // grows as rows are added.
        private Dictionary<string, string> GetVendorGroups()
        {
            var dictionary = new Dictionary<string, string>(1);
            var queryManager = new QueryManager
            {
                SimpleTableName = "OCRG"
            };
            queryManager.SetSimpleResultFields("GroupCode", "GroupName");
            queryManager.SetSimpleWhereFields("GroupType");
            // The using block disposes the recordset on both the early return and the normal
            // return.
            using (CTRecordset rs = queryManager.ExecuteSimpleParameters("", "S"))
            {
                var rscount = rs.RecordCount;
                if (rscount == 0) return dictionary;
                for (int i = 0; i < rscount; i++)
                {
                    // A repeated GroupCode overwrites the earlier name instead of throwing, so the
                    // last row wins: rows (101, "A") then (101, "B") leave 101 mapped to "B".
                    if (!dictionary.ContainsKey(rs.Fields.Item("GroupCode").Value.ToString()))
                        dictionary.Add(rs.Fields.Item("GroupCode").Value.ToString(), rs.Fields.Item("GroupName").Value.ToString());
                    else
                        dictionary[rs.Fields.Item("GroupCode").Value.ToString()] = rs.Fields.Item("GroupName").Value.ToString();
                    // Advancing is needed on every pass; without it each iteration would read the
                    // same first row.
                    rs.MoveNext();
                }
                return dictionary;
            }
        }

        // Sets the default for each header user data source, then appends warehouse rows to the
        // WhsData table and loads them into the WhsMtx matrix.
        private void SetUserDataSources(Form form)
        {
            DataSource dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var selByDS = userDataSources.Item("SelectBy");
            var itemFromDS = userDataSources.Item("ItemFrom");
            var itemToDS = userDataSources.Item("ItemTo");
            var itemGroupDS = userDataSources.Item("ItemGroup");
            var revStatusDS = userDataSources.Item("RevStatus");
            var revDefaultDS = userDataSources.Item("RevDefault");
            var revDefMRPDS = userDataSources.Item("RevDefMrp");
            var venFromDS = userDataSources.Item("VenFrom");
            var venToDS = userDataSources.Item("VenTo");
            var venGroupDS = userDataSources.Item("VenGroup");
            var whToDS = userDataSources.Item("WhsFrom");
            var whFromDS = userDataSources.Item("WhsTo");
            var dataTables = dataSources.DataTables;
            var whDataTable = dataTables.Item("WhsData");
            var whDataRows = whDataTable.Rows;
            var formItems = form.Items;
            var whItem = formItems.Item("WhsMtx");
            var whsMtx = whItem.Specific as Matrix;
            try
            {
                // Defaults: select by "I", empty item and vendor ranges, "-1" for both groups,
                // "ALL" for status and "A" for the two default flags.
                selByDS.ValueEx = "I";
                itemFromDS.ValueEx = "";
                itemToDS.ValueEx = "";
                itemGroupDS.ValueEx = "-1";
                revStatusDS.ValueEx = "ALL";
                revDefaultDS.ValueEx = "A";
                revDefMRPDS.ValueEx = "A";
                venFromDS.ValueEx = "";
                venToDS.ValueEx = "";
                venGroupDS.ValueEx = "-1";
                whFromDS.ValueEx = "";
                whToDS.ValueEx = "";

                // Each warehouse's Code and Description fill the WhsCode and WhsName columns.
                var warehouseList = ItemUtils.GetNonDropShipWarehouses("");
                foreach (var wh in warehouseList)
                {
                    // The new row is always the last one, so its index is Count - 1 and its RowNo
                    // is Count. With an empty table and three warehouses, indexes 0, 1 and 2 get
                    // RowNo 1, 2 and 3. Rows that were already in the table shift this numbering
                    // upward.
                    whDataRows.Add();
                    int cont = whDataRows.Count;

                    whDataTable.SetValue("RowNo", cont - 1, cont);
                    // Every warehouse starts ticked, so all of them are included unless the user
                    // clears some.
                    whDataTable.SetValue("Checked", cont - 1, "Y");
                    whDataTable.SetValue("WhsCode", cont - 1, wh.Code);
                    whDataTable.SetValue("WhsName", cont - 1, wh.Description);
                }
                // The matrix shows nothing new until the data table is loaded into it here, after
                // all rows have been added.
                whsMtx.LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases every wrapper obtained above, working back from the matrix to the
                // form's DataSources object.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(whsMtx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(whItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(whDataRows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(whDataTable);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(whFromDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(whToDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(venGroupDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(venToDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(venFromDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(revDefMRPDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(revDefaultDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(revStatusDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemGroupDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemToDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemFromDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selByDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
            }
        }

        internal class Controls
        {
            
            internal class Warehouses
            {
              

                internal class Columns
                {
                    
                }
            }
        }

        internal class DataSources
        {
            

            internal class UserDataSources
            {
                

                internal class Header
                {
                    
                }
            }

            internal class DataTables
            {
                

                internal class Warehouses
                {
                    

                    internal class Columns
                    {
                        
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
            
        }

        internal class ContextMenu
        {
    }
    }
}
