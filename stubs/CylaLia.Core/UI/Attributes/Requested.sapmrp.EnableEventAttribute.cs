// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [EnableEvent(FormUID: "...")] / [EnableEvent(FormID: "...")]: the handler's form type named by
// parameter; it joins the form types the handler gets the events of.
namespace CylaLia.Core.UI.Attributes
{
    public partial class EnableEventAttribute
    {
        public EnableEventAttribute(string FormUID = null, string FormID = null)
        {
            var formTypes = new System.Collections.Generic.List<string>();
            if (FormUID != null) formTypes.Add(FormUID);
            if (FormID != null) formTypes.Add(FormID);
            FormTypes = formTypes.ToArray();
        }
    }
}
