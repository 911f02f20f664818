using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface UIUDOBean
    {
        /// <summary>
        /// Reads from the form only the parts named: "header" for the header, a child table by its
        /// name, or the child table a matrix of the form shows, by the matrix's UID.
        /// </summary>
        void LoadFromForm(Form form, params string[] itemsToLoad);

        /// <summary>Writes to the form only the parts named: "header" for the header, a child table by its name.</summary>
        void LoadToForm(Form form, params string[] itemsToLoad);
    }
}
