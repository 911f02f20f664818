/*
 * Registers a form class with the LoadForm attribute, which names an XML layout, two string
 * identifiers and two licence types; InitializeForm is empty, so the form gets no extra setup
 * here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.ChooseFromLists;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostCategory
{
    [LoadForm("UI/Forms/Custom/CostCategory/DORBEFEN_CostCategoryForm.xml", new string[] 
    {
        "DORBEFEN_70",
        "57"
    }, RequiredLicenceType.Platform, RequiredLicenceType.Basic)]
    class CostCategoryForm : AbstractFormInitializer
    {
        #region Constructors
        public CostCategoryForm(Application application) : base(application)
        { }

        #endregion

        #region Methods

        public override void InitializeForm(Form form)
        {
        }

        #endregion
    }
}
