/*
 * Builds a Configuration object from Config.xml. The file comes from the deployment's data
 * directory when the application runs as a network deployment, and from the working directory
 * otherwise. Errors are reported through the injected dialog service. If the file cannot be read,
 * an empty configuration is returned at once. The logging and system sections each catch their own
 * errors and continue, and the PSM setting falls back to XMLSchema when its element is missing or
 * reading it throws.
 */
using System;
using System.Xml;
using System.Deployment.Application;
using System.Windows.Forms;

namespace D2_Conversion
{
    public class ConfigurationManager
    {
        /// <summary>
        /// Receives every error message shown while loading.
        /// </summary>
        private IDialogService m_dialogService;
        public ConfigurationManager(IDialogService dialogService)
        {
            m_dialogService = dialogService;
        }

        public Configuration Load()
        {
            

            Configuration config = new Configuration();
            XmlDocument configFile = new XmlDocument();
            // With no resolver, the loader does not fetch external resources such as DTDs
            // referenced by the file.
            configFile.XmlResolver = null;

            //load ConfigurationXML
            //
            try
            {
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    configFile.Load(ApplicationDeployment.CurrentDeployment.DataDirectory +
                            "\\Config.xml");
                    
                }
                else
                    configFile.Load("Config.xml");
            }
            catch
            {
                m_dialogService.ShowMessageBox("The configuration file for this Application could not be read!", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returns the defaults of a new Configuration without reading any setting.
                return config;
            }

            XmlElement xmlElem;

            

            //Read Logging infos
            //
            try
            {
                xmlElem = (XmlElement)configFile.SelectSingleNode("Config/System/LogLevel");
                config.LogLevel = xmlElem.InnerText;
            }
            catch
            {
                m_dialogService.ShowMessageBox("An error occured while reading the logging information!", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //Read system info
            //
            try
            {
                xmlElem = (XmlElement)configFile.SelectSingleNode("Config/System/HoldOnError");
                // Convert.ToBoolean accepts only "true" or "false" in any letter case. Other text
                // throws and skips the rest of this block, so ShowComments is then left unread.
                config.HoldOnError = System.Convert.ToBoolean(xmlElem.InnerText);

                xmlElem = (XmlElement)configFile.SelectSingleNode("Config/System/ShowComments");
                config.ShowComments = System.Convert.ToBoolean(xmlElem.InnerText);
                
            }
            catch
            {
                m_dialogService.ShowMessageBox("An error occured while reading the system information!", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }



            //Read NamespaceFirstPart
            //
            xmlElem = (XmlElement)configFile.SelectSingleNode("Config/DATEXIINamespaceFirstPart");
            // The reads from here to the simple types have no catch, so a missing element or a
            // non-boolean value raises an exception out of Load.
            config.DATEXIINamespaceFirstPart = xmlElem.InnerText;

            xmlElem = (XmlElement)configFile.SelectSingleNode("Config/DATEXIISchemaNameFirstPart");
            config.DATEXIISchemaFileNameFirstPart = xmlElem.InnerText;

            //Read NamespaceSCFirstpart
            //
            xmlElem = (XmlElement)configFile.SelectSingleNode("Config/LevelCNamespaceFirstPart");
            config.LevelCNamespaceFirstpart = xmlElem.InnerText;

            //Read SchemaNameSCFirstpart
            //
            xmlElem = (XmlElement)configFile.SelectSingleNode("Config/LevelCSchemaNameFirstPart");
            config.LevelCSchemaFileNameFirstpart = xmlElem.InnerText;

            //Read ExtensionTypeNamespace
            //
            xmlElem = (XmlElement)configFile.SelectSingleNode("Config/ExtensionTypeNamespace");
            config.ExtensionTypeNamespace = xmlElem.InnerText;

            xmlElem = (XmlElement)configFile.SelectSingleNode("Config/CheckLevelACompliance");
            config.CheckLevelACompliance = System.Convert.ToBoolean(xmlElem.InnerText);



            //Load xml namespaces in a NodeList
            XmlNodeList xmlNodes = configFile.SelectNodes("Config/Namespaces/NS");

            //Load SimpleTypes for Software Classes in a NodeList
            XmlNodeList simpleTypes;
            // Each SimpleType element's text is appended to config.simpleTypes in document order.
            simpleTypes = configFile.SelectNodes("Config/SimpleTypes/SimpleType");

            //Go from startpoint through the nodelist
            for (int i = 0; i < simpleTypes.Count; i++)
            {
                xmlElem = (XmlElement)simpleTypes.Item(i);
                config.simpleTypes.Add(xmlElem.InnerText);
            }


            // PSM Parsing
            //
            try
            {
                xmlElem = (XmlElement)configFile.SelectSingleNode("Config/PSM");
                if (xmlElem != null)
                {
                    // This TryParse overload is case-sensitive; on unknown text it returns false
                    // and sets Psm to the enum's zero value rather than XMLSchema.
                    Enum.TryParse<PSM>(xmlElem.InnerText, out config.Psm);
                }
                else
                    config.Psm = PSM.XMLSchema;
            }
            catch (Exception)
            {
                config.Psm = PSM.XMLSchema;
            }


            //Return configuration object
            //
            return config;
        }
    }
}
