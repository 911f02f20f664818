// Stand-in for PostSharp (no weaving): the levels the add-on's [Log(...)] attributes name.
namespace PostSharp.Patterns.Diagnostics
{
    public enum LogLevel
    {
        None,
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Critical,
    }

    // Named by [Log(Verbosity = LogVerbosity.Debug)].
    public enum LogVerbosity
    {
        Default,
        Debug,
    }

    // Named by [Log(IsEnabled = BooleanDefault.OnDebug)].
    public enum BooleanDefault
    {
        Default,
        False,
        True,
        OnDebug,
    }
}
