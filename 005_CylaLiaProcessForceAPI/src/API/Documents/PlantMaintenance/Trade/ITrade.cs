using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade
{
    /// <summary>Maintenance trade (UDO DORBEFEN_Trade, header DORBEFEN_OTRD), with the members the trade screen reads and writes.</summary>
    public interface ITrade : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_Class { get; set; }
        /// <summary>The rates lines (DORBEFEN_TRD1, the matrix of the same name on the screen).</summary>
        IRate Rates { get; }
        /// <summary>The qualifications lines (DORBEFEN_TRD2).</summary>
        IQualification Qualifications { get; }
    }

    /// <summary>A rate of a trade: type of hours, department, hourly rate in a currency, from and to date.</summary>
    public interface IRate : IUDOChildBean, IEnumerable<IRate>
    {
        string U_TypeOfHours { get; set; }
        string U_Department { get; set; }
        double U_HourlyRate { get; set; }
        string U_Currency { get; set; }
        DateTime U_StartDate { get; set; }
        DateTime U_EndDate { get; set; }
    }

    /// <summary>A qualification a trade asks for.</summary>
    public interface IQualification : IUDOChildBean, IEnumerable<IQualification>
    {
        string U_QualificationCode { get; set; }
        string U_Description { get; set; }
        string U_Class { get; set; }
    }
}
