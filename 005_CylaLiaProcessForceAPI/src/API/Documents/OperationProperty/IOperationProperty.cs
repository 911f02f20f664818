using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OperationProperty
{
    /// <summary>Operation property (UDO DORBEFEN_OperationProp, header DORBEFEN_OPRO).</summary>
    public interface IOperationProperty : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        IOperationPropertyWords Words { get; }
    }

    /// <summary>Words an operation property may take (table DORBEFEN_PRO1); as a collection, the current line.</summary>
    public interface IOperationPropertyWords : IUDOChildBean, IEnumerable<IOperationPropertyWords>
    {
        string U_WordCode { get; set; }
    }
}
