/*
 * Prepares the forecast form when it loads. InitializeForm freezes the form, adds user-defined
 * fields taken from a newly created forecast document, then has SetControls set the view combo box
 * and the plus and minus pictures. Any exception goes to the shared error handler, and the form is
 * shown and unfrozen in every case. SetControls releases each COM object it fetched once it is
 * done.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;
using System.IO;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MRP.Forecast
{
    /// <summary>
    /// Links the form type to its XML layout, and passes the two licence types to the loader along
    /// with it.
    /// </summary>
    [LoadForm("DORBEFEN_Forecast", @"UI/Forms/Custom/MRP/Forecast/ForecastForm.xml", new[] { "DORBEFEN_Forecast" }, RequiredLicenceType.Scheduling, RequiredLicenceType.Documents)]
    class ForecastForm : AbstractFormInitializer
    {
        internal class Controls
        {
            internal class Header
            {
            }

            internal class Rows
            {
                internal class Columns
                {
                }
            }

            internal class DatabaseRows
            {
                internal class Columns
                {
                }
            }
        }

        internal class DataSources
        {
            internal class DataTables
            {
                internal class Rows
                {
                    internal class Columns
                    {
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class Rows
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {
            }

            internal class Rows
            {
            }
        }

        internal class ContextMenu
        {
        }

        public ForecastForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form from redrawing while fields and controls are added one
                // at a time.
                form.Freeze(true);
                // The blank forecast document serves only as the source of user fields. Because
                // form is passed by ref, SetControls gets whatever reference the initializer
                // leaves in it.
                API.UI.Tools.UDFInitializator.InitializeUserFields((IForecast)UdoFactoryClass.CreateDocument("", ObjectTypes.Forecast), ref form);
                SetControls(form);
            }
            catch (Exception ex)
            {
                // A setup failure is shown to the user rather than thrown out of the load, and the
                // finally block still makes the form visible.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Doing this in finally matches the Freeze(true) above with an unfreeze on every
                // path.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        private void SetControls(Form form)
        {
            Items items = form.Items;
            Item viewCmb = items.Item("ViewCmb");
            ComboBox viewCmbSpecific = (viewCmb.Specific as ComboBox);
            Item plusPic = items.Item("PlusPic");
            Item minusPic = items.Item("MinusPic");
            PictureBox plusPictureBox = (plusPic.Specific as PictureBox);
            PictureBox minusPictureBox = (minusPic.Specific as PictureBox);

            try
            {

                // With description-only display, the combo box shows each entry's description
                // instead of its value.
                viewCmbSpecific.ExpandType = BoExpandType.et_DescriptionOnly;
                // The paths are built from the process working directory, so the bitmaps load only
                // if UI\Images is found under it.
                plusPictureBox.Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\plus.bmp");
                minusPictureBox.Picture = Path.Combine(Environment.CurrentDirectory, @"UI\Images\minus.bmp");
            }
            finally
            {
                // Objects are released in reverse order of fetching: the specific objects before
                // their items, and the Items collection last.
                Memory.ReleaseComObject(minusPictureBox);
                Memory.ReleaseComObject(plusPictureBox);
                Memory.ReleaseComObject(minusPic);
                Memory.ReleaseComObject(plusPic);
                Memory.ReleaseComObject(viewCmbSpecific);
                Memory.ReleaseComObject(viewCmb);
                Memory.ReleaseComObject(items);
            }

        }
    }
}
