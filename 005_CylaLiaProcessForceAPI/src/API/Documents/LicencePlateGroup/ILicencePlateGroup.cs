using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.LicencePlateGroup
{
    /// <summary>Licence plate group (UDO and header DORBEFEN_OLPG).</summary>
    public interface ILicencePlateGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
    }
}
