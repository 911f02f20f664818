/*
 * Sets up the team form on load and supplies the list of controls used for scaling. InitializeForm
 * only enlarges the form to its XML size when it opens smaller, resizing at once under a freeze
 * rather than on a separate thread. GetScalingData builds a new list on every call.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.API.Documents.Teams;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Database.MSSQL.Procedure;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using SAPbouiCOM;
using System.Collections.Generic;
using Control = CylaLia.Core.UI.Resizing.Control;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Team
{
    [LoadForm(@"UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml", new string[] { "DORBEFEN_19" }, RequiredLicenceType.ProcessForce)]
    internal class TeamForm : AbstractFormInitializer
    {
        public TeamForm(Application application)
                    : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);            
            // Each side takes the larger of the current and XML value: a form 500 wide and 700
            // high with an XML size of 650 by 600 is resized to 650 by 700.
            int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
            int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;

            form.Resize(width, height);
            form.Freeze(false);

        }

        // Lists six items by UID. The rectangle and the members matrix use the three-argument
        // constructor with both flags true; the other four pass false.
        public override List <Control> GetScalingData() 
        {
            var result = new List<Control>
            {
                new Control("1",false),
                new Control("2",false),
                new Control("teamMemRct", true,true),
                new Control("teamMemMtx", true,true),
                new Control("teamRmkLbl",false),
                new Control("teamRmkBox",false)
                
            };
            return result;            
        }
            
        internal class Controls
        {
            public Controls() { }

            internal class MembersColumns
            {
                public MembersColumns() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class MenuEvents
        {
            public MenuEvents() { }
        }
    }
}
