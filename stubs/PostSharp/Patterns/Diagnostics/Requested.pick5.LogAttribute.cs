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
