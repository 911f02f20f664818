// Replacement of the maker's framework (CylaLia.Core), written from its callers: a screen's item handler
// sets a form validator (the API's FormValidator), which the framework runs after each validated item.

using CylaLia.Core.UI.Events;

namespace CylaLia.Core.UI.Tools
{
    public interface IFormValidator
    {
        /// <summary>Runs the steps noted for the item (and column) validated.</summary>
        void Validate(PItemEvent itemEvent);
    }
}
