/*
 * Drag-and-drop list box for plain string items.
 */
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    internal class StringListBox:DragAndDropListBox<string>
    {        
    }
}
