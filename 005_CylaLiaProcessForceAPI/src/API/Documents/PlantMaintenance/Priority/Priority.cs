/*
 * Binds the priority bean to its UDO code and header table, and passes the token its constructor
 * receives straight to the base class. Every field reads and writes through the base class's
 * generic Get and Set, which are called with no field name.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Priority
{
    [UDOObject(ObjectTypes.Priority)]
    public class Priority : UDOBean, IPriority
    {

        public Priority(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_Priority"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPRI"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public int U_Order { get { return Get<int>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// U_IsDefault is typed YesNoType rather than bool, so callers assign and compare enum
        /// members, not true or false.
        /// </summary>
        public CylaLia.ProcessForce.API.Enumerators.YesNoType U_IsDefault { get { return Get<CylaLia.ProcessForce.API.Enumerators.YesNoType>(); } set { Set(value); } }
    }
}
