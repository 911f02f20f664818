/*
 * Prepares the routing operation relations form by setting the relcbx combo box to show
 * descriptions, then making the form visible and unfrozen. The nested Controls and DataSources
 * classes declare no members.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms.ChooseFromList;
using CylaLia.ProcessForce.Models.Fields.ChooseFromList.Searchers;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.FactoryManager, RequiredLicenceType.Core)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {

        }
        public class Controls
        {

        }
        public class DataSources
        {
            public class Operation
            {

            }

        }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(false);
                // With DisplayDesc set, the combo box shows each valid value's description instead
                // of its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
                // This sits in finally, so the form is still shown and unfrozen even if looking up
                // relcbx throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }


    }
}
