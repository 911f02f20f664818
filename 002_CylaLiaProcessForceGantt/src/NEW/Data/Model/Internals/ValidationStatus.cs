namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals
{
    /// <summary>Result of checking a split line's times.</summary>
    public enum ValidationStatus
    {
        Ok,
        Warning,
        Error,
    }
}
