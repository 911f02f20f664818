namespace CylaLia.ProcessForce.UI.Forms.Custom.PreferredVendors {
    using CylaLia.Core.UI.Forms.Interfaces;
    using SAPbouiCOM;
    
    
    internal partial class PreferredVendorsForm {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("CylaLia.Core.Generator", "2.0.19.1")]
        internal partial class Controls {
            
            public Controls() {
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("CylaLia.Core.Generator", "2.0.19.1")]
        internal partial class DataSources {
            
            public DataSources() {
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("CylaLia.Core.Generator", "2.0.19.1")]
        internal partial class ChooseFromLists {
            
            public ChooseFromLists() {
            }
        }
    }
}
