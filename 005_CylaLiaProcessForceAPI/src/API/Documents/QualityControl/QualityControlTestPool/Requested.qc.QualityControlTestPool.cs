using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool
{
    public partial class QualityControlTestPool
    {
        /// <summary>
        /// The pool's copy entry: the pool on the form is read with its lines, the form goes to add
        /// mode and gets the pool back without its key and numbers (as the add-on's other copy
        /// entries do, FormDataDuplicator).
        /// </summary>
        public static void DuplicateDocument(Form form)
        {
            UIUDOBean pool = new QualityControlTestPool(string.Empty);
            pool.LoadFromForm(form, true);
            form.Mode = BoFormMode.fm_ADD_MODE;
            pool.LoadToFormWithDuplicate(form);
        }
    }
}
