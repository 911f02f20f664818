using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public partial interface UIUDOBean
    {
        /// <summary>
        /// Reads the object from the form for a save: with loadUpdate, what the user typed into the
        /// form's matrices is first written to their data sources (as with full).
        /// </summary>
        void LoadFromForm(Form form, bool loadUpdate, bool full = false);
    }

    public abstract partial class UDOBean
    {
        public void LoadFromForm(Form form, bool loadUpdate, bool full = false)
        {
            LoadFromForm(form, loadUpdate || full);
        }
    }
}
