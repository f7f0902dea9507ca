/*
 * Stores application settings as XML in a per-user config file and serves them to the settings
 * framework. The XMLConfig property loads that file once and caches the document. On that first
 * load TestConfigFile writes a default file when none exists, and a load failure or a Version
 * other than 4 replaces the document with an empty skeleton. GetPropertyValues reads each
 * setting's text through GetSetting, and SetPropertyValues writes each value into the cached
 * document through SetSetting, adding missing setting elements, before saving the whole document
 * back to the same path. Serialize and Deserialize are static XmlSerializer helpers that turn
 * objects into XML strings and back.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Configuration;
using System.Collections.Specialized;
using System.Reflection;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows;

namespace TValueApp.Desktop.Properties
{
    public class CustomProvider : SettingsProvider
    {
        /// <summary>
        /// Element name of this assembly's settings section: the assembly name plus
        /// ".Properties.Settings". SetSetting appends new setting elements under the element with
        /// this name, and the rebuilt skeleton declares a section of this name.
        /// </summary>
        private string APPNODE = String.Concat(Assembly.GetExecutingAssembly().GetName().Name, ".Properties.Settings");
        /// <summary>
        /// Cached settings document, null until XMLConfig first loads or builds it. Every read and
        /// write then reuses it, so SetPropertyValues saves all changes made through SetSetting.
        /// </summary>
        private XmlDocument xmlDoc = null;
        /// <summary>
        /// Text written as the new config file when none exists; TestConfigFile turns its single
        /// quotes into double quotes first. Its Version value must equal CURRENTVERSION or
        /// XMLConfig discards the file.
        /// </summary>
        private String DefaultConfigFileContents = "<?xml version='1.0' encoding='utf-8'?>\r\n" +
                             "<configuration>\r\n  <configSections>\r\n    <sectionGroup name='userSettings' type='System.Configuration.UserSettingsGroup'>\r\n      <section name='TValueApp.Properties.Settings' type='System.Configuration.ClientSettingsSection' />\r\n    </sectionGroup>\r\n  </configSections>\r\n  <userSettings>\r\n    <TValueApp.Properties.Settings>\r\n      <setting name='Version' serializeAs='String'>\r\n        <value>4</value>\r\n      </setting>\r\n      <setting name='Left' serializeAs='String'>\r\n        <value>100</value>\r\n      </setting>\r\n      <setting name='Top' serializeAs='String'>\r\n        <value>100</value>\r\n      </setting>\r\n      <setting name='Width' serializeAs='String'>\r\n        <value>800</value>\r\n      </setting>\r\n      <setting name='Height' serializeAs='String'>\r\n        <value>800</value>\r\n      </setting>\r\n      <setting name='RecentFiles' serializeAs='Xml'>\r\n        <value>\r\n          <ArrayOfRecentFileInfo xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'>\r\n          </ArrayOfRecentFileInfo>\r\n        </value>\r\n      </setting>\r\n      <setting name='DefaultFileLocation' serializeAs='String'>\r\n        <value>\r\n        </value>\r\n      </setting>\r\n      <setting name='OptionsTop' serializeAs='String'>\r\n        <value>\r\n        </value>\r\n      </setting>\r\n      <setting name='OptionsLeft' serializeAs='String'>\r\n        <value>\r\n        </value>\r\n      </setting>\r\n      <setting name='IsMaximized' serializeAs='String'>\r\n        <value>False</value>\r\n      </setting>\r\n      <setting name='IsStartScreenEnabled' serializeAs='String'>\r\n        <value>\r\n        </value>\r\n      </setting>\r\n    </TValueApp.Properties.Settings>\r\n  </userSettings>\r\n</configuration>\r\n";

        /// <summary>
        /// The only Version value XMLConfig accepts. The stored text is parsed as a double, so "4"
        /// passes while "3" throws NotSupportedException and forces a rebuild.
        /// </summary>
        private const double CURRENTVERSION = 4.0;
        private const string XMLROOT = "configuration";
        private const string CONFIGNODE = "configSections";
        private const string GROUPNODE = "sectionGroup";
        private const string USERNODE = "userSettings";
        
        /// <summary>
        /// The name passed in is replaced with ApplicationName, so the provider registers under the
        /// executing assembly's name.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(this.ApplicationName, config);
        }

        /// <summary>
        /// Always the executing assembly's name, because the setter discards assigned values; this
        /// also fixes the file name built by GetSettingsFilename.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }
            set
            {
            }
        }


        /// <summary>
        /// Config file name: the application name plus ".config". It is virtual, so a subclass can
        /// change where settings are kept together with GetAppPath.
        /// </summary>
        public virtual string GetSettingsFilename()
        {
            return this.ApplicationName + ".config";
        }

        /// <summary>
        /// Builds the per-user folder under the roaming application data folder and creates it if
        /// missing. On failure the exception is logged and a string is still returned:
        /// "Not_Initialized" if the folder lookup itself threw, otherwise the built path even when
        /// creating it failed.
        /// </summary>
        public virtual string GetAppPath()
        {
            String retVal = "Not_Initialized";
            try
            {
                retVal = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EllaLin Software\\TValue\\6.0";

                if (!Directory.Exists(retVal))
                {
                    Directory.CreateDirectory(retVal);
                }
            }
            catch (Exception e)
            {
                String msg = String.Format("CustomProvider.cs, GetAppPath failed. path = '{0}'", retVal);
                Logging.LogException(e, msg);
            }
            return retVal;
        }

        /// <summary>
        /// Loads the settings document lazily on first access and returns the cached instance
        /// afterwards.
        /// </summary>
        private XmlDocument XMLConfig
        {
            get
            {
                if (xmlDoc == null)
                {
                    xmlDoc = new XmlDocument();
                    // With no resolver, Load does not fetch external DTDs or entities referenced
                    // by the file.
                    xmlDoc.XmlResolver = null;
                    string appPath = this.GetAppPath();
                    string settingsFilename = this.GetSettingsFilename();
                    string settingsFile = Path.Combine(this.GetAppPath(), this.GetSettingsFilename());
                    // Runs before Load so a missing file is first written from
                    // DefaultConfigFileContents; it also logs file and folder access rules for
                    // diagnosis.
                    TestConfigFile(appPath, settingsFilename, settingsFile);

                    try
                    {
                        String msg = String.Format("CustomProvider.cs, XMLConfig ctor, attempting to load file: '{0}'", settingsFile);
                        Logging.Log(msg);

                        xmlDoc.Load(settingsFile);

                        Logging.Log("CustomProvider.cs, XMLConfig ctor, file has been loaded.");

                        // Reads the first child of the Version setting, its value element. A
                        // missing node, unparsable text or a version mismatch all throw and land
                        // in the catch below.
                        double version = double.Parse(xmlDoc.SelectSingleNode("//setting[@name='Version']").FirstChild.InnerText);
                        if (version != CURRENTVERSION)
                        {
                            throw new NotSupportedException();
                        }
                        Logging.Log("CustomProvider.cs, XMLConfig ctor, Version is OK.");
                    }
                    catch (Exception e)
                    {
                        String msg = String.Format("CustomProvider.cs, XMLConfig");
                        Logging.LogException(e, msg);
                        Logging.Log("CustomProvider.cs, XMLConfig ctor, attempting to create new config file 1.");

                        // couldn't load file, create a new one
                        if (File.Exists(settingsFile)) File.Delete(settingsFile);

                        // After any load or version failure the file is deleted and a skeleton is
                        // built in memory: the section declaration plus an empty element named by
                        // APPNODE. It holds no setting elements, so SetSetting later creates each
                        // one, and nothing reaches disk until SetPropertyValues saves.
                        xmlDoc = new XmlDocument();
                        Logging.Log("CustomProvider.cs, XMLConfig ctor, attempting to create new config file 2.");

                        XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                        xmlDoc.AppendChild(xmldecl);

                        XmlElement rootElem = xmlDoc.CreateElement(XMLROOT);
                        xmlDoc.AppendChild(rootElem);

                        XmlElement configSection = xmlDoc.CreateElement(CONFIGNODE);
                        // PrependChild keeps configSections as the first child of the root, ahead
                        // of the userSettings element appended below.
                        xmlDoc.DocumentElement.PrependChild(configSection);

                        Logging.Log("CustomProvider.cs, XMLConfig ctor, attempting to create new config file 3.");
                        XmlElement sectionGrp = xmlDoc.CreateElement(GROUPNODE);
                        sectionGrp.SetAttribute("name", USERNODE);
                        sectionGrp.SetAttribute("type", "System.Configuration.UserSettingsGroup");
                        configSection.AppendChild(sectionGrp);
                        XmlElement section = xmlDoc.CreateElement("section");
                        section.SetAttribute("name", APPNODE);
                        section.SetAttribute("type", "System.Configuration.ClientSettingsSection");
                        sectionGrp.AppendChild(section);

                        Logging.Log("CustomProvider.cs, XMLConfig ctor, attempting to create new config file 4.");
                        XmlElement userElem = xmlDoc.CreateElement(USERNODE);
                        xmlDoc.DocumentElement.AppendChild(userElem);
                        XmlElement appElem = xmlDoc.CreateElement(APPNODE);
                        userElem.AppendChild(appElem);

                        Logging.Log("CustomProvider.cs, XMLConfig ctor, finished building new config file.");
                    }
                }
                return xmlDoc;
            }
        }

        /// <summary>
        /// Builds one value per requested property from the stored text, and the settings base
        /// class turns SerializedValue into PropertyValue. A setting missing from the file yields
        /// an empty string.
        /// </summary>
        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection props)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty setProp in props)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(setProp);
                // Freshly loaded values are not dirty, and deserialization errors are set to throw
                // instead of falling back to the default.
                value.IsDirty = false;
                value.Property.ThrowOnErrorDeserializing = true;
                value.SerializedValue = this.GetSetting(setProp);
                if(value.SerializedValue is System.Collections.Specialized.StringCollection)
                {
                    if ((value.SerializedValue as System.Collections.Specialized.StringCollection).Count > 0)
                        value.PropertyValue = value.SerializedValue;
                }
                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// Returns the stored text for a setting, or an empty string when no element has that name
        /// or the element has no children. String settings give the value element's text, with
        /// screen-position infinities blanked; Xml settings give its inner markup, such as a
        /// serialized recent-files list.
        /// </summary>
        private string GetSetting(SettingsProperty setProp)
        {
            String retVal = String.Empty;
            // Matches the first setting element with this name anywhere in the document, whichever
            // section holds it.
            XmlNode node = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']");
            if (node != null && node.HasChildNodes)
            {
                switch(setProp.SerializeAs)
                {
                    case SettingsSerializeAs.String:
                        retVal = node.FirstChild.InnerText;
                        retVal = HandleBadScreenParameters(setProp, retVal);
                        break;
                    case SettingsSerializeAs.Xml:
                        retVal = node.FirstChild.InnerXml;
                        break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Blanks Top, Left, Width or Height when the stored text is "Infinity" or "-Infinity". For
        /// example, Width "-Infinity" becomes "", while "800", or any other setting name, passes
        /// through unchanged.
        /// </summary>
        private String HandleBadScreenParameters(SettingsProperty setProp, String retVal)
        {
            if((setProp.Name == "Top" || setProp.Name == "Width" || 
                setProp.Name =="Height" || setProp.Name == "Left") &&
                (retVal == "Infinity" || retVal == "-Infinity")) 
            {
                retVal = "";
            }

            return retVal;
        }

        /// <summary>
        /// Writes every value into the cached document, then saves the whole document once to the
        /// config path.
        /// </summary>
        public override void SetPropertyValues(SettingsContext sContext, SettingsPropertyValueCollection settingsColl)
        {
            string settingsFile = System.IO.Path.Combine(this.GetAppPath(), this.GetSettingsFilename());
            foreach (SettingsPropertyValue value in settingsColl)
            {
                // A value that cannot be serialized throws here. Because this loop sits outside
                // the try below, the exception leaves SetPropertyValues before anything is saved.
                value.Property.ThrowOnErrorSerializing = true;
                this.SetSetting(value);
            }
            try
            {
                // Recreates the folder when the file is missing, since XmlDocument.Save does not
                // create directories.
                if (!File.Exists(settingsFile))
                {
                    Directory.CreateDirectory(this.GetAppPath());
                }
                XMLConfig.Save(settingsFile);
            }
            catch (Exception ex)
            {
                string msg = string.Format("CustomProvider.cs, SetPropertyValues");
                Logging.LogException(ex, msg);
                // Save failures are logged and shown to the user instead of thrown, so the
                // in-memory document keeps the changes while the file does not.
                TValueApp.Infrastructure.TVSMessageBox.Show(ex.Message, "Error writting configuration file to disk", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Updates the value element of an existing setting, or creates a setting element with a
        /// value child when none is found.
        /// </summary>
        private void SetSetting(SettingsPropertyValue setProp)
        {
            XmlNode node = null;
            try
            {
                // When no setting has this name, SelectSingleNode returns null and reading
                // FirstChild throws. The catch turns that into a null node so that the create
                // branch below runs.
                node = XMLConfig.SelectSingleNode("//setting[@name='" + setProp.Name + "']").FirstChild;
            }
            catch (Exception ex)
            {
                string msg = string.Format("CustomProvider.cs, SetSetting");
                Logging.LogException(ex, msg);
                node = null;
            }
            if (node != null)
            {
                switch (setProp.Property.SerializeAs)
                {
                    case SettingsSerializeAs.String:
                        node.InnerText = setProp.SerializedValue.ToString();
                        break;
                    case SettingsSerializeAs.Xml:
                        // The Replace calls only match declarations spelled exactly as written,
                        // with double quotes and lowercase encoding names. A null value empties
                        // the element instead.
                        if (setProp.SerializedValue != null)
                        {
                            // Both declarations are taken out, as element content may hold neither.
                            string xml = setProp.SerializedValue.ToString().Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");
                            node.InnerXml = xml.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
                        }
                        else
                            node.InnerXml = null;
                        break;
                }
            }
            else
            {
                // New elements carry the same serializeAs attribute form used in the default file,
                // either "String" or "Xml".
                XmlElement settingNode = XMLConfig.CreateElement("setting");

                settingNode.SetAttribute("name", setProp.Name);
                switch (setProp.Property.SerializeAs)
                {
                    case SettingsSerializeAs.String:
                        settingNode.SetAttribute("serializeAs", "String");
                        break;
                    case SettingsSerializeAs.Xml:
                        settingNode.SetAttribute("serializeAs", "Xml");
                        break;
                }
                // Needs the section element named by APPNODE; the rebuilt skeleton provides it,
                // and new settings are appended inside it.
                XmlNode appSection = XMLConfig.SelectSingleNode("//" + this.APPNODE);
                appSection.AppendChild(settingNode);
                XmlElement valueNode = XMLConfig.CreateElement("value");
                switch (setProp.Property.SerializeAs)
                {
                    case SettingsSerializeAs.String:
                        valueNode.InnerText = setProp.SerializedValue.ToString();
                        break;
                    case SettingsSerializeAs.Xml:
                        // Same declaration stripping as above; a null Xml value leaves the new
                        // value element empty.
                        if (setProp.SerializedValue != null)
                        {
                            string xml = setProp.SerializedValue.ToString().Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");
                            valueNode.InnerXml = xml.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
                        }
                        break;
                }

                settingNode.AppendChild(valueNode);
            }
        }

        /// <summary>
        /// Serializes a value to an XML string with XmlSerializer, returning null for a null value.
        /// </summary>
        public static string Serialize<T>(T value)
        {
            if (value == null)
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            // Because output goes to a StringWriter, the declaration names utf-16, the writer's
            // encoding, rather than the UTF8 set here. That utf-16 declaration is the form
            // SetSetting strips.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = false;
            settings.OmitXmlDeclaration = false;

            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter, settings))
                {
                    serializer.Serialize(xmlWriter, value);
                }

                return textWriter.ToString();
            }
        }

        /// <summary>
        /// Rebuilds a T from XML text; null or empty input returns default(T), so reference types
        /// come back null.
        /// </summary>
        public static T Deserialize<T>(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return default(T);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            XmlReaderSettings settings = new XmlReaderSettings();
            // No settings need modifying here

            using (StringReader textReader = new StringReader(xml))
            {
                using (XmlReader xmlReader = XmlReader.Create(textReader, settings))
                {
                    return (T)serializer.Deserialize(xmlReader);
                }
            }
        }
        /// <summary>
        /// Diagnostic step run before the first load. It logs whether the file exists and the
        /// folder's access rules, writes the default file when it is missing, then logs the file's
        /// attributes and access rules. Write failures are logged and swallowed, which leaves
        /// XMLConfig's Load to fail and rebuild.
        /// </summary>
        private void TestConfigFile(String directory, string filename, String path)
        {
            String msg = String.Format("TestConfigFile, path = '{0}'", path);
            Logging.Log(msg);

            bool fileExists = File.Exists(path);
            msg = String.Format("TestConfigFile, File.Exists = {0}", fileExists);
            Logging.Log(msg);

            Logging.Log("TestConfigFile, Directory Access Rules - begin.");
            // Explicit and inherited rules are both read, with identities translated to account
            // names for the log.
            DirectorySecurity dirSecurity = Directory.GetAccessControl(directory);
            AuthorizationRuleCollection authRules = dirSecurity.GetAccessRules(true, true, typeof(NTAccount));
            foreach (FileSystemAccessRule rule_d in authRules)
            {
                string identity = rule_d.IdentityReference.Value;
                string rights = rule_d.FileSystemRights.ToString();
                string allow_deny = rule_d.AccessControlType.ToString();
                msg = String.Format("TestConfigFile, Directory, IdentityReference='{0}', FileSystemRights='{1}', AccessControlType='{2}'",
                    identity, rights, allow_deny);
                Logging.Log(msg);
            }
            Logging.Log("TestConfigFile, Directory Access Rules - end.");

            msg = String.Format("Trying to create new config file. path='{0}'", path);
            Logging.Log(msg);

            try
            {
                // Only a missing file is written, so an existing file keeps its contents.
                if (!fileExists)
                {
                    // initialize new config file contents
                    String initialFileContents = DefaultConfigFileContents;
                    // make all single quotes double quotes
                    initialFileContents = initialFileContents.Replace('\'', '\"');
                    System.IO.File.WriteAllText(path, initialFileContents);
                }
                Logging.Log("New config file has been created.");
            }
            catch(Exception ex)
            {
                msg = String.Format("Config file missing. Unable to create new config file. path='{0}'", path);
                Logging.LogException(ex, msg);
            }

            if (File.Exists(path))
            {
                FileAttributes fileAttributes = File.GetAttributes(path);
                msg = String.Format("TestConfigFile, fileAttributes = {0}", fileAttributes);
                Logging.Log(msg);

                FileSecurity fileSecurity = File.GetAccessControl(path);
                AuthorizationRuleCollection fileAuthRules =
                    fileSecurity.GetAccessRules(true, true, typeof(SecurityIdentifier));
                // Counter numbers the file's rules in log order. Identities here stay as security
                // identifiers, and only each rule's Allow or Deny type is logged.
                int counter = 0;
                foreach (FileSystemAccessRule rule_f in fileAuthRules)
                {
                    if (rule_f.AccessControlType == AccessControlType.Allow)
                    {
                        msg = String.Format("TestConfigFile, rule = {0}, Access Rule = writeAllow", counter);
                        Logging.Log(msg);
                    }
                    if (rule_f.AccessControlType == AccessControlType.Deny)
                    {
                        msg = String.Format("TestConfigFile, rule = {0}, Access Rule = writeDeny", counter);
                        Logging.Log(msg);
                    }
                    counter++;
                }
            }
        }
    }
}
