// Replacement of the maker's framework (CylaLia.Core), written from its callers: the form loading
// attribute under the parameter names the schedule results' status change dialog gives it (the id
// of its form type and menu entry, the form XML, the entries that open it, the licence it needs).
namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string MenuUid, string XmlFile, string[] ActionUids, RequiredLicenceType RequiredLicence)
            : this(MenuUid, XmlFile, ActionUids, new[] { RequiredLicence })
        {
        }
    }
}
