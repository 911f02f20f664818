namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    partial class TaskEventHandler
    {
        /// <summary>Set by the Display button just before it double-clicks an attachment's path cell (the press on the matrix goes through only then).</summary>
        private bool isDisplayAttachment;
    }
}
