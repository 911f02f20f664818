/*
 * A command whose Undo and Redo bodies are empty, so calling either changes nothing.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Commands;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    class DivideCommnad:IUICommand
    {
        public void Undo()
        {
        }

        public void Redo()
        {
        }
    }
}
