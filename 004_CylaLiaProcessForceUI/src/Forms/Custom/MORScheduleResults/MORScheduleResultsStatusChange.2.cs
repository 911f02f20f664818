/*
 * Registers the schedule results status-change form to load from its XML definition, only with a
 * manufacturing licence; the constructor just hands the application to the base class, and
 * initializing the form changes nothing.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Tools.Enumerators;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.GpsAttributes.Components;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults
{
    [LoadForm("DORBEFEN_SchBoaStaCha", "UI/Forms/Custom/MORScheduleResults/DORBEFEN_MORScheduleResultsStatusChange.xml", new string[1] { "DORBEFEN_SchBoaStaCha" }, RequiredLicenceType.ProcessForceManufacturing)]
    public class MORScheduleResultsStatusChange : AbstractFormInitializer
    {
        // Being static, this one value is held for every instance of this initializer; it starts
        // empty.
        static string query = String.Empty;

        public MORScheduleResultsStatusChange(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
