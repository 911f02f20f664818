/*
 * Shows the ingredient classification form as laid out in its XML, registered under form type
 * DORBEFEN_IDTCSS. InitializeForm does nothing but make the form visible, and the nested classes
 * are empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientClassification
{
	[LoadForm("UI/Forms/Custom/Ingredients/IngredientClassification/DORBEFEN_IngredientClassificationForm.xml", new[] { "DORBEFEN_IDTCSS" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Basic)]
	class IngredientClassificationForm : AbstractFormInitializer
	{
		public IngredientClassificationForm(SAPbouiCOM.Application application) : base(application)
		{
		}

		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
            }
			finally
			{
                // Because this sits in finally, the form is shown even if code placed in the try
                // block throws.
                form.Visible = true;
            }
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
