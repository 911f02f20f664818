/*
 * Binds the inspection finding user-defined object to the bean base class, with one child
 * collection of class lines. The constructor builds FindingClasses with the finding as its master
 * bean and registers it under the name Classes, so the collection exists before any caller reaches
 * the Classes property.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Finding
{
    [UDOObject(ObjectTypes.InspectionFinding)]
    public class Finding : UDOBean, IFinding
    {
        private readonly FindingClasses classes;

        public Finding(string token) : base(token)
        {
            // The readonly field keeps what RegisterChild returns, and Classes hands out that same
            // object on every read.
            classes = RegisterChild(new FindingClasses(this), "Classes");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_InsFind"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OIFN"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_General { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }

        public IFindingClasses Classes
        {
            get { return classes; }
        }
    }

    public class FindingClasses : ChildBeans<IFindingClasses>, IFindingClasses
    {
        public FindingClasses(UDOBean masterBean) : base(masterBean)
        {
        }

        /// <summary>
        /// Line table of the finding, while the header stays on DORBEFEN_OIFN.
        /// </summary>
        public override string TableName
        {
            get { return "DORBEFEN_IFN1"; }
        }

        public string U_ClassCode { get { return Get<string>(); } set { Set(value); } }
        public string U_CategoryCode { get { return Get<string>(); } set { Set(value); } }
    }
}
