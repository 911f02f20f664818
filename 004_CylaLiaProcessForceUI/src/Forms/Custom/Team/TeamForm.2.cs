/*
 * Enlarges a form, loaded from an XML layout and gated by licence types, so that it is at least
 * its original XML size, and supplies the list of controls used for scaling. InitializeForm
 * freezes the form while it resizes it. GetScalingData returns a fixed list of item IDs with
 * flags. Exceptions from either method are rethrown unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Handlers.Menu;
using System.Collections.Generic;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Team
{
    [LoadForm("UI/Forms/Custom/Team/DORBEFEN_TeamForm.xml", new[] { "DORBEFEN_19" }, RequiredLicenceType.TeamRegistration, RequiredLicenceType.StandardOrFull)]
    class TeamForm : AbstractFormInitializer
    {
        public TeamForm(Application application) : base(application) { }


        public override void InitializeForm(Form form)
        {
            try
            {
                #region AutoSize
                form.Freeze(true);
                // Each dimension takes the larger of the current size and the stored XML size, so
                // the form can grow but never shrinks below it; for example, a current height of
                // 300 and a stored height of 450 resize it to 450.
                var h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                var w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(w, h);
                form.Freeze(false);
                #endregion
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        public override List<Control> GetScalingData()
        {
            try
            {
                // Controls are named by form item UID. "teamMemRct" and "teamMemMtx" are the only
                // entries given a third argument.
                var controls = new List<Control>() {
                    new Control("1",false),
                    new Control("2",false),
                    new Control("teamMemRct",true,true),
                    new Control("teamMemMtx",true,true),
                    new Control("teamRmkLbl",false),
                    new Control("teamRmkBox",false)
                };


                return controls;

            }
            catch (System.Exception)
            {
                throw;
            }

        }

        // These nested classes declare nothing beyond a parameterless constructor.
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
