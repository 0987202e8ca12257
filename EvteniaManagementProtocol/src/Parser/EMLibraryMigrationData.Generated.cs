//------------------------------------------------------------------------------
// Classes of EMLibraryMigrationData.xsd (the data of the EM Library server being migrated).
//------------------------------------------------------------------------------
namespace Evtenia.Management.Protocol.Parser
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    [System.Xml.Serialization.XmlRootAttribute("MigrationData", Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd", IsNullable = false)]
    public partial class MigrationData
    {

        private object[] itemsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("share", typeof(Share))]
        [System.Xml.Serialization.XmlElementAttribute("NoMigrationData", typeof(NoMigrationData))]
        [System.Xml.Serialization.XmlElementAttribute("packages", typeof(Packages))]
        [System.Xml.Serialization.XmlElementAttribute("cids", typeof(Cids))]
        [System.Xml.Serialization.XmlElementAttribute("customPackages", typeof(CustomPackages))]
        [System.Xml.Serialization.XmlElementAttribute("schedules", typeof(Schedules))]
        [System.Xml.Serialization.XmlElementAttribute("upstreamSources", typeof(UpstreamSources))]
        public object[] Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class NoMigrationData
    {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class Packages
    {

        private Package[] packageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("package")]
        public Package[] package
        {
            get { return this.packageField; }
            set { this.packageField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class Package
    {

        private string idField;

        private string nameField;

        private string productGuidField;

        private string versionField;

        private bool publishedField;

        private bool latestField;

        private bool subscribedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productGuid
        {
            get { return this.productGuidField; }
            set { this.productGuidField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool published
        {
            get { return this.publishedField; }
            set { this.publishedField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool latest
        {
            get { return this.latestField; }
            set { this.latestField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool subscribed
        {
            get { return this.subscribedField; }
            set { this.subscribedField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class Cids
    {

        private Credentials credentialsField;

        private Cid[] cidField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Credentials credentials
        {
            get { return this.credentialsField; }
            set { this.credentialsField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("cid")]
        public Cid[] cid
        {
            get { return this.cidField; }
            set { this.cidField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class Cid
    {

        private CidPackage packageField;

        private Share shareField;

        private Credentials credentialsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public CidPackage package
        {
            get { return this.packageField; }
            set { this.packageField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Share share
        {
            get { return this.shareField; }
            set { this.shareField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Credentials credentials
        {
            get { return this.credentialsField; }
            set { this.credentialsField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class CidPackage
    {

        private string idField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class CidSpecification
    {

        private Package packageField;

        private Share shareField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Package package
        {
            get { return this.packageField; }
            set { this.packageField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Share share
        {
            get { return this.shareField; }
            set { this.shareField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class Credentials
    {

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class CustomPackages
    {

        private CustomPackage[] customPackageField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("customPackage")]
        public CustomPackage[] customPackage
        {
            get { return this.customPackageField; }
            set { this.customPackageField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class CustomPackage
    {

        private string idField;

        private string nameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get { return this.idField; }
            set { this.idField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class Schedules
    {

        private Schedule frequentScheduleField;

        private Schedule weeklyScheduleField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Schedule frequentSchedule
        {
            get { return this.frequentScheduleField; }
            set { this.frequentScheduleField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public Schedule weeklySchedule
        {
            get { return this.weeklyScheduleField; }
            set { this.weeklyScheduleField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class Schedule
    {

        private ScheduleTime[] scheduleTimeField;

        private Weekday[] weekdaysField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("scheduleTime")]
        public ScheduleTime[] scheduleTime
        {
            get { return this.scheduleTimeField; }
            set { this.scheduleTimeField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("weekdays")]
        public Weekday[] weekdays
        {
            get { return this.weekdaysField; }
            set { this.weekdaysField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class ScheduleTime
    {

        private string startHourField;

        private string endHourField;

        private string frequencyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string startHour
        {
            get { return this.startHourField; }
            set { this.startHourField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string endHour
        {
            get { return this.endHourField; }
            set { this.endHourField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string frequency
        {
            get { return this.frequencyField; }
            set { this.frequencyField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class UpstreamSources
    {

        private UpstreamSource primarySourceField;

        private UpstreamSource secondarySourceField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpstreamSource primarySource
        {
            get { return this.primarySourceField; }
            set { this.primarySourceField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public UpstreamSource secondarySource
        {
            get { return this.secondarySourceField; }
            set { this.secondarySourceField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class UpstreamSource
    {

        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("http", typeof(HttpSource))]
        [System.Xml.Serialization.XmlElementAttribute("unc", typeof(UncSource))]
        public object Item
        {
            get { return this.itemField; }
            set { this.itemField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class HttpSource
    {

        private HttpSourceProxy proxyserverField;

        private string uriField;

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute()]
        public HttpSourceProxy proxyserver
        {
            get { return this.proxyserverField; }
            set { this.proxyserverField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string uri
        {
            get { return this.uriField; }
            set { this.uriField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class HttpSourceProxy
    {

        private string addressField;

        private int portField;

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string address
        {
            get { return this.addressField; }
            set { this.addressField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int port
        {
            get { return this.portField; }
            set { this.portField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.evtenia.com/xml/msys/emlibrarymigrationdata.xsd")]
    public partial class UncSource
    {

        private string uriField;

        private string userField;

        private string passwordField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string uri
        {
            get { return this.uriField; }
            set { this.uriField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string user
        {
            get { return this.userField; }
            set { this.userField = value; }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string password
        {
            get { return this.passwordField; }
            set { this.passwordField = value; }
        }
    }
}
