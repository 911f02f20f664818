/*
 * Keeps the checklist for one grid column's value filter. Each entry pairs a distinct text value
 * of a resource property with a checked flag. The constructor looks up the property named by the
 * column code on the given type by reflection and sets up the commands. Running BuildCollection
 * rebuilds the list from the model's resources, keeps earlier unchecks, refreshes the model's
 * resource filter and opens the popup. FilterEnabled decides which resources feed the list: every
 * resource while any entry is unchecked, otherwise only those the model's filter passes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using CylaLia.ProcessForce.Gantt.NEW.Data.Collections;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.UI.Base;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    public class GridColumnFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even an unchanged one;
        /// _BuildCollection sets it true only after a rebuild succeeds.
        /// </summary>
        private bool _OpenPopup;
        public bool OpenPopup
        {
            get
            {
                return _OpenPopup;
            }

            set
            {
                _OpenPopup = value;
                OnPropertyChanged("OpenPopup");
            }
        }

        public string ColumnCode { get; set; }
        private string _ColumnHeaderDescription = "adasda";
        public string ColumnHeaderDescription
        {
            get
            {
                return _ColumnHeaderDescription;
            }

            set
            {
                _ColumnHeaderDescription = value;
                OnPropertyChanged("ColumnHeaderDescription");
            }
        }

        public string ColumnHeaderToolTipText { get; set; }

        private string _Mark = "mark all";
        public string MarkString
        {
            get
            {
                return _Mark;
            }

            set
            {
                _Mark = value;
                OnPropertyChanged("MarkString");
            }
        }

        private string _UnMark = "unmark all";
        public string UnMarkString
        {
            get
            {
                return _UnMark;
            }

            set
            {
                _UnMark = value;
                OnPropertyChanged("UnMarkString");
            }
        }

        private bool _filterEnable;
        public bool FilterEnable
        {
            get
            {
                return _filterEnable;
            }

            set
            {
                // Only a real change raises PropertyChanged, so FilterEnabled can assign this on
                // every call without repeated notifications.
                if (_filterEnable != value)
                {
                    _filterEnable = value;
                    OnPropertyChanged("FilterEnable");
                }
            }
        }

        /// <summary>
        /// Each key is a distinct value of the column's property as text, and Value true means
        /// checked; the setter swaps in a whole new collection rather than editing in place.
        /// </summary>
        private ObservableCollection<BindableKeyValuePair<string, bool>> _Collection;
        public ObservableCollection<BindableKeyValuePair<string, bool>> Collection
        {
            get
            {
                return _Collection;
            }

            set
            {
                _Collection = value;
                OnPropertyChanged("Collection");
            }
        }

        public BaseCommand MarkAll { get; set; }
        public BaseCommand UnMarkAll { get; set; }

        private BaseCommand _bCool;
        public BaseCommand BuildCollection
        {
            get
            {
                return _bCool;
            }

            set
            {
                _bCool = value;
                OnPropertyChanged("BuildCollection");
            }
        }

        /// <summary>
        /// Set once by the constructor; prop is the public property of Type named ColumnCode, or
        /// null when Type has none.
        /// </summary>
        private GantModel Model;
        private Type Type;
        private PropertyInfo prop;
        public GridColumnFilter(string columnCode, GantModel model, Type t)
        {
            Model = model;
            ColumnCode = columnCode;
            Type = t;
            Collection = new ObservableCollection<BindableKeyValuePair<string, bool>>();


            // When no such property exists, prop stays null and later getValue calls throw, which
            // _BuildCollection's catch turns into an empty list.
            prop = Type.GetProperty(ColumnCode);
            MarkAll = new BaseCommand(Mark);
            BuildCollection = new BaseCommand(_BuildCollection);
        }
        /// <summary>
        /// The parameter shadows the prop field: it is the command parameter, and only the exact
        /// text "true" checks every entry, while any other text unchecks them all.
        /// </summary>
        private void Mark(object prop)
        {
            foreach (BindableKeyValuePair<string, bool> item in Collection)
            {
                item.Value = prop.ToString() == "true";
            }
        }
        private void _BuildCollection(object val)
        {
            try
            {
                // With any entry unchecked, every resource supplies values, so values hidden by
                // the current filter can still be rechecked; otherwise only resources passing
                // Model.Filter do.
                if (FilterEnabled())
                {
                    ObservableCollection<BindableKeyValuePair<string, bool>> tmpCollection = new ObservableCollection<BindableKeyValuePair<string, bool>>();
                    foreach (var item in Model.ResourceManager.Resources)
                    {
                        var val1 = getValue(item.Item);
                        if (!tmpCollection.Any(p => p.Key == val1))
                        {
                            // A value stays checked unless the old list had it unchecked, so new
                            // values start checked: old {A:false, B:true} with resource values A,
                            // B, C, B gives A unchecked, B and C checked, and the second B
                            // skipped.
                            bool marked = !Collection.Any(p => p.Key == val1 && p.Value == false);
                            tmpCollection.Add(new BindableKeyValuePair<string, bool>(val1,
                            marked,
                            Model));
                        }
                    }
                    // Swapping only after the loop keeps the old Collection readable for the mark
                    // lookups above.
                    Collection = tmpCollection;
                }
                else
                {
                    ObservableCollection<BindableKeyValuePair<string, bool>> tmpCollection = new ObservableCollection<BindableKeyValuePair<string, bool>>();
                    foreach (var item in Model.ResourceManager.Resources)
                    {
                        if (Model.Filter(item))
                        {
                            var val1 = getValue(item.Item);
                            if (!tmpCollection.Any(p => p.Key == val1))
                            {
                                bool marked = !Collection.Any(p => p.Key == val1 && p.Value == false);
                                tmpCollection.Add(new BindableKeyValuePair<string, bool>(val1,
                                marked,
                                Model));
                            }
                        }
                    }
                    Collection = tmpCollection;
                }
                // Runs after the swap so the model filters against the new marks.
                Model.RefreshResourceFilter();
                OpenPopup = true;
            }
            catch
            {
                // Any failure leaves an empty list, and the popup is not opened.
                Collection = new ObservableCollection<BindableKeyValuePair<string, bool>>();
            }
        }
        /// <summary>
        /// Returns true when any entry is unchecked and stores that in FilterEnable; a null
        /// collection counts as no active filter.
        /// </summary>
        public bool FilterEnabled()
        {
            bool ret = false;
            if (Collection == null)
            {
                ret = false;
            }
            else
            {
                ret = Collection.Count(p => p.Value == false) > 0;
            }
            FilterEnable = ret;
            return FilterEnable;
        }
        /// <summary>
        /// A null property value becomes the empty string, so all null values share one entry in
        /// the list.
        /// </summary>
        public string getValue(object o)
        {
            var val = prop.GetValue(o, null);
            if (val != null)
            {
                return val.ToString();
            }
            return string.Empty;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
