/*
 * Initializes the team form so that it never opens smaller than its XML layout. It also supplies
 * the list of items used when the form is scaled.
 */
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.CustomButtons.Handler;
using CylaLia.Core.UI.Factories;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.ChooseFromListHandler;
using CylaLia.Core.UI.Forms.Events;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Utilities;
using CylaLia.Core.UI.Utilities.Forms.UDO;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.ProductionPlanning;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Team
{
    [LoadForm("UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml", new[]
    {
        "DORBEFEN_19"
    }, RequiredLicenceType.OperationsScheduler)]
    internal class TeamForm : AbstractFormInitializer
    {
        public TeamForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Freezing stops the form repainting while it is resized, and the matching
            // Freeze(false) after Resize lets it draw again.
            form.Freeze(true);
            // Each side keeps the larger of the current size and the XML size. For example, a
            // height of 300 against an originalXmlHeight of 400 gives 400, while a width of 600
            // against an originalXmlWidth of 500 stays 600.
            var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
            var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
            form.Resize(width: width, height: height);
            form.Freeze(false);
        }

        // Items are named by UID. The members rectangle and matrix carry two true flags, while the
        // two buttons and the remarks label and box carry one false flag.
        public override List<Control> GetScalingData()
        {
            return new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("teamMemRct", true, true),
                new Control("teamMemMtx", true, true),
                new Control("teamRmkLbl", false),
                new Control("teamRmkBox", false)
            };
        }

        internal class Controls
        {
            internal class MembersColumns
            {
            }
        }

        internal class ChooseFromLists
        {
        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class MenuEvents
        {
        }
    }
}
