/*
 * Sets up the routing operation relations form by switching the relcbx combo box to show value
 * descriptions, then makes the form visible and unfrozen. The LoadForm attribute ties the class to
 * its form type, XML layout, one further name and its required licences.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("DORBEFEN_RtgOprRel", "UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml",
      new[] { "DORBEFEN_MOR_OPR_REL" }, RequiredLicenceType.License, RequiredLicenceType.BusinessOne)]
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

                ((SAPbouiCOM.ComboBox)(form.Items.Item("relcbx").Specific)).DisplayDesc = true;
            }
            finally
            {
                // This runs in finally, so the form is still shown and unfrozen if the relcbx item
                // lookup or the cast to ComboBox throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        public class Controls
        {
            public Controls()
            {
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
    }
}
