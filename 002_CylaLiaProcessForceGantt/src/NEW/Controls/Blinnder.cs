/*
 * Handles a selection-changed event only by marking it handled, so it stops bubbling to ancestors.
 */
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    class Blinnder
    {
        public static void BlindComboBox(object sender, SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
