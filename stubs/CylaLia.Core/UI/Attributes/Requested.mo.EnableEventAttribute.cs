// Replacement of the maker's framework (CylaLia.Core), written from its callers: the form type a
// handler is enabled for, named formTypeEx as the time recording reasons' menu handler names it.
namespace CylaLia.Core.UI.Attributes
{
    public partial class EnableEventAttribute
    {
        public EnableEventAttribute(string formTypeEx)
        {
            FormTypes = formTypeEx == null ? new string[0] : new[] { formTypeEx };
        }
    }
}
