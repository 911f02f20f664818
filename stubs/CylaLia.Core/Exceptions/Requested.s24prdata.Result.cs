// Replacement of the maker's framework (CylaLia.Core), written from its callers: the warnings among a
// result's errors (the pick receipt screen asks about each before it saves).
using System.Collections.Generic;
using System.Linq;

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
