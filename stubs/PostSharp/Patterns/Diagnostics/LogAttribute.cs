// Stand-in for PostSharp (no weaving): [Log] marks types and methods for logging. Here it only
// holds what the add-on sets on it; no aspect is woven, so the marked code runs as written.

using PostSharp.Extensibility;

namespace PostSharp.Patterns.Diagnostics
{
    public partial class LogAttribute : MulticastAttribute
    {
        public LogAttribute()
        {
        }

        // [Log("extreeme")], [Log("detailed")]: the name of a logging profile.
        public LogAttribute(string profileName)
        {
            ProfileName = profileName;
        }

        // [LogAttribute(LogLevel.Debug)]
        public LogAttribute(LogLevel level)
        {
            Level = level;
        }

        public string ProfileName { get; set; }

        public LogLevel Level { get; set; }

        public LogLevel LogLevel
        {
            get { return Level; }
            set { Level = value; }
        }

        public LogVerbosity Verbosity { get; set; }

        public BooleanDefault IsEnabled { get; set; }

        public bool SkipArgumentsRecording { get; set; }

        public string ApplicationArea { get; set; }

        public int AspectPriority { get; set; }
    }
}

// Stand-in for PostSharp (no weaving): [Log("T3", "More Detailed")], a logging profile with the
// detail it logs at; only held, nothing is logged by it.
namespace PostSharp.Patterns.Diagnostics
{
    public partial class LogAttribute
    {
        public LogAttribute(string profileName, string detail)
        {
            ProfileName = profileName;
            Detail = detail;
        }

        public string Detail { get; set; }
    }
}
