// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Forms
{
    /// <summary>A form initializer as the callers that list several of them see it.</summary>
    public partial interface IFormInitializer
    {
        string FormTypeEx { get; }

        Form LoadForm(string xmlString = null);

        Form LoadFormDisposable();

        void InitializeForm(Form form);
    }
}
