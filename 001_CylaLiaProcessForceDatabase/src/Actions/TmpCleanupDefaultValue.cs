/*
 * Sets U_TmpCleanUp to 30 on every configuration row, with no condition, so any value already
 * stored there is replaced.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4203, false)]
    public class TmpCleanupDefaultValue : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            var qm = new QueryManager();
            qm.CommandText = "update \"@DORBEFEN_CONFIG\" set \"U_TmpCleanUp\" =30 ";
            using (var rs = qm.Execute(Token)) { }
            return new Result();
        }
    }
}
