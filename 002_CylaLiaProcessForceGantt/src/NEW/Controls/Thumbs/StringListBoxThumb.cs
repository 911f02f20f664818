/*
 * Fixes ListBoxThumb to string items and adds no members of its own.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    public class StringListBoxThumb : ListBoxThumb<string>
    {
    }
}
