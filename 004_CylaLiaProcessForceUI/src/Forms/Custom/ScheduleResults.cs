/*
 * Declares an empty class whose only member is a parameterless constructor with an empty body.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.XML;
using CylaLia.ProcessForce.Tools.Helpers;
using CylaLia.ProcessForce.API.DataClasses.Scheduling;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom
{
    class ScheduleResults
    {
        public ScheduleResults()
        {
           
        }   
    }
}
