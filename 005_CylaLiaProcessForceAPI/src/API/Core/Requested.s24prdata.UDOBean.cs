using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Core
{
    public abstract partial class UDOBean
    {
        /// <summary>
        /// The form refresh after a document was saved and read back (the pick receipt screen runs it
        /// for a closed receipt): the object is shown on the form again, as after a load.
        /// </summary>
        public void AfterLoadToFormAltefDataLoad(Form form)
        {
            LoadToFormAfterLoad(form);
        }
    }
}
