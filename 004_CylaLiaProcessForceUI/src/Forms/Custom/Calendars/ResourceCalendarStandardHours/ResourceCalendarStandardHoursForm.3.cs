/*
 * Initializes the standard hours calendar form and provides two static helpers for a configuration
 * record. CreateConfiguration builds a record with code and name "00000001", sets start and end
 * times for Monday through Friday, and adds it. IsConfigurationAvailable queries the
 * @DORBEFEN_ORSH table's Code field to report whether a configuration row exists.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.StandardHours;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Calendars.ResourceCalendarStandardHours
{
    [LoadForm(
        FormXml: @"UI/Forms/Custom/Calendars/ResourceCalendarStandardHours/ResourceCalendarStandardHoursForm.xml",
        FormTypesStr: new[] { "DORBEFEN_RscCalStdHrs" },
        RequiredLicense: RequiredLicenceType.StandardHoursCalendar
    )]
    internal class ResourceCalendarStandardHoursForm : AbstractFormInitializer
    {
        public ResourceCalendarStandardHoursForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Setting VisibleEx in the finally block shows the form even when freezing failed
                // and the error was only registered and displayed.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        internal static void CreateConfiguration()
        {
            // The factory result is cast to the standard hours interface. If the factory returns a
            // different type, the cast throws.
            var obj = (IResourceCalendarStandardHours)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendarStandardHours);
            obj.Code = "00000001";
            obj.Name = "00000001";
            // Start and end share one date and differ by nine hours, 08:00 to 17:00. The same pair
            // of values is assigned to each weekday. Saturday and Sunday fields are not set here.
            var standardStart = new DateTime(2018, 5, 1, 8, 0, 0);
            var standardEnd = new DateTime(2018, 5, 1, 17, 0, 0);
            obj.U_MondayStart = standardStart;
            obj.U_MondayEnd = standardEnd;
            obj.U_TuesdayStart = standardStart;
            obj.U_TuesdayEnd = standardEnd;
            obj.U_WednesdayStart = standardStart;
            obj.U_WednesdayEnd = standardEnd;
            obj.U_ThursdayStart = standardStart;
            obj.U_ThursdayEnd = standardEnd;
            obj.U_FridayStart = standardStart;
            obj.U_FridayEnd = standardEnd;
            obj.Add();
        }

        // Returns false when @DORBEFEN_ORSH has no rows. Otherwise it returns true only if the first
        // row's Code is non-empty. Later rows are never looked at.
        internal static bool IsConfigurationAvailable()
        {
            var q = new QueryManager()
            {
                SimpleTableName = "@DORBEFEN_ORSH"
            };
            q.SetSimpleResultFields("Code");
            // The using block disposes the recordset on both return paths.
            using (var rs = q.ExecuteSimpleParameters())
            {
                if (rs.RecordCount == 0)
                {
                    return false;
                }
                // The field value is read as dynamic, so the string.IsNullOrEmpty overload is
                // bound at run time from the value's actual type.
                dynamic curCode = rs.Fields.Item("Code").Value;
                return !string.IsNullOrEmpty(curCode);
            }
        }

        #region Static Types

        internal class Controls
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        #endregion
    }
}
