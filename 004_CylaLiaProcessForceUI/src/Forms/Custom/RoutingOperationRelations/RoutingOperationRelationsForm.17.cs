/*
 * Declares a form through the LoadForm attribute. On initialisation it sets the relcbx combo box
 * to display descriptions, then shows and unfreezes the form whether or not that setup throws.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Language.Validation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[1] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.PFPlus, RequiredLicenceType.PF)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {
        public RoutingOperationRelationsForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(false);
                // DisplayDesc makes the combo box show the description of the selected valid value
                // instead of its stored value.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs after a failure too, so the form is still shown and unfrozen; the rethrown
                // exception then propagates to the caller.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public class DataSources
        {
            public DataSources()
            {
            }

            public class Operation
            {
                public Operation()
                {
                }
            }
        }

        public class Controls
        {
            public Controls()
            {
            }
        }
    }
}
