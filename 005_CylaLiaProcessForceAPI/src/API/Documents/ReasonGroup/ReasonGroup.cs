/*
 * Binds the production reason group UDO to its table. The class is named ProductionReasonGroup,
 * while the interface it implements is IReasonGroup, and it registers under the single ObjectTypes
 * value ptReasonGroup.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ReasonGroup
{
    [UDOObject(ObjectTypes.ptReasonGroup)]
    public class ProductionReasonGroup : UDOBean, IReasonGroup
    {
        public ProductionReasonGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ORSGRP"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORSGRP"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonGrpDesc { get { return Get<string>(); } set { Set(value); } }
    }
}
