// The add-on's own logging aspect attributes (not PostSharp's), written from their callers in 004.
// Nothing weaves them here: each only carries the settings its callers pass (constructor arguments
// and named properties), and the marked code runs as written. Declared in CylaLia.ProcessForce so
// that the callers (all in CylaLia.ProcessForce.* namespaces) see them without a using; [ExtremeLogging]
// joins the class already declared in CylaLia.ProcessForce.UI, [ExtremeLogger] goes where its file looks.
using System;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce
{
    // Severity named by [LogMethod(LogSeverity.Debug)] and [LogException(LogSeverity.Error)].
    public enum LogSeverity
    {
        Debug,
        Error,
    }

    // Part of a logged method named by [LogDisableAspect(MethodPart.Entry)].
    public enum MethodPart
    {
        Entry,
        Success,
        ExecutionTime,
    }

    // Named by [ExtremelyLog(MemberLoggingOptions.ArrivalAndIfThrows)].
    public enum MemberLoggingOptions
    {
        ArrivalAndIfThrows,
    }

    // Named by [ExtremeLogging(IsInputLoggingEnabled = ExtremeLoggingInputMode.BeforeAndAfter)].
    public enum ExtremeLoggingInputMode
    {
        BeforeAndAfter,
    }

    // Named by [ExtremeLogging(LogKind = LogKind.Exception)].
    public enum LogKind
    {
        Exception,
    }

    // Named by [LogAspect(ExceptionThrown = LogExceptionThrown.ReplaceWithWarning, ...)].
    public enum LogExceptionThrown
    {
        ReplaceWithWarning,
    }

    // [LogAspect], [LogAspect(DebugOnly = false)], [LogAspect(AttributeExclude = true)],
    // [LogAspect(ExceptionThrown = LogExceptionThrown.ReplaceWithWarning, ExceptionThrownSeverity = LogLevel.Warning)]
    public class LogAspectAttribute : MulticastAttribute
    {
        public bool DebugOnly { get; set; }

        public LogExceptionThrown ExceptionThrown { get; set; }

        public LogLevel ExceptionThrownSeverity { get; set; }
    }

    // [LogException], [LogException(LogLevel.Warning)], [LogException(LogSeverity.Error)],
    // [LogException(AttributeExclude = true)]
    public class LogExceptionAttribute : MulticastAttribute
    {
        public LogExceptionAttribute()
        {
        }

        public LogExceptionAttribute(LogLevel level)
        {
            Level = level;
        }

        public LogExceptionAttribute(LogSeverity severity)
        {
            Severity = severity;
        }

        public LogLevel Level { get; private set; }

        public LogSeverity Severity { get; private set; }
    }

    // [Trace], [Trace(AttributeExclude = true)], [Trace(IgnoreReturnValue = true, Exclude = true, Tags = "...")]
    public class TraceAttribute : MulticastAttribute
    {
        public bool IgnoreReturnValue { get; set; }

        public bool Exclude { get; set; }

        public string Tags { get; set; }
    }

    // [LogMethod], [LogMethod(LogSeverity.Debug)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogMethodAttribute : Attribute
    {
        public LogMethodAttribute()
        {
        }

        public LogMethodAttribute(LogSeverity severity)
        {
            Severity = severity;
        }

        public LogSeverity Severity { get; private set; }
    }

    // [ExtremeLog], [ExtremeLog("businessObjectInfo")]: the argument names a parameter to record.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property)]
    public class ExtremeLogAttribute : Attribute
    {
        public ExtremeLogAttribute()
        {
        }

        public ExtremeLogAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }

    // [ExtremelyVerbose], [ExtremelyVerbose(ExcludeByNamePattern = ".*Min")],
    // [ExtremelyVerbose(Verbosity = LogVerbosity.Debug)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremelyVerboseAttribute : Attribute
    {
        public string ExcludeByNamePattern { get; set; }

        public LogVerbosity Verbosity { get; set; }
    }

    // [LogDisableAspect(MethodPart.Entry)]: a type carries one per part it turns off.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class LogDisableAspectAttribute : Attribute
    {
        public LogDisableAspectAttribute(MethodPart part)
        {
            Part = part;
        }

        public MethodPart Part { get; private set; }
    }

    // [LogExecution(Priority = 1)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogExecutionAttribute : Attribute
    {
        public int Priority { get; set; }
    }

    // [Loggable(AttributeReplace = true)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LoggableAttribute : Attribute
    {
        public bool AttributeReplace { get; set; }
    }

    // [ExtremelyLog(MemberLoggingOptions.ArrivalAndIfThrows)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremelyLogAttribute : Attribute
    {
        public ExtremelyLogAttribute(MemberLoggingOptions options)
        {
            Options = options;
        }

        public MemberLoggingOptions Options { get; private set; }
    }

    // [PSysLog(LogLevel.Info, logResult: false)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class PSysLogAttribute : Attribute
    {
        public PSysLogAttribute(LogLevel level, bool logResult)
        {
            Level = level;
            LogResult = logResult;
        }

        public LogLevel Level { get; private set; }

        public bool LogResult { get; private set; }
    }

    // [LogLevel(LogLevel.Debug)], [LogMethodLevel(LogLevel.Debug)]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogLevelAttribute : Attribute
    {
        public LogLevelAttribute(LogLevel level)
        {
            Level = level;
        }

        public LogLevel Level { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogMethodLevelAttribute : Attribute
    {
        public LogMethodLevelAttribute(LogLevel level)
        {
            Level = level;
        }

        public LogLevel Level { get; private set; }
    }

    // [return: LogIgnore]: the return value is not recorded.
    [AttributeUsage(AttributeTargets.ReturnValue)]
    public class LogIgnoreAttribute : Attribute
    {
    }

    // [NotLogged] on a parameter (a password): its value is not recorded.
    [AttributeUsage(AttributeTargets.Parameter)]
    public class NotLoggedAttribute : Attribute
    {
    }

    // [DoNotLog] on a field: its value is not recorded.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DoNotLogAttribute : Attribute
    {
    }

    // Markers used with no arguments: each turns its kind of logging on for the marked class or method.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogInfoAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremeLoggingAspectAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ProcessForceEventEntryLogAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogExceptionsAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtreemeLogAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtreemeLoggingAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class TimingAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtreemeAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogChannelAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremelyDetailedLogAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremeDebugAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremeWarningAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremeInstrumentedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogDetailsAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class DetailedLogAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class LogNLogTraceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class TraceItAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class TraceAspectAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExceptionLoggingAspectAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor)]
    public class ExtremeTraceLoggingAspectAttribute : Attribute { }
}

namespace CylaLia.ProcessForce.UI
{
    // [ExtremeLogging], [ExtremeLogging(LogIncludeFilter = "...", CaptureParameters = true, ...)]
    // The class is declared (with its AttributeUsage) in src/Logging/ExtremeLoggingAttribute.cs;
    // these are the settings its callers pass.
    public partial class ExtremeLoggingAttribute
    {
        public string LogIncludeFilter { get; set; }

        public bool CaptureControlFlowAnomalies { get; set; }

        public bool CaptureParameters { get; set; }

        public bool IsCurrentTimestampEnabled { get; set; }

        public bool IsExecutionTimeEnabled { get; set; }

        public CylaLia.ProcessForce.ExtremeLoggingInputMode IsInputLoggingEnabled { get; set; }

        public int MaximumOutputSize { get; set; }

        public CylaLia.ProcessForce.LogKind LogKind { get; set; }
    }
}

// [assembly: ExtremeLogger(typeof(...))] stands before any namespace, so it is found through the
// file's `using CylaLia.ProcessForce.Diagnostics`.
namespace CylaLia.ProcessForce.Diagnostics
{
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExtremeLoggerAttribute : System.Attribute
    {
        public ExtremeLoggerAttribute(System.Type targetType)
        {
            TargetType = targetType;
        }

        public System.Type TargetType { get; private set; }
    }
}
