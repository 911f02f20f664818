/*
 * DependencyObject holding a start time and effort as plain properties.
 */
using System;
using System.Windows;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Entity
{
    public class CustomTask : DependencyObject
    {
        public DateTime Start { get; set; }
        public TimeSpan Effort { get; set; }
    }
}
