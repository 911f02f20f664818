/*
 * Prepares the resource calendar form when SAP Business One loads it from its XML layout.
 * InitializeForm freezes the form, turns off one menu, opens the working-hours tab and sets up the
 * day column and the "you can also" combo button. It then adds user fields taken from an empty
 * resource calendar document and enlarges the form to at least its XML size. Errors in that
 * sequence go to the status bar and the error handler, and the finally block shows and unfreezes
 * the form either way. GetScalingData lists the items the resizing logic handles, and the nested
 * Controls class holds the item IDs both methods use.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools.Main;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendar
{
    /// <summary>
    /// The attribute ties form type DORBEFEN_RscCalendar to its XML layout, the DORBEFEN_RSCAL
    /// entry and the Resource and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_RscCalendar", "UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml", new[] { "DORBEFEN_RSCAL" }, RequiredLicenceType.Resource, RequiredLicenceType.Standard)]
    internal class ResourceCalendarForm : AbstractFormInitializer
    {
        public ResourceCalendarForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing first stops the form from redrawing on every change made below.
                form.Freeze(true);
                form.EnableMenu("1283", false);
                (form.Items.Item(Controls.WorkingHours.Folder).Specific as Folder).Select();
                (form.Items.Item(Controls.WorkingHours.Matrix).Specific as Matrix).Columns.Item(Controls.WorkingHours.Columns.Day).ExpandType = BoExpandType.et_DescriptionOnly;
                InitializeYouCanAlsoButton(form);

                // The calendar document is created to give the user-field initializer an object of
                // the resource calendar type. Because form is passed by ref, that call may replace
                // the form reference the later lines use.
                IResourceCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                UDFInitializator.InitializeUserFields(calendar, ref form);
                form.Freeze(true);
                // Each dimension is raised to the original XML value when it is smaller. A form
                // height of 300 with an XML height of 400 becomes 400, while a height of 500 stays
                // 500.
                int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);
            }
            catch (Exception e)
            {        
                // Failures are reported on the status bar and registered, not rethrown, so the
                // form still opens.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs after success or failure, so the form is shown and unfrozen in either case.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Lists the items the resizing logic adjusts when the form changes size. The rectangle and
        // the three matrices carry two true flags, while the buttons, the through-date label and
        // the text box carry a single false. Each ID must exist on the form.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
    {
        new Control("1", false),
        new Control("2", false),
                    new Control("Rectangle", true, true),
                    new Control(Controls.Holidays.Matrix, true, true),
                    new Control(Controls.WorkingHours.Matrix, true, true),
                    new Control(Controls.WorkingHoursExceptions.Matrix, true, true),
                    new Control(Controls.YouCanAlsoButton, false),
                    new Control(Controls.ThroughDateLabel, false),
                    new Control(Controls.ThroughDateTextBox, false)
    };
        }

        private void InitializeYouCanAlsoButton(Form form)
        {
            // Setup is skipped when the form's TypeEx differs from this initializer's FormTypeEx.
            if (form.TypeEx != FormTypeEx)
                return;
            var ycaBtn = form.Items.Item(Controls.YouCanAlsoButton).Specific as ButtonCombo;
            ycaBtn.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
            ycaBtn.ExpandType = BoExpandType.et_DescriptionOnly;
            // The entries CH, RE and CW are added with translated descriptions. Since the button
            // shows descriptions only, the codes themselves stay hidden from the user.
            ycaBtn.ValidValues.Add("CH", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_CopyHolidays"));
            ycaBtn.ValidValues.Add("RE", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_RemoveOldExceptions"));
            ycaBtn.ValidValues.Add("CW", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_CopyWorkingDaysAsExceptionsTill"));
        }

        // Item IDs passed to form.Items.Item and to the scaling list; each must match an item ID
        // in the XML layout named in the attribute.
        internal class Controls
        {
            internal const string YouCanAlsoButton = "YouCanBtn";
            internal const string ThroughDateLabel = "TilDatLbl";
            internal const string ThroughDateTextBox = "TilDatTbx";

            internal class WorkingHours
            {
                internal const string Folder = "WrkHrsTab";
                internal const string Matrix = "WrkHrsMtx";

                internal class Columns
                {
                    internal const string Day = "DayCol";
                }
            }

            internal class WorkingHoursExceptions
            {
                internal const string Matrix = "WrkHExMtx";

                internal class Columns
                {
                }
            }

            internal class Holidays
            {
                internal const string Matrix = "HolidsMtx";

                internal class Columns
                {
                }
            }
        }

        // Grouping classes for data source and choose-from-list names; none of them declares a
        // member here.
        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class WorkingHours
                {
                }

                internal class WorkingHoursExceptions
                {
                }

                internal class Holidays
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            internal class Header
            {
            }
        }
    }
}
