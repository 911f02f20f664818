using CylaLia.ProcessForce.API.Documents.Calendars;

namespace CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar
{
    public partial interface IResourceCalendar
    {
        /// <summary>The key (Code) of the resource master data record of the calendar's resource (U_ResourceCode); empty when there is none.</summary>
        string DS_ResourceTableCode { get; }
    }

    public partial class ResourceCalendar
    {
        /// <summary>The resource screen opens its record by the table key; the calendar holds the resource code.</summary>
        public string DS_ResourceTableCode
        {
            get
            {
                if (string.IsNullOrEmpty(U_ResourceCode))
                {
                    return string.Empty;
                }
                return CalendarLookup.FindCode(Token, "DORBEFEN_ORSC", "U_RscCode", U_ResourceCode) ?? string.Empty;
            }
        }
    }
}
