/*
 * Holds only the LoadForm registration for the ingredient daily value form, passing Maximal and
 * Basic as the licence values. The constructor hands the SAP application to
 * AbstractFormInitializer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    /// <summary>
    /// Registered under form type DORBEFEN_IDTIDV. InitializeForm adds nothing to what the XML
    /// defines.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml", new[] { "DORBEFEN_IDTIDV" }, RequiredLicenceType.Maximal, RequiredLicenceType.Basic)]
    class IngredientDailyValueForm : AbstractFormInitializer
    {
        public IngredientDailyValueForm(SAPbouiCOM.Application application) : base(application)
        {
        }


        // Leaves freeze state and visibility as they are, since nothing here sets form.Visible.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        // Like the other nested classes below, this declares no members.
        public class Controls
        {
        }

        public class DataSources
        {
            public class DataTables
            {
            }

            public class DbDataSources
            {
            }

            public class UserDataSources
            {
            }
        }

        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
        {
        }
    }
}
