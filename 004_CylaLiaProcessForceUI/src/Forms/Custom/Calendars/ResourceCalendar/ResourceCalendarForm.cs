/*
 * Sets up the resource calendar form when it is loaded. The LoadForm attribute ties this class to
 * its XML layout and licence types, and the base AbstractFormInitializer calls InitializeForm and
 * GetScalingData. InitializeForm freezes the form and prepares its tabs, matrix and ButtonCombo.
 * It then adds user-defined fields from a blank resource calendar document and sizes the form to
 * at least its XML dimensions. Any failure is shown on the status bar and registered, and the form
 * is still made visible and unfrozen. The nested Controls, DataSources and ChooseFromLists classes
 * are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI.Menus;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Codes;
using CylaLia.Core.Messages;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Calendars.DailyRow;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendar
{
    [LoadForm("DORBEFEN_RscCalendar", "UI/Forms/Custom/Calendars/ResourceCalendar/DORBEFEN_ResourceCalendarForm.xml", new string[] { "DORBEFEN_RSCAL" }, RequiredLicenceType.ResourceCalendar, RequiredLicenceType.Standard)]
    internal class ResourceCalendarForm : AbstractFormInitializer
    {
        public ResourceCalendarForm(Application application) : base(application) { }

        // Freezing first keeps the user from seeing each intermediate change. The finally block
        // undoes the freeze even if a step throws.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                form.EnableMenu("1283", false);
                (form.Items.Item("WrkHrsTab").Specific as Folder).Select();
                (form.Items.Item("WrkHrsMtx").Specific as Matrix).Columns.Item("DayCol").ExpandType = BoExpandType.et_DescriptionOnly;

                InitializeYouCanAlsoButton(form);
                // The document is created with an empty key and never saved. It serves only as the
                // source of user-defined field definitions for the next call.
                IResourceCalendar resourceCalendar = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                // Form is passed by ref, so the called method may work on or replace the form
                // reference used by the remaining steps.
                UDFInitializator.InitializeUserFields((IUDOBean)resourceCalendar, ref form);

                form.Freeze(true);
                // Height and width are each clamped from below. For example, a form 300 high with
                // an original XML height of 400 is resized to 400, while a form 500 high keeps
                // 500. The form never ends up smaller than its layout file.
                int controlHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                int controlWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(controlWidth, controlHeight);
                form.Freeze(false);
            }
            catch (Exception e)
            {
                // Errors are caught rather than rethrown, so a failing initialization leaves a
                // visible but possibly incomplete form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on success and on failure, so the form is always shown and left unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Entries passed true, true stretch with the form: the rectangle and the three matrices.
        // The OK/Cancel style items "1" and "2", the ButtonCombo and the till-date label and
        // textbox are passed false and only move.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<CylaLia.Core.UI.Resizing.Control> {
                new CylaLia.Core.UI.Resizing.Control("1",  false),
                new CylaLia.Core.UI.Resizing.Control("2",  false),
                new CylaLia.Core.UI.Resizing.Control("Rectangle",true,true),
                new CylaLia.Core.UI.Resizing.Control("HolidsMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("WrkHrsMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("WrkHExMtx", true, true),
                new CylaLia.Core.UI.Resizing.Control("YouCanBtn",false),
                new CylaLia.Core.UI.Resizing.Control("TilDatLbl",false),
                new CylaLia.Core.UI.Resizing.Control("TilDatTbx",false),
            };
        }

        private void InitializeYouCanAlsoButton(Form form)
        {
            // Only forms whose TypeEx matches this initializer's FormTypeEx get the extra choices.
            // Any other form sharing this code returns without touching the ButtonCombo.
            if (form.TypeEx != FormTypeEx) return;
           ButtonCombo youCanAlsoBtn = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
            youCanAlsoBtn.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton");
            youCanAlsoBtn.ExpandType = BoExpandType.et_DescriptionOnly;
            // The stored values CH, RE and CW are short codes. DescriptionOnly makes the user see
            // only the translated texts.
            youCanAlsoBtn.ValidValues.Add("CH", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_CopyHolidays"));
            youCanAlsoBtn.ValidValues.Add("RE", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_RemoveOldExceptions"));
            youCanAlsoBtn.ValidValues.Add("CW", Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendar_YouCanAlsoButton_CopyWorkingDaysAsExceptionsTill"));
        }

        // These nested classes have no members. They only give a name path for the form's items,
        // data sources and choose-from-lists.
        internal class Controls
        {
            internal class WorkingHours { internal class Columns{} }
            internal class WorkingHoursExceptions { internal class Columns{} }
            internal class Holidays { internal class Columns { } }
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
                internal class Header
                {
                }
                internal class WorkingHours { }
                internal class WorkingHoursExceptions { }
                internal class Holidays { }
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
