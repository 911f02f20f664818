/*
 * Drag-and-drop list box for SortEntry items, adding nothing to the generic base class.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    internal class SortEntryListBox : DragAndDropListBox<SortEntry>
    {
         
    }
}
