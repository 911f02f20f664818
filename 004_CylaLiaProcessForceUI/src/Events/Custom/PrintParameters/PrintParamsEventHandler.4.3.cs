/*
 * Overrides five form-level "Before" handlers inherited from ApplicationItemEvent, each with an
 * empty body, so these events run no code in this class.
 */
using System.Data.SqlClient;
using CylaLia.ProcessForce.Forms;
using System.CodeDom.Compiler;
using CylaLia.ProcessForce.Common;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these empty overrides calls its base method, so any base handling of these
        /// events is skipped, and itemEvent, though passed by ref, is left unchanged.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
                   
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
                     
        }
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {          
        }
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
