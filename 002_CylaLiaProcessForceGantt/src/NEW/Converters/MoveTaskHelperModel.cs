/*
 * Holds move-tasks options: an all-tasks flag, a choice between shifting by a time-span text or
 * moving to a date.
 */
using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class MoveTaskHelperModel
    {
        public bool MoveTaskAllTasks { get; set; }
        public bool MoveTaskRadioTimeSpan { get; set; }
        public bool MoveTaskRadioDate { get; set; }
        public string MoveTaskTimeSpan { get; set; }
        public DateTime MoveTaskDatePicker { get; set; }
    }
}
