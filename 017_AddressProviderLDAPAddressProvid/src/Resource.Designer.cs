namespace AddressProvider.LDAPAddressProvider {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen Sie ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AddressProvider.LDAPAddressProvider.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Adress- buch ähnelt.
        /// </summary>
        public static string AddressBookLabel {
            get {
                return ResourceManager.GetString("AddressBookLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ort und Land ähnelt.
        /// </summary>
        public static string CityAndCountryLabel {
            get {
                return ResourceManager.GetString("CityAndCountryLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suchen ähnelt.
        /// </summary>
        public static string CommandSearch {
            get {
                return ResourceManager.GetString("CommandSearch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Company ähnelt.
        /// </summary>
        public static string CompanyLabel {
            get {
                return ResourceManager.GetString("CompanyLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;ContactMapping mappingVersion=&quot;2014-12&quot;
        ///&gt;
        ///  &quot;
        ///		&lt;ContactElement&gt;
        ///			&lt;Id&gt;
        ///				&lt;ExtractShared type=&quot;CollapseWhitespace&quot;&gt;
        ///					&lt;ExtractShared min=&quot;0&quot;&gt;
        ///						&lt;ExtractTag tag=&quot;objectGUID&quot;/&gt; 
        ///					&lt;/ExtractShared&gt;
        ///				&lt;/ExtractShared&gt;
        ///			&lt;/Id&gt;
        ///		&lt;/ContactElement&gt;
        ///		&lt;ContactElement&gt;
        ///			&lt;Type&gt;
        ///				&lt;ExtractShared type=&quot;ValueOf&quot;&gt;
        ///					&lt;String value=&quot;Open&quot;/&gt;
        ///				&lt;/ExtractShared&gt;
        ///			&lt;/Type&gt;
        ///		&lt;/ContactElement&gt;
        ///		&lt;ContactElement&gt;
        ///			&lt;ContactType&gt;
        ///				&lt;ExtractShared type=&quot;ValueOf&quot;&gt;
        ///					&lt;String value=&quot;Company&quot;/&gt;
        ///				&lt;/ExtractShared&gt;
        ///			&lt;/ContactType&gt;
        ///		&lt;/ContactElement&gt;
        ///		&lt;ContactElement&gt;
        ///			&lt;Name&gt;
        ///				&lt;ExtractShared min=&quot;0&quot;&gt;
        ///					&lt;ExtractTag tag=&quot;cn&quot;/&gt; 
        ///				&lt;/ExtractShared&gt;
        ///			&lt;/Name&gt;
        ///		&lt; [Rest der Zeichenfolge wurde abgeschnitten]&quot;; ähnelt.
        /// </summary>
        public static string ContactMapping {
            get {
                return ResourceManager.GetString("ContactMapping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kunden-Nr. ähnelt.
        /// </summary>
        public static string CustomerNrLabel {
            get {
                return ResourceManager.GetString("CustomerNrLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht ein vom Typ System.Drawing.Bitmap lokalisiertes Bild.
        /// </summary>
        public static global::System.Drawing.Bitmap LDAP {
            get {
                object obj = ResourceManager.GetObject("LDAP", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verbindung zum Verzeichnisdienst fehlgeschlagen! ähnelt.
        /// </summary>
        public static string MessageBoxTextSearchError {
            get {
                return ResourceManager.GetString("MessageBoxTextSearchError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Name ähnelt.
        /// </summary>
        public static string NameLabel {
            get {
                return ResourceManager.GetString("NameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Straße ähnelt.
        /// </summary>
        public static string StreetLabel {
            get {
                return ResourceManager.GetString("StreetLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzer-Id ähnelt.
        /// </summary>
        public static string UserIdLabel {
            get {
                return ResourceManager.GetString("UserIdLabel", resourceCulture);
            }
        }
    }
}
