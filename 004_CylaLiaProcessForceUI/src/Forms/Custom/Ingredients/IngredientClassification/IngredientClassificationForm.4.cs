/*
 * Initialization only makes the form visible; no data sources are filled and the nested name
 * classes declare no members.
 */
#region Using directives

using CylaLia.Core.Application;
using CylaLia.Core.Authorization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Cache;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Licences;
using SAPbouiCOM;
using Application = SAPbouiCOM.Application;

#endregion Using directives


namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.IngredientClassification
{
	/// <summary>
	/// Form type DORBEFEN_IDTCSS; everything the form shows comes from this XML layout.
	/// </summary>
	[LoadForm(@"UI/Forms/Custom/Ingredients/IngredientClassification/DORBEFEN_IngredientClassificationForm.xml", new [] {"DORBEFEN_IDTCSS"})]
	internal class IngredientClassificationForm : AbstractFormInitializer
	{
		public IngredientClassificationForm(Application application) : base(application)
		{
		}

		public override void InitializeForm(Form form)
		{
			// The try block is empty, so nothing can throw before the finally block sets Visible.
			// There is no catch, unlike the sibling forms.
			try
			{

			}
			finally
			{
				form.Visible = true;
			}
		}

		public class Controls
		{
		}

		public class ChooseFromLists
		{
		}

		public class ContextMenuItems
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
	}
}
