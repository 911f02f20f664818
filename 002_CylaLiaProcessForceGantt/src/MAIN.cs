/*
 * Holds an empty static Main that does nothing when run.
 */
namespace CylaLia.ProcessForce.Gantt
{
    class MAIN
    {
        static public void Main()
        {

        }

    }
}
