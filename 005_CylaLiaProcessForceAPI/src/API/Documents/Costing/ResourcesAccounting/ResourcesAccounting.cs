using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourcesAccounting
{
    [UDOObject(ObjectTypes.BOResourcesAccounting, ObjectTypes.ResourcesAccounting)]
    public class ResourcesAccounting : UDOBean, IResourcesAccounting
    {
        private readonly ResourcesAccountingAccounts accounts;

        public ResourcesAccounting(string token) : base(token)
        {
            accounts = RegisterChild(new ResourcesAccountingAccounts(this), "Accounts");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ORAC"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ORAC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }

        public IResourcesAccountingAccounts Accounts
        {
            get { return accounts; }
        }
    }

    public class ResourcesAccountingAccounts : ChildBeans<IResourcesAccountingAccounts>, IResourcesAccountingAccounts
    {
        public ResourcesAccountingAccounts(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_RAC1"; }
        }

    }
}
