/*
 * Supplies the initializer for the item group screen. The constructor hands the application to
 * AbstractFormInitializer, and the InitializeForm override wraps an empty block in Freeze(true)
 * and Freeze(false). The nested Controls, DataSources and ChooseFromLists classes hold nothing but
 * parameterless constructors.
 */
using SAPbouiCOM;

using CylaLia.Core.UI;

using CylaLia.Core.UI.Forms;

using CylaLia.Core.UI.Forms.Interfaces;

using CylaLia.Core.UI.Forms.UDO;

using CylaLia.Core.UI.Menu;

using CylaLia.Core.UI.ChooseFromLists;

using CylaLia.Core.UI.Attributes;

using PostSharp.Patterns.Diagnostics;

using CylaLia.Core.UI.Browser;

using CylaLia.Core.UI.Grid;



namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup

{
    /// <summary>
    /// Loads the layout from this XML under form type DORBEFEN_37, and only when both the CylaLiaView
    /// and ProcessForce licences are present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", "DORBEFEN_37", RequiredLicenceType.CylaLiaView, RequiredLicenceType.ProcessForce)]

    class ItemGroupForm : AbstractFormInitializer

    {

        public ItemGroupForm(Application application)

          : base(application)

        { }





        [Log]

        public override void InitializeForm(Form form)

        {

            // The two Freeze calls bracket an empty block. Any setup added here belongs between
            // them, so that repainting stays suspended while it runs.
            form.Freeze(true);



            form.Freeze(false);

        }



        internal class Controls

        {

            public Controls() { }

        }



        /// <summary>
        /// Groups three empty holders, DataTables, DbDataSources and UserDataSources, one for each
        /// kind of data source. None of them declares any members.
        /// </summary>
        internal class DataSources

        {

            public DataSources() { }



            internal class DataTables

            {

                public DataTables() { }

            }



            internal class DbDataSources

            {

                public DbDataSources() { }

            }



            internal class UserDataSources

            {

                public UserDataSources() { }

            }

        }



        internal class ChooseFromLists

        {

            public ChooseFromLists() { }

        }

    }

}
