using System.Collections.Generic;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Resource
{
    // What the resource screen's choose-from-list handler sets besides the stored fields: the picked
    // bins' codes (kept with the object, not saved), the group's name (the name the form shows), and on
    // a property line its condition type and the property's and word's names (shown, not saved).
    public partial class Resource
    {
        public string BinCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string RBinCode { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>The resource group's name shown on the form (DS_RscGrpName).</summary>
        public string ResourceGroupName { get { return DS_RscGrpName; } set { DS_RscGrpName = value; } }
    }

    public partial interface IResourceProperties
    {
        ConditionType U_PrpConType { get; set; }
        string PropertyName { get; set; }
        string WordName { get; set; }
    }

    public partial class ResourceProperties
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "PropertyName", "WordName" }; }
        }

        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public string PropertyName { get { return Get<string>(); } set { Set(value); } }
        public string WordName { get { return Get<string>(); } set { Set(value); } }
    }
}
