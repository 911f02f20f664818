/*
 * Prepares the forecast form when it opens. It freezes the form, builds a forecast document object
 * only so that its user fields can be added to the form, and then sets up the view combo box and
 * the plus and minus pictures. Any exception is reported through the shared handler, and the form
 * is shown and unfrozen in every case. The nested partial classes are empty here and only group
 * names.
 */
using System;
using System.IO;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;



namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.Forecast
{
/// <summary>
/// The form is bound to its layout file and the DORBEFEN_Forecast object and opens only under the CPF
/// licence.
/// </summary>
[LoadForm("UI/Forms/Custom/MRP/Forecast/ForecastForm.xml", new string[] { "DORBEFEN_Forecast" }, RequiredLicenceType.CPF)]
internal class ForecastForm : AbstractFormInitializer
{
	internal partial class Controls
	{
	}
	internal partial class DataSources
	{
	}
	internal partial class ChooseFromLists
	{
	}
	internal partial class ContextMenu
	{
	}
	internal partial class Controls
	{
		internal partial class Header
		{
		}
		internal partial class Rows
		{
		}
		internal partial class DatabaseRows
		{
		}
	}
	internal partial class DataSources
	{
		internal partial class DataTables
		{
		}
		internal partial class UserDataSources
		{
		}
	}
	internal partial class ChooseFromLists
	{
		internal partial class Header
		{
		}
		internal partial class Rows
		{
		}
	}
	internal partial class Controls
	{
		internal partial class Rows
		{
			internal partial class Columns
			{
			}
		}
		internal partial class DatabaseRows
		{
			internal partial class Columns
			{
			}
		}
	}
	internal partial class DataSources
	{
		internal partial class DataTables
		{
			internal partial class Rows
			{
			}
		}
		internal partial class UserDataSources
		{
			internal partial class Header
			{
			}
			internal partial class Rows
			{
			}
		}
	}
	internal partial class DataSources
	{
		internal partial class DataTables
		{
			internal partial class Rows
			{
				internal partial class Columns
				{
				}
			}
		}
	}
	public ForecastForm(global::SAPbouiCOM.Application application) : base(application)
	{
	}
	// Runs during form setup. An error in any step skips the remaining steps, but the finally
	// block still runs.
	public override void InitializeForm(Form form)
	{
		try
		{
			// Freezing stops the form from redrawing while fields and controls change. It is
			// paired with the unfreeze in the finally block.
			form.Freeze(true);
			IForecast target = UdoFactoryClass.CreateDocument("", ObjectTypes.Forecast);
			// The form is passed by reference, so this call may replace the form variable that
			// SetControls then uses.
			UDFInitializator.InitializeUserFields((IUDOBean)target, ref form);
			SetControls(form);
		}
		catch (Exception ex)
		{
			ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
		}
		finally
		{
			// Showing the form in finally means it appears even when setup failed, after the error
			// message has been displayed.
			form.VisibleEx = true;
			form.Freeze(false);
		}
	}

	// The item lookups happen before the try block, so only the setting steps are covered by the
	// release block.
	private void SetControls(Form form)
	{
		Items items = form.Items;
		Item item = items.Item("ViewCmb");
		ComboBox comboBox = item.Specific as ComboBox;
		Item plusItem = items.Item("PlusPic");
		Item minusItem = items.Item("MinusPic");
		PictureBox plusPictureBox = plusItem.Specific as PictureBox;
		PictureBox minusPictureBox = minusItem.Specific as PictureBox;
		try
		{
			// The combo box shows only descriptions, not the values behind them.
			comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
			// Image paths are resolved against the process's current directory, so the bitmaps
			// must exist under UI\Images relative to it.
			plusPictureBox.Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\plus.bmp");
			minusPictureBox.Picture = Path.Combine(Environment.CurrentDirectory, "UI\\Images\\minus.bmp");
		}
		finally
		{
			// COM wrappers are released in reverse order of acquisition: picture boxes before
			// their items, and the item collection last.
			Memory.ReleaseComObject(minusPictureBox);
			Memory.ReleaseComObject(plusPictureBox);
			Memory.ReleaseComObject(minusItem);
			Memory.ReleaseComObject(plusItem);
			Memory.ReleaseComObject(comboBox);
			Memory.ReleaseComObject(item);
			Memory.ReleaseComObject(items);
		}
	}
}
}
