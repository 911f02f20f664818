/*
 * Prepares the team form when it opens and tells the resizing framework which controls it handles.
 * InitializeForm freezes the form, enlarges it to at least the original layout size in each
 * dimension, then unfreezes it. GetScalingData builds a new list on every call, naming the two
 * buttons, the members rectangle and matrix, and the remarks label and box. The nested description
 * classes contain only empty constructors.
 */
using System.Collections.Generic;

using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Exceptions;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.UI.Forms.Custom.ActivityType;
using CylaLia.ProcessForce.UI.Forms.Custom.Barcode;
using CylaLia.ProcessForce.UI.Forms.Custom.Bin;
using CylaLia.ProcessForce.UI.Forms.Custom.Setup;
using CylaLia.ProcessForce.UI.Forms.Custom.Team;
using CylaLia.ProcessForce.UI.Forms.Custom.TeamAttendance;
using CylaLia.ProcessForce.UI.Forms.Custom.WoRAttachedWorkCenter;
using CylaLia.ProcessForce.UI.Forms.Custom.WorkCenterCategory;
using CylaLia.ProcessForce.UI.Forms.Custom.WorkCenterType;
using CylaLia.ProcessForce.Utility;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.ProcessForce;


namespace CylaLia.ProcessForce.UI.Forms.Custom.Team
{
	/// <summary>
	/// Opens from menu "DORBEFEN_19" and needs both the basic and manufacturing licence types.
	/// </summary>
	[LoadForm("DORBEFEN_Team", "UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml", new string[] {"DORBEFEN_19"}, RequiredLicenceType.ProcessForceBasic, RequiredLicenceType.ProcessForceManufacturing)]
	internal class TeamForm : AbstractFormInitializer
	{
		public TeamForm(Application application) :
			base(application)
		{
		}
		
		[ExceptionLog]
		[LogException(typeof(ExceptionDialogAttribute))]
		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			#region prepare maximized form
			// Freezing holds back redraws during the resize so the form repaints once; the
			// matching Freeze(false) below must always follow, or the form stays frozen.
			form.Freeze(true);

			// Each dimension takes the larger of the current size and the original XML size: a
			// form opened 600 high with an original of 800 grows to 800, while one already 900
			// high stays at 900, so the form is never shrunk.
			int maxHeight =  form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
			int maxWidth =  form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
			form.Resize(maxWidth, maxHeight);
			form.Freeze(false);
			#endregion
		}

		public override List<Control> GetScalingData()
		{	
			// Only the members rectangle and matrix pass the two true flags; the other four
			// controls use the single-ID constructor. The IDs must match item IDs in the form
			// layout.
			return new List<Control>
			       {
			       		new Control("1"),                        // buttons  
			       		new Control("2"),
			       		new Control("teamMemRct", true, true),   // Members rectangle
			       		new Control("teamMemMtx", true, true),   // Members matrix
				   		new Control("teamRmkLbl"),               // Remarks label
				   		new Control("teamRmkBox")                // Remarks box
			       };
		}

		#region items description
		// Empty grouping classes; only their constructors are defined.
		internal class Controls
		{
			public Controls()
			{
			}

			internal class MembersColumns
			{
				public MembersColumns()
				{
				}
			}
		}

		internal class ChooseFromLists
		{
			public ChooseFromLists()
			{
			}
		}

		internal class DataSources
		{
			public DataSources()
			{
			}

			internal class UserDataSources
			{
				public UserDataSources()
				{
				}
			}
		}

		internal class MenuEvents
		{
			public MenuEvents()
			{
			}
		}
		#endregion
	}
}
