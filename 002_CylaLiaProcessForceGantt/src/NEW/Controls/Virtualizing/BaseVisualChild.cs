using System;
using System.Windows;
using System.Windows.Controls;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing
{
    /// <summary>
    /// A planned item of the resource planning board as a virtual child: its bounds follow the
    /// item's position, and its visual (the item shown through the panel's templates) exists only
    /// while the panel shows it.
    /// </summary>
    public class BaseVisualChild : IVirtualChild
    {
        private Rect _bounds;

        public BaseVisualChild(PlannedItem item)
        {
            Data = item;
            item.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Top" || e.PropertyName == "Left" || e.PropertyName == "Duration")
                    Bounds = ItemBounds(item);
            };
            _bounds = ItemBounds(item);
        }

        private static Rect ItemBounds(PlannedItem item)
        {
            return new Rect(item.Left, item.Top, Math.Max(0, item.Duration.TotalMinutes), 1);
        }

        public Rect Bounds
        {
            get { return _bounds; }
            set
            {
                _bounds = value;
                BoundsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public VirtualizingBasePanel Parent { get; private set; }

        public EventHandler BoundsChanged { get; set; }

        public object Data { get; set; }

        public UIElement Visual { get; private set; }

        public UIElement CreateVisual(VirtualizingBasePanel parent)
        {
            Parent = parent;
            if (Visual == null)
                Visual = new ContentPresenter { Content = Data, DataContext = this };
            return Visual;
        }

        public void DisposeVisual()
        {
            Visual = null;
        }
    }
}
