namespace VIEIOLib {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    public sealed class Settings1 : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings1 defaultInstance = ((Settings1)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings1())));
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http" +
            "://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSche" +
            "ma\">\r\n  <string>PCIIO16 Type2 2 192 4 1,2</string>\r\n  <string>PCI18IO Type1 3" +
            " 0 1 32,33,34,35,36,37,38,39,40,41,42,43,44,45,46</string>\r\n  <string>PCI64C Ty" +
            "pe1 3 0 1 48,49,50,51,52,53,54,55</string>\r\n  <string>PCI32Out Type1 3 0 1 16," +
            "17,18,19,20,21,22,23,24,25,26,27,28,29,30</string>\r\n  <string>PCI32In Type1 3 " +
            "0 1 1,2,3,4,5,6,7,8,9,10,11,12,13,14,15</string>\r\n</ArrayOfString>")]
        public global::System.Collections.Specialized.StringCollection BoardList {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["BoardList"]));
            }
            set {
                this["BoardList"] = value;
            }
        }
        
        public static Settings1 Default {
            get {
                return defaultInstance;
            }
        }
    }
}
