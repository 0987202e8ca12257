using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;

namespace Evtenia.PurgeDB.CommandLine.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());  
    
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
        
        [DebuggerNonUserCode, ApplicationScopedSetting, DefaultSettingValue("")]
        public string ConnectionString
        {
            get
            {
                return (string)this["ConnectionString"];
            }
        }
    }
}
