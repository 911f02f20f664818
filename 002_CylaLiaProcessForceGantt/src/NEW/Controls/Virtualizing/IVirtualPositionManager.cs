/*
 * Contract for an object bound to a VirtualizingBasePanel through its settable panel property. It
 * can refresh one child's bounds and rebuild all positions. Its ChildrenCollectionChanged method
 * has the NotifyCollectionChangedEventHandler signature, so it can be attached directly to a
 * collection's change event.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing {
    public interface IVirtualPositionManager 
    {
        VirtualizingBasePanel panel { get; set; }
        
        void RefreshBounds(IVirtualChild child);

        void RebiuldPositions();

        void ChildrenCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e);
    }
}
