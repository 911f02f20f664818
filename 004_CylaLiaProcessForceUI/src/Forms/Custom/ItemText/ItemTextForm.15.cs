/*
 * Declares the item text form: the LoadForm attribute on ItemTextForm supplies an XML layout path,
 * one identifier and a licence type, and the constructor passes the SAP Business One UI
 * Application to the AbstractFormInitializer base. InitializeForm is overridden with an empty
 * body, so it does nothing to the form it receives. The nested Controls, DataSources and
 * ChooseFromLists classes have only parameterless constructors, as do the DataTables,
 * DbDataSources and UserDataSources classes inside DataSources.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using SystemException = System.SystemException;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemText
{
    /// <summary>
    /// Only the EXPERT licence type is listed here, whereas LabelForm passes two licence values.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemText/DORBEFEN_ItemTextForm.xml", new[] { "DORBEFEN_39" }, RequiredLicenceType.EXPERT)]
    internal class ItemTextForm : AbstractFormInitializer
    {
        #region Constructors

        public ItemTextForm(Application application) : base(application)
        {
        }
        
        #endregion
        // Returns at once, leaving the passed form exactly as loaded, with no Freeze calls or
        // error handling around it.
        public override void InitializeForm(Form form)
        {
        }

        #region Designer Classes

        internal class Controls
        {
            #region Constructors

            public Controls()
            {
            }

            #endregion

        }

        internal class DataSources
        {
            #region Constructors

            public DataSources()
            {
            }

            #endregion

            #region DataTables
            internal class DataTables
            {
                #region Constructors

                public DataTables()
                {
                }

                #endregion
            }
        
            #endregion

            #region DbDataSources
            internal class DbDataSources
            {
                #region Constructors

                public DbDataSources()
                {
                }

                #endregion
            }
            #endregion

            #region UserDataSources
            internal class UserDataSources
            {
                #region Constructors

                public UserDataSources()
                {
                }

                #endregion
            }


            #endregion
        }


        
        internal class ChooseFromLists
        {
            #region Constructors

            public ChooseFromLists()
            {
            }

            #endregion
        }

        #endregion
    }
}
