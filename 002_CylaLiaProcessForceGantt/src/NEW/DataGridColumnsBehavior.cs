/*
 * Attaches a Resource to a DataGrid and keeps the grid's columns in step with it. When the
 * attached Resource changes, the columns built for that grid's earlier resource are removed and
 * one read-only text column is added per AdditionalData item. The resource's ColumnsCollection is
 * then either seeded from the grid's columns, or merged with the additional data and applied to
 * the columns' visibility, editability and order. Each ResourceColumnElem is subscribed so that
 * later IsVisible or IsActive changes reach its grid's column. Every lookup works on the static
 * dataGrid field, which each handler sets before searching, and matches columns by the Name and ID
 * attached properties from DataGridUtil.
 */
using CylaLia.ProcessForce.Gantt.NEW.Controls.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW
{
    public class DataGridColumnsBehavior
    {
        /// <summary>
        /// Static, holding the grid being worked on; the column-change handler points it at the
        /// grid of the changed entry before the lookups and checkbox search below.
        /// </summary>
        private static DataGrid dataGrid;
        /// <summary>
        /// The ID and name of each column added for the grid now in dataGrid. It is the same list
        /// object stored for that grid in addedColumnsByGrid, so clearing or filling it updates the
        /// grid's record.
        /// </summary>
        private static List<Tuple<int, string>> addedColumns;
        /// <summary>
        /// One added-column list per grid, so several grids can each carry a Resource and only
        /// remove their own columns. Keys are weak, so an entry does not keep a grid alive.
        /// </summary>
        private static readonly ConditionalWeakTable<DataGrid, List<Tuple<int, string>>> addedColumnsByGrid = new ConditionalWeakTable<DataGrid, List<Tuple<int, string>>>();
        /// <summary>
        /// Maps each subscribed column entry back to its grid, letting Info_PropertyChanged point
        /// dataGrid at the right grid whatever grid was handled last.
        /// </summary>
        private static readonly ConditionalWeakTable<ResourceColumnElem, DataGrid> gridByColumnElem = new ConditionalWeakTable<ResourceColumnElem, DataGrid>();
        #region ResourceProperty

        /// <summary>
        /// The change callback runs only when the stored value actually changes, so setting the
        /// same Resource again does not rebuild the columns.
        /// </summary>
        public static readonly DependencyProperty ResourceProperty =
            DependencyProperty.RegisterAttached("Resource",
                                                typeof(Resource),
                                                typeof(DataGridColumnsBehavior),
                                                new UIPropertyMetadata(null, ResourcePropertyChanged));

        /// <summary>
        /// The steps run in a fixed order: remove old columns, add new ones, reconcile
        /// ColumnsCollection, then subscribe. The apply step looks up the columns added just before
        /// it.
        /// </summary>
        private static void ResourcePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            dataGrid = source as DataGrid;
            addedColumns = dataGrid != null
                ? addedColumnsByGrid.GetValue(dataGrid, g => new List<Tuple<int, string>>())
                : new List<Tuple<int, string>>();
            Resource resource = e.NewValue as Resource;
            // Used only as a holder for each name in the removal loop below.
            ResourceColumnElem resourceColumnElem = new ResourceColumnElem();
            foreach (var item in addedColumns)
            {
                resourceColumnElem.ColumnName = item.Item2;

                DataGridColumn findedColumn = GetColumnByName(resourceColumnElem.ColumnName);
                if (findedColumn != null)
                {
                    dataGrid.Columns.Remove(findedColumn);
                }
            }
            // The Where filter below checks addedColumns lazily while the loop adds to it. After
            // this clear, it therefore skips only a later AdditionalData item whose ID repeats an
            // earlier one.
            addedColumns.Clear();
            int i = 0;
            if (resource == null || resource.AdditionalData == null)
            {
                return;
            }
            // add additional resource data
            foreach (var elem in resource.AdditionalData.Where(r => !addedColumns.Any(p => p.Item1 == r.ID)))
            {
                #region CellStyle

                var cellStyle = new Style
                {
                    TargetType = typeof(DataGridCell)
                };

                var setter = new Setter
                {
                    Property = FrameworkElement.HeightProperty,
                    Value = 30.0
                };
                cellStyle.Setters.Add(setter);

                var trigger = new Trigger
                {
                    Property = DataGridCell.IsSelectedProperty,
                    Value = true
                };
                trigger.Setters.Add(new Setter(Border.BorderBrushProperty, new SolidColorBrush(Color.FromRgb(173, 216, 230))));
                trigger.Setters.Add(new Setter(Border.BackgroundProperty, new SolidColorBrush(Color.FromRgb(173, 216, 230))));
                cellStyle.Triggers.Add(trigger);

                #endregion CellStyle

                var dataGridColumn = new DataGridTextColumn
                {
                    CanUserSort = false,
                    Visibility = Visibility.Visible,
                    IsReadOnly = true,
                    Header = elem.Name,
                    CellStyle = cellStyle
                };
                DataGridUtil.SetName(dataGridColumn, elem.Name);
                DataGridUtil.SetID(dataGridColumn, elem.ID);

                // i counts columns added, not items read, so a skipped duplicate ID does not
                // advance it. For IDs 5, 7, 5, 9 the columns for 5, 7 and 9 bind
                // AdditionalTaskData[0], [1] and [2].
                var binding = new Binding(string.Format("AdditionalTaskData[{0}].Value", i)) { Mode = BindingMode.TwoWay };

                dataGridColumn.Binding = binding;
                dataGrid.Columns.Add(dataGridColumn);
                addedColumns.Add(new Tuple<int, string>(elem.ID, elem.Name));
                i++;
            }

            // An empty or null collection is built from the grid's columns as they stand, in grid
            // order. Each entry takes the column's attached ID and Name, its header text, true,
            // and its writability twice. The last argument is the running count, numbering entries
            // 0, 1, 2.
            if (resource.ColumnsCollection == null || resource.ColumnsCollection.Count == 0) // if not exists, set current columns
            {
                if (resource.ColumnsCollection == null) { resource.ColumnsCollection = new ObservableCollection<ResourceColumnElem>(); }
                foreach (var column in dataGrid.Columns)
                {
                    resource.ColumnsCollection.Add(new ResourceColumnElem(DataGridUtil.GetID(column),
                                                                          DataGridUtil.GetName(column),
                                                                          column.Header.ToString(),
                                                                          true,
                                                                          !column.IsReadOnly,
                                                                          !column.IsReadOnly,
                                                                          resource.ColumnsCollection.Count));
                }
            }
            else
            {
                // added new columns(DB or asdditional) and update from asdditional
                foreach (var column in resource.ColumnsCollection.Where(p => p.ID > 0 && resource.AdditionalData.Any(d => p.ID == d.ID && !p.ColumnName.Equals(d.Name, StringComparison.InvariantCultureIgnoreCase))))
                {
                    // First cannot fail here, because the filter above kept only entries with a
                    // matching AdditionalData ID.
                    var data = resource.AdditionalData.First(p => p.ID == column.ID);
                    column.ColumnName = data.Name;
                    column.Description = data.Name;
                }
                // Entries with ID 0 or below are matched by name elsewhere, so only a positive ID
                // counts as already present. A new item is appended with true, false, false and
                // the next count.
                foreach (var column in resource.AdditionalData.Where(r => !resource.ColumnsCollection.Any(c => c.ID > 0 && c.ID == r.ID)))
                {
                    resource.ColumnsCollection.Add(new ResourceColumnElem(column.ID, column.Name, column.Name, true, false, false, resource.ColumnsCollection.Count));
                }
                // update Resource
                foreach (var column in resource.ColumnsCollection.OrderBy(p => p.Position))
                {
                    DataGridColumn findedColumn = null;
                    // ID 0 is the attached ID's default, shared by every column never given one. A
                    // lookup by 0 would return the first such column, so non-positive IDs fall
                    // back to the name.
                    if (column.ID > 0)
                    {
                        findedColumn = GetColumnByID(column.ID);
                    }
                    else
                    {
                        findedColumn = GetColumnByName(column.ColumnName);
                    }
                    if (findedColumn != null)
                    {
                        findedColumn.Visibility = column.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                        findedColumn.IsReadOnly = !column.IsActive;
                        findedColumn.DisplayIndex = column.Position;
                    }
                }
            }
            foreach (var column in resource.ColumnsCollection)
            {
                // Removing before adding leaves exactly one subscription, even when the same entry
                // is processed again.
                column.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Info_PropertyChanged);
                column.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Info_PropertyChanged);
                // Remove comes first because ConditionalWeakTable.Add throws if the key is already
                // present.
                gridByColumnElem.Remove(column);
                gridByColumnElem.Add(column, dataGrid);
            }
        }

        /// <summary>
        /// Reacts only to IsVisible and IsActive; other property names, such as the ColumnName and
        /// Description changes made during a merge, fall through the switch.
        /// </summary>
        private static void Info_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ResourceColumnElem resourceColumnElem = sender as ResourceColumnElem;
            if (resourceColumnElem != null)
            {
                DataGrid ownerGrid;
                // When the entry has no grid recorded, dataGrid keeps whatever grid it last
                // pointed at.
                if (gridByColumnElem.TryGetValue(resourceColumnElem, out ownerGrid))
                {
                    dataGrid = ownerGrid;
                }
                switch (e.PropertyName)
                {
                    case "IsVisible":
                        {
                            // Both cases look the column up by name, even for entries that carry a
                            // positive ID.
                            var column = GetColumnByName(resourceColumnElem.ColumnName);
                            if (column != null)
                            {
                                column.Visibility = resourceColumnElem.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                            }
                            break;
                        }
                    case "IsActive":
                        {
                            var column = GetColumnByName(resourceColumnElem.ColumnName);
                            if (column != null)
                            {
                                column.IsReadOnly = !resourceColumnElem.IsActive;
                                string controlName = string.Empty;
                                // The "Freeze" column toggles the checkbox named freezeCheckBox and
                                // the "LockWholeMO" column the one named lockCheckBox; other
                                // columns toggle none.
                                if (resourceColumnElem.ColumnName == "Freeze")
                                {
                                    controlName = "freezeCheckBox";
                                }
                                else if (resourceColumnElem.ColumnName == "LockWholeMO")
                                {
                                    controlName = "lockCheckBox";
                                }
                                // An empty controlName skips the search; a checkbox is changed
                                // only if one with that name is found under the grid.
                                var checkbox = controlName == string.Empty ? null : UIHelper.FindChild<CheckBox>(dataGrid, controlName);
                                if (checkbox != null)
                                {
                                    checkbox.IsEnabled = resourceColumnElem.IsActive;
                                }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Linear scan of the grid in dataGrid, returning the first column whose attached Name
        /// matches, or null. Columns never named carry "", so an empty name matches the first of
        /// those.
        /// </summary>
        public static DataGridColumn GetColumnByName(string columnName)
        {
            foreach (var column in dataGrid.Columns)
            {
                if (DataGridUtil.GetName(column) == columnName)
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first column whose attached ID equals columnID, or null. An ID of 0 matches
        /// any column never given one.
        /// </summary>
        public static DataGridColumn GetColumnByID(int columnID)
        {
            foreach (var column in dataGrid.Columns)
            {
                if (DataGridUtil.GetID(column) == columnID)
                {
                    return column;
                }
            }
            return null;
        }

        /// <summary>
        /// Setting the value on a DataGrid triggers ResourcePropertyChanged, which rebuilds that
        /// grid's columns.
        /// </summary>
        public static void SetResource(DependencyObject element, Resource value)
        {
            element.SetValue(ResourceProperty, value);
        }

        public static Resource GetResource(DependencyObject element)
        {
            return (Resource)element.GetValue(ResourceProperty);
        }

        #endregion ResourceProperty
    }

    /// <summary>
    /// Attached Name and ID tags that let columns be matched without relying on header text.
    /// </summary>
    public class DataGridUtil
    {
        #region attached property Name

        /// <summary>
        /// Defaults to "", the value seen on any column never named.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(DataGridUtil),
                                                new UIPropertyMetadata(""));

        public static string GetName(DependencyObject obj)
        {
            return (string)obj.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }

        #endregion attached property Name

        #region attached property ID

        /// <summary>
        /// Defaults to 0, which is why callers treat only positive IDs as real.
        /// </summary>
        public static readonly DependencyProperty IDProperty =
            DependencyProperty.RegisterAttached("ID", typeof(int), typeof(DataGridUtil),
                                                new UIPropertyMetadata(0));

        public static int GetID(DependencyObject obj)
        {
            return (int)obj.GetValue(IDProperty);
        }

        public static void SetID(DependencyObject obj, int value)
        {
            obj.SetValue(IDProperty, value);
        }

        #endregion attached property ID
    }
}
