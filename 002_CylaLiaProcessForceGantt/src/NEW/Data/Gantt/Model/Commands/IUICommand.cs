/*
 * Contract for a command that can be undone and redone, with no arguments and no result.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Commands
{
    public interface IUICommand
    {
        void Undo();
        void Redo();
    }
}
