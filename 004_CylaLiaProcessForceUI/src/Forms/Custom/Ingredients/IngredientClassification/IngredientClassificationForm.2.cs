/*
 * Initializes the ingredient classification form, and the only thing InitializeForm does is make
 * it visible. The nested Controls, DataSources, ChooseFromLists and ContextMenuItems classes
 * declare nothing beyond parameterless constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

using SAPbouiCOM;

using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientClassification;

[LoadForm("DORBEFEN_IgdClass",
    "UI/Forms/Custom/Ingredients/IngredientClassification/DORBEFEN_IngredientClassificationForm.xml",
    new[] { "DORBEFEN_IDTCSS" },
    RequiredLicenceType.ProcessForce, RequiredLicenceType.CoreFunctions)]
internal class IngredientClassificationForm : AbstractFormInitializer
{
    public IngredientClassificationForm(Application application) : base(application)
    {
    }

    // No freezing, data loading or error handling happens here, unlike in the classification type
    // form; showing the form is the only step.
    public override void InitializeForm(Form form)
    {
        {
            form.Visible = true;
        }
        return;
    }

    public class Controls
    {
        public Controls()
        {
        }
    }

    // DataSources only groups the empty DataTables, DbDataSources and UserDataSources classes.
    public class DataSources
    {
        public DataSources()
        {
        }

        public class DataTables
        {
            public DataTables()
            {
            }
        }

        public class DbDataSources
        {
            public DbDataSources()
            {
            }
        }

        public class UserDataSources
        {
            public UserDataSources()
            {
            }
        }
    }

    public class ChooseFromLists
    {
        public ChooseFromLists()
        {
        }
    }

    public class ContextMenuItems
    {
        public ContextMenuItems()
        {
        }
    }
}
