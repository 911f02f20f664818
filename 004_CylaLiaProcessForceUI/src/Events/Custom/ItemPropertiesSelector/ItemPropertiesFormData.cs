/*
 * Keeps the state of an item-properties selector form in memory for each parent form type, so the
 * state can be put back when the selector opens again. Save reads four things into a new
 * ItemPropertiesFormData and stores it in the static SavedData dictionary: the "Prps" data table
 * as XML, three user data source values, and the Enabled flag of each tracked item. LoadData
 * writes those values back to a form. Both methods return early unless the form's TypeEx matches
 * the same string and a parent form type is given. Both release every COM object they fetch in a
 * finally block.
 */
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector
{
    internal class ItemPropertiesFormData
    {
        #region Members properties

        /// <summary>
        /// Holds the raw ValueEx of the "Ignore" user data source; LoadData treats an empty value
        /// or "N" as not ignoring characteristics.
        /// </summary>
        internal string IgnoreCharacteristics { get; set; }
        internal string ExactlyMatch { get; set; }
        internal string LogicalOperation { get; set; }
        internal string Characteristics { get; set; }
        internal Dictionary<string, bool> Items { get; set; }

        #endregion

        #region Constructors

        public ItemPropertiesFormData()
        {
            IgnoreCharacteristics = "";
            ExactlyMatch = "";
            LogicalOperation = "";
            Characteristics = "";
            // The keys are the form item IDs whose Enabled state is saved and restored, and the
            // values are the defaults, with only "6" enabled. The key set is fixed here, and both
            // static methods iterate over it.
            Items = new Dictionary<string, bool>(1)
            {
                {"6", true}, {"10", false}, {"9", false}, {"7", false},
                {"5", false}, {"3", false}, {"480000014", false}, {"4", false}
            };
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Static cache shared by every selector form, with one entry per parent form type; a later
        /// Save for the same type replaces the earlier entry.
        /// </summary>
        internal static Dictionary<string, ItemPropertiesFormData> SavedData = new Dictionary<string, ItemPropertiesFormData>(1);

        internal static void Save(Form form, string parentFormType, bool eraseData = false)
        {
            if (form.TypeEx != "DORBEFEN_ItmPrpSct" || string.IsNullOrEmpty(parentFormType)) return;
            // Erasing removes only the cache entry and returns before any COM object is fetched,
            // so nothing needs releasing on this path.
            if (eraseData)
            {
                if (SavedData.ContainsKey(parentFormType)) SavedData.Remove(parentFormType);
                return;
            }

            Items items = form.Items;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTableCharacteristics = dataTables.Item("Prps");

            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource   userDataSourceIgnore = userDataSources.Item("Ignore");
            UserDataSource   userDataSourceExactly = userDataSources.Item("Exactly");
            UserDataSource   userDataSourceOperation = userDataSources.Item("AND");

            try
            {
                var formData = new ItemPropertiesFormData();
                formData.Characteristics = dataTableCharacteristics.GetAsXML();
                formData.IgnoreCharacteristics = userDataSourceIgnore.ValueEx;
                formData.ExactlyMatch = userDataSourceExactly.ValueEx;
                formData.LogicalOperation = userDataSourceOperation.ValueEx;

                // Enumerates a copy of the keys, because assigning to the dictionary while
                // enumerating its live Keys collection would throw.
                foreach (string item in formData.Items.Keys.ToList())
                {
                    Item tmpItem = items.Item(item);
                    try { formData.Items[item] = tmpItem.Enabled; }
                    finally { Memory.ReleaseComObject(tmpItem); }
                }

                if (SavedData.ContainsKey(parentFormType))
                    SavedData[parentFormType] = formData;
                else
                    SavedData.Add(parentFormType, formData);
            }
            finally
            {
                Memory.ReleaseComObject(userDataSourceOperation);
                Memory.ReleaseComObject(userDataSourceExactly);
                Memory.ReleaseComObject(userDataSourceIgnore);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataTableCharacteristics);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(items);
            }
        }

        internal static void LoadData(Form form, string parentFormType)
        {
            // Nothing on the form is changed when no data was saved for this parent type, so the
            // form keeps the state it opened with.
            if (form.TypeEx != "DORBEFEN_ItmPrpSct" || string.IsNullOrEmpty(parentFormType) ||
                !SavedData.ContainsKey(parentFormType)) return;

            Items items = form.Items;
            DataSource dataSource = form.DataSources;
            DataTables dataTables = dataSource.DataTables;
            DataTable dataTableCharacteristics = dataTables.Item("Prps");

            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource   userDataSourceIgnore = userDataSources.Item("Ignore");
            UserDataSource   userDataSourceExactly = userDataSources.Item("Exactly");
            UserDataSource   userDataSourceOperation = userDataSources.Item("AND");

            try
            {
                // Freezing suspends redraw during the updates; the finally block unfreezes the
                // form even if a step throws.
                form.Freeze(true);
                ItemPropertiesFormData formData = SavedData[parentFormType];
                foreach (string item in formData.Items.Keys.ToList())
                {
                    var tmpItem = items.Item(item);
                    try
                    {
                        tmpItem.Enabled = formData.Items[item];
                        if (item != "6") continue;

                        // Item "6" is clicked only when IgnoreCharacteristics is empty or "N"; for
                        // example, a saved "Y" skips the click.
                        if ((formData.IgnoreCharacteristics != "N" && !string.IsNullOrEmpty(formData.IgnoreCharacteristics)) )
                            continue;

                        tmpItem.Click();
                    }
                    finally { Memory.ReleaseComObject(tmpItem); }
                }

                // The matrix on item "5" is refreshed from the data source right after the table
                // is reloaded, so it shows the restored rows.
                dataTableCharacteristics.LoadFromXML(formData.Characteristics);

                Item item5 = items.Item("5");
                Matrix m = item5.Specific as Matrix;
                try { m.LoadFromDataSourceEx(false); }
                finally { Memory.ReleaseComObject(m); Memory.ReleaseComObject(item5); }

                // The three user data sources are written last, after the click and the matrix
                // reload.
                userDataSourceIgnore.ValueEx = formData.IgnoreCharacteristics;
                userDataSourceExactly.ValueEx = formData.ExactlyMatch;
                userDataSourceOperation.ValueEx = formData.LogicalOperation;
            }
            finally
            {
                form.Freeze(false);

                Memory.ReleaseComObject(userDataSourceOperation);
                Memory.ReleaseComObject(userDataSourceExactly);
                Memory.ReleaseComObject(userDataSourceIgnore);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataTableCharacteristics);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(items);
            }
        }

        #endregion
    }
}
