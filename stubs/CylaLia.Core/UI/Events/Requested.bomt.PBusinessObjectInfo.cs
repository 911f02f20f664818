// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Events
{
    public partial class PBusinessObjectInfo
    {
        /// <summary>
        /// The event's form UID: the data handlers pass the event itself to the client's Forms.Item, which
        /// takes its value as the form's UID.
        /// </summary>
        public override string ToString()
        {
            return FormUID;
        }
    }
}
