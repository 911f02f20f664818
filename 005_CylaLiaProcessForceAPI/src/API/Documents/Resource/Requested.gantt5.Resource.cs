using CylaLia.ProcessForce.API.Documents.Calendars;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    public partial interface IResource
    {
        ResourceType U_RscType { get; set; }

        /// <summary>Reads the resource with the resource code given; false when there is none.</summary>
        bool GetByRscCode(string rscCode);
    }

    public partial class Resource
    {
        public ResourceType U_RscType { get { return Get<ResourceType>(); } set { Set(value); } }

        public bool GetByRscCode(string rscCode)
        {
            string code = CalendarLookup.FindCode(Token, TableName, "U_RscCode", rscCode);
            if (string.IsNullOrEmpty(code))
            {
                return false;
            }
            return GetByKey(code) == 0;
        }
    }
}
