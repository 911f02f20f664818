// Replacement of the maker's framework (CylaLia.Core), written from its callers: the outcome of a
// setup step, with the errors it met.

using System.Collections.Generic;
using System.Linq;

namespace CylaLia.Core.Exceptions
{
    public partial class Result
    {
        public List<Error> Errors { get; } = new List<Error>();

        /// <summary>A result without errors, as an action returns it when all went well.</summary>
        public static Result OK
        {
            get { return new Result(); }
        }

        public bool Success
        {
            get { return Errors.Count == 0; }
        }

        public void Add(Error error)
        {
            Errors.Add(error);
        }

        /// <summary>Records a failure given by its message (or message code).</summary>
        public void Register(string message = "")
        {
            Errors.Add(new Error(message));
        }

        public override string ToString()
        {
            return string.Join("; ", Errors);
        }
    }

    public partial class Error
    {
        public Error(string message) : this(0, message) { }

        public Error(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; private set; }

        public string Message { get; private set; }

        public override string ToString()
        {
            return Code == 0 ? Message : Code + ": " + Message;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: an error that is
// only a warning (shown as such on the status bar).
namespace CylaLia.Core.Exceptions
{
    public partial class Error
    {
        public bool IsWarning { get; set; }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the warnings among a
// result's errors (the pick receipt screen asks about each before it saves).
namespace CylaLia.Core.Exceptions
{
    public partial class Result
    {
        public List<Error> GetWarnings()
        {
            return Errors.Where(e => e.IsWarning).ToList();
        }
    }
}
