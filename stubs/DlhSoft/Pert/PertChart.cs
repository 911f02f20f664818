// Stand-in for the DlhSoft WPF PERT chart (DlhSoft.Windows.Controls.Pert): a renderer stand-in.
// PertChartItem and PredecessorItem hold the nodes and links the add-on makes; PertChartView is a
// plain WPF control that takes the items from ItemsSource and lays them out in columns by their
// depth in the predecessor graph (an item stands one column right of its latest predecessor), with a
// line drawn to each predecessor and the link's text at its middle.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DlhSoft.Windows.Controls.Pert
{
    public partial class PertChartItem : INotifyPropertyChanged
    {
        private object content;

        /// <summary>The add-on's record behind the node.</summary>
        public object Tag { get; set; }

        public object Content
        {
            get { return content; }
            set { content = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Content")); }
        }

        public ObservableCollection<PredecessorItem> Predecessors { get; } = new ObservableCollection<PredecessorItem>();

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public partial class PredecessorItem
    {
        /// <summary>The predecessor node.</summary>
        public PertChartItem Item { get; set; }

        /// <summary>The text shown on the link.</summary>
        public object DisplayedText { get; set; }
    }

    public partial class PertChartView : Canvas
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(PertChartView),
            new PropertyMetadata(null, (d, e) => ((PertChartView)d).Arrange()));

        public double ColumnWidth { get; set; } = 160;

        public double RowHeight { get; set; } = 60;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>Column of each item: 0 without predecessors, else one more than its deepest
        /// predecessor (a link that closes a cycle is not followed).</summary>
        public static Dictionary<PertChartItem, int> GetColumns(IEnumerable<PertChartItem> items)
        {
            var columns = new Dictionary<PertChartItem, int>();
            var visiting = new HashSet<PertChartItem>();
            int Column(PertChartItem item)
            {
                if (columns.TryGetValue(item, out var known))
                    return known;
                if (!visiting.Add(item))
                    return -1;
                var column = 0;
                foreach (var p in item.Predecessors.Where(p => p.Item != null))
                    column = System.Math.Max(column, Column(p.Item) + 1);
                visiting.Remove(item);
                columns[item] = column;
                return column;
            }
            foreach (var item in items)
                Column(item);
            return columns;
        }

        private void Arrange()
        {
            Children.Clear();
            var items = ItemsSource?.OfType<PertChartItem>().ToList() ?? new List<PertChartItem>();
            var columns = GetColumns(items);
            var rows = new Dictionary<int, int>();
            var places = new Dictionary<PertChartItem, Point>();
            foreach (var item in items)
            {
                var column = columns[item];
                rows.TryGetValue(column, out var row);
                rows[column] = row + 1;
                places[item] = new Point(column * ColumnWidth, row * RowHeight);
            }
            foreach (var item in items)
            {
                foreach (var p in item.Predecessors.Where(p => p.Item != null && places.ContainsKey(p.Item)))
                {
                    var from = places[p.Item];
                    var to = places[item];
                    Children.Add(new Line { X1 = from.X + ColumnWidth * 0.75, Y1 = from.Y + RowHeight / 4, X2 = to.X, Y2 = to.Y + RowHeight / 4, Stroke = Brushes.Gray });
                    if (p.DisplayedText != null)
                    {
                        var label = new TextBlock { Text = p.DisplayedText.ToString() };
                        SetLeft(label, (from.X + ColumnWidth * 0.75 + to.X) / 2);
                        SetTop(label, (from.Y + to.Y) / 2 + RowHeight / 4);
                        Children.Add(label);
                    }
                }
            }
            foreach (var item in items)
            {
                var box = new Border
                {
                    Width = ColumnWidth * 0.75,
                    Height = RowHeight / 2,
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(1),
                    Background = Brushes.White,
                    Child = new TextBlock { Text = (item.Content ?? item.Tag)?.ToString() ?? string.Empty },
                    DataContext = item,
                };
                SetLeft(box, places[item].X);
                SetTop(box, places[item].Y);
                Children.Add(box);
            }
            Width = (columns.Count == 0 ? 0 : columns.Values.Max() + 1) * ColumnWidth;
            Height = (rows.Count == 0 ? 0 : rows.Values.Max()) * RowHeight;
        }
    }
}
