/*
 * Contract for a child of a VirtualizingBasePanel: it has settable Bounds and Data, and its
 * UIElement is created by CreateVisual(parent) and released by DisposeVisual.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing {
    using System.Windows;

    using System;

    public interface IVirtualChild {
        Rect Bounds { get; set; }

        VirtualizingBasePanel Parent { get; }

        EventHandler BoundsChanged { get; }

        object Data { get; set; }

        UIElement Visual { get; }

        UIElement CreateVisual(VirtualizingBasePanel parent);

        void DisposeVisual();
    }
}
