namespace Dorneria.Desktop.Core.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("gateway.dorneria.example")]
        public string DefaultGatewayServer {
            get {
                return ((string)(this["DefaultGatewayServer"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://rdweb.dev.dorneria.example/healthcheck")]
        public string DefaultBandwidthTestUrl {
            get {
                return ((string)(this["DefaultBandwidthTestUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://api.portal.example/api")]
        public string PortalApiUrl {
            get {
                return ((string)(this["PortalApiUrl"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<UsersCache xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"ht" +
            "tp://www.w3.org/2001/XMLSchema\"></UsersCache>")]
        public string UsersCache {
            get {
                return ((string)(this["UsersCache"]));
            }
            set {
                this["UsersCache"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("English")]
        public string LibraryLanguage {
            get {
                return ((string)(this["LibraryLanguage"]));
            }
            set {
                this["LibraryLanguage"] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LOCALSTACK")]
        public string DefaultDomainName {
            get {
                return ((string)(this["DefaultDomainName"]));
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LOCALSTACK")]
        public string DebugDomain {
            get {
                return ((string)(this["DebugDomain"]));
            }
            set {
                this["DebugDomain"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DebugMode {
            get {
                return ((bool)(this["DebugMode"]));
            }
            set {
                this["DebugMode"] = value;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<DomainConfigSettings xmlns:xsi=\"http://www" +
            ".w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r" +
            "\n  <Domains>\r\n    <DomainConfig>\r\n      <profileName>FAILSTACK</profileName>\r\n   " +
            "   <domainName>DEVSTACK</domainName>\r\n      <valnevexUrl>https://localhost:44309/" +
            "</valnevexUrl>\r\n      <adfsAudience>https://localhost:44309/</adfsAudience>\r\n     " +
            " <domainAdfsUrl>https://fs.dev.dorneria.example/adfs/services/trust/13/usernamemixed/</do" +
            "mainAdfsUrl>\r\n      <bandwidthTestUrl>https://rdweb.dev.dorneria.example/healthcheck/</" +
            "bandwidthTestUrl>\r\n      <gatewayServer>gateway.dev.dorneria.example</gatewayServer>\r\n  " +
            "    <domainSuffixes>\r\n        <string>dev.dorneria.example</string>\r\n      </domainSu" +
            "ffixes>\r\n    </DomainConfig>\r\n    <DomainConfig>\r\n      <profileName>LOCALSTACK</p" +
            "rofileName>\r\n      <domainName>DEVSTACK</domainName>\r\n      <valnevexUrl>https://" +
            "localhost:44301/</valnevexUrl>\r\n      <adfsAudience>https://localhost:44301/</adfsAu" +
            "dience>\r\n      <domainAdfsUrl>https://fs.dev.dorneria.example/adfs/services/trust/13/user" +
            "namemixed/</domainAdfsUrl>\r\n      <bandwidthTestUrl>https://rdweb.dev.dorneria.example/h" +
            "ealthcheck/</bandwidthTestUrl>\r\n      <gatewayServer>gateway.dev.dorneria.example</gatew" +
            "ayServer>\r\n      <domainSuffixes>\r\n        <string>dev.dorneria.example</string>\r\n    " +
            "  </domainSuffixes>\r\n    </DomainConfig>\r\n    <DomainConfig>\r\n      <profileName>DE" +
            "VSTACK</profileName>\r\n      <domainName>DEVSTACK</domainName>\r\n      <valnevexUrl>ht" +
            "tps://portal.hosting.example/</valnevexUrl>\r\n      <adfsAudience>https://portal.host" +
            "ing.example/</adfsAudience>\r\n      <domainAdfsUrl>https://fs.dev.dorneria.example/adfs/servic" +
            "es/trust/13/usernamemixed/</domainAdfsUrl>\r\n      <bandwidthTestUrl>https://rdweb.dev.n" +
            "uvestack.example/healthcheck/</bandwidthTestUrl>\r\n      <gatewayServer>gateway.dev.nuvestac" +
            "k.example</gatewayServer>\r\n      <domainSuffixes>\r\n        <string>dev.dorneria.example</string" +
            ">\r\n      </domainSuffixes>\r\n    </DomainConfig>\r\n    <DomainConfig>\r\n      <profileN" +
            "ame>DORNERIA</profileName>\r\n      <domainName>DORNERIA</domainName>\r\n      <valnevex" +
            "Url>https://www.valnevex.example/</valnevexUrl>\r\n      <adfsAudience>https://www.evraria" +
            "center.example/</adfsAudience>\r\n      <domainAdfsUrl>https://fs.dorneria.example/adfs/services" +
            "/trust/13/usernamemixed/</domainAdfsUrl>\r\n      <bandwidthTestUrl>https://rdweb.dev.evraria" +
            "stack.example/healthcheck</bandwidthTestUrl>\r\n      <gatewayServer>viagateway.dorneria.example" +
            "</gatewayServer>\r\n      <domainSuffixes>\r\n        <string>dorneria.example</string>\r\n   " +
            "   </domainSuffixes>\r\n    </DomainConfig>\r\n    <DomainConfig>\r\n      <profileName>CR" +
            "OWNDEV</profileName>\r\n      <domainName>CROWN</domainName>\r\n      <valnevexUrl>https" +
            "://portal.hosting.example/</valnevexUrl>\r\n      <adfsAudience>https://portal.hosting" +
            ".example/</adfsAudience>\r\n      <domainAdfsUrl>https://fs.dorneria.example/adfs/services/trus" +
            "t/13/usernamemixed</domainAdfsUrl>\r\n      <valneVexAdfsUrl>https://fs.dev.dorneria.e" +
            "xample/adfs/services/trust/13/issuedtokenmixedsymmetricbasic256</valneVexAdfsUrl>\r\n      <" +
            "bandwidthTestUrl>https://rdweb.dev.dorneria.example/healthcheck</bandwidthTestUrl>\r\n      <" +
            "gatewayServer>viagateway.dorneria.example</gatewayServer>\r\n      <domainSuffixes>\r\n       " +
            " <string>client-domain.example</string>\r\n      </domainSuffixes>\r\n    </DomainConfig>\r\n  <" +
            "/Domains>\r\n</DomainConfigSettings>")]
        public global::Dorneria.Desktop.Core.Declarations.DomainConfigSettings NetworkSettings {
            get {
                return ((global::Dorneria.Desktop.Core.Declarations.DomainConfigSettings)(this["NetworkSettings"]));
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1680")]
        public int IdleTimeOutWarningSeconds {
            get {
                return ((int)(this["IdleTimeOutWarningSeconds"]));
            }
            set {
                this["IdleTimeOutWarningSeconds"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1800")]
        public int IdleTimeOutSeconds {
            get {
                return ((int)(this["IdleTimeOutSeconds"]));
            }
            set {
                this["IdleTimeOutSeconds"] = value;
            }
        }
    }
}
