/*
 * Declares a custom form through the LoadForm attribute, which supplies a form type ID, an XML
 * layout path, one further ID and the Free and Pro licence types. The class adds no setup of its
 * own, and its nested classes have no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Globals;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    [LoadForm("DORBEFEN_IdgDV", "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientDailyValueForm.xml", new string[] { "DORBEFEN_IDTIDV" },
        RequiredLicenceType.Free, RequiredLicenceType.Pro)]
    class IngredientDailyValueForm : AbstractFormInitializer
    {
        public IngredientDailyValueForm(Application application) : base(application)
        {
        }

        // The empty body means no setup runs for this form after it loads.
        public override void InitializeForm(Form form)
        {
        }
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
