/*
 * Declares an empty class with no members and no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    class EventToAction
    {
    }
}
