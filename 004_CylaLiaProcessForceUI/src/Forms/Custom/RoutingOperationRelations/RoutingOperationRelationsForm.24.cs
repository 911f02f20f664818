/*
 * Initializes the routing operation relations form by setting item relcbx to display descriptions,
 * then making the form visible and unfrozen in a finally block so it appears even if that setting
 * fails. The nested Controls, DataSources and Operation classes have only empty constructors and
 * hold no state.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.RoutingOperationRelations
{
    [LoadForm("UI/Forms/Custom/RoutingOperationRelations/RoutingOperationRelationsForm.xml", new string[] { "DORBEFEN_MOR_OPR_REL" }, Core.BaseLayer.RequiredLicenceType.MANUFACTURING, Core.BaseLayer.RequiredLicenceType.API)]
    public class RoutingOperationRelationsForm : AbstractFormInitializer
    {

        public RoutingOperationRelationsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {

            try
            {
                form.Freeze(false);
                // DisplayDesc makes the combo box show each valid value's description instead of
                // its stored value; if looking up relcbx throws, the finally block still shows the
                // form.
                form.Items.Item("relcbx").DisplayDesc = true;
            }
            finally
            {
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
