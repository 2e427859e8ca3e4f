/*
 * Checks how loading classifies a model's extension level when Level A checking is on.
 * LoadCompared saves the unchanged base model as the selection file LevelAModel3.sbm in a new
 * folder, changes a copy of Model21.xml through the given action, and loads that copy with
 * BaseFilePath pointing at the folder. The tests then read extensionLevel and the log: an
 * unchanged model must be Level A, a class that specializes a base class through a generalization
 * marked as a Level B extension makes it Level B, and added classes outside any extension, or a
 * base class that lost an attribute, make it Level C. The last test covers a base file that is
 * absent or unreadable.
 */
using System.IO;
using System.Xml;
using D2_Conversion;
using Xunit;

namespace D2Conversion.Tests
{
    public class LevelATests
    {
        /// <summary>
        /// Namespace of the stereotype elements the tests append to the model root, all created
        /// with the prefix UML_Profile_for_DATEX_II.
        /// </summary>
        private const string ProfileNs = "http://www.sparxsystems.com/profiles/UML_Profile_for_DATEX_II/1.0";

        // the base model saved as LevelAModel3.sbm, and a model changed by change loaded with the check switched on
        private static Models LoadCompared(System.Action<XmlDocument> change)
        {
            string folder = Models.NewFolder();
            Models baseModel = Models.Load21();
            // The base is serialized from the model as loaded, before any change, so every
            // difference the check finds comes from the change action.
            baseModel.Manager.SerializeUmlModelAsSelection(baseModel.Manager.Umlmodel).Save(Path.Combine(folder, "LevelAModel3.sbm"));

            string file = Models.ChangedFile("Model21.xml", change);

            Models m = new Models();
            // The configuration comes from ConfigurationManager.Load, through the Dialogs of a new
            // Models. Only CheckLevelACompliance and BaseFilePath are changed on it afterwards.
            Configuration config = new ConfigurationManager(m.Dialogs).Load();
            config.CheckLevelACompliance = true;
            config.BaseFilePath = folder;
            return Models.Load(file, false, config);
        }

        [Fact]
        public void UnchangedModelIsLevelA()
        {
            Models m = LoadCompared(xmi => { });

            Assert.Equal(ExtensionLevel.LevalA, m.Manager.Umlmodel.extensionLevel);
            Assert.Contains(m.LogLines, l => l.EndsWith("Model is compliant with Level A"));
        }

        [Fact]
        public void ModelWithALevelBExtensionClassIsLevelB()
        {
            Models m = LoadCompared(xmi =>
            {
                // Models.Ns supplies the namespace manager that the xmi prefix in the XPath needs.
                XmlElement situation = (XmlElement)xmi.SelectSingleNode("//packagedElement[@xmi:id='P_Situation']", Models.Ns(xmi));
                XmlDocumentFragment extension = xmi.CreateDocumentFragment();
                extension.InnerXml = "<packagedElement xmlns:xmi='http://schema.omg.org/spec/XMI/2.1' xmi:type='uml:Class' xmi:id='C_Ext' name='AccidentExtension' isAbstract='false'>" +
                    "<generalization xmi:type='uml:Generalization' xmi:id='G_Ext' general='C_Accident'/></packagedElement>";
                situation.AppendChild(extension);
                XmlNode model = xmi.DocumentElement.FirstChild;
                // Stereotypes are separate elements that point at their base by id. D2Class marks
                // C_Ext as a DATEX II class, and D2LevelBExtension marks G_Ext, its generalization
                // to C_Accident.
                model.AppendChild(xmi.CreateElement("UML_Profile_for_DATEX_II", "D2Class", ProfileNs)).Attributes.Append(xmi.CreateAttribute("base_Class")).Value = "C_Ext";
                model.AppendChild(xmi.CreateElement("UML_Profile_for_DATEX_II", "D2LevelBExtension", ProfileNs)).Attributes.Append(xmi.CreateAttribute("base_Generalization")).Value = "G_Ext";
            });

            Assert.Equal(ExtensionLevel.LevelB, m.Manager.Umlmodel.extensionLevel);
        }

        [Fact]
        public void AddedClassesAssociatedInACycleAreNoExtension()
        {
            Models m = LoadCompared(xmi =>
            {
                XmlElement situation = (XmlElement)xmi.SelectSingleNode("//packagedElement[@xmi:id='P_Situation']", Models.Ns(xmi));
                XmlNode model = xmi.DocumentElement.FirstChild;
                // C_A -> C_B -> C_C -> C_A: each class holds the end of the association from the one before it
                string[] classes = { "A", "B", "C" };
                // The type is picked by (i + 2) % 3. For i = 0 this gives 2, so A's attribute is
                // typed C_C; B gets C_A and C gets C_B.
                for (int i = 0; i < 3; i++)
                {
                    XmlDocumentFragment added = xmi.CreateDocumentFragment();
                    added.InnerXml = "<packagedElement xmlns:xmi='http://schema.omg.org/spec/XMI/2.1' xmi:type='uml:Class' xmi:id='C_" + classes[i] + "' name='" + classes[i] + "' isAbstract='false'>" +
                        "<ownedAttribute xmi:type='uml:Property' xmi:id='O_" + classes[i] + "' name='x' association='R_" + classes[i] + "'><type xmi:idref='C_" + classes[(i + 2) % 3] + "'/></ownedAttribute></packagedElement>" +
                        "<packagedElement xmlns:xmi='http://schema.omg.org/spec/XMI/2.1' xmi:type='uml:Association' xmi:id='R_" + classes[i] + "'><ownedEnd xmi:type='uml:Property' xmi:id='END_" + classes[i] + "' name='" + classes[i].ToLower() + "'/></packagedElement>";
                    situation.AppendChild(added);
                    model.AppendChild(xmi.CreateElement("UML_Profile_for_DATEX_II", "D2Class", ProfileNs)).Attributes.Append(xmi.CreateAttribute("base_Class")).Value = "C_" + classes[i];
                }
            });

            Assert.Equal(ExtensionLevel.LevelC, m.Manager.Umlmodel.extensionLevel);
            // None of the three classes reaches a base class through a generalization, so each
            // counts as added outside any extension. The log line for B is the one checked.
            Assert.Contains(m.LogLines, l => l.Contains("Level A compliance check: A Class B that does not belong to an extension has been added to current model"));
        }

        [Fact]
        public void ModelWhereABaseClassLostAnAttributeIsLevelC()
        {
            Models m = LoadCompared(xmi =>
            {
                XmlNode comment = xmi.SelectSingleNode("//ownedAttribute[@xmi:id='A_Comment']", Models.Ns(xmi));
                comment.ParentNode.RemoveChild(comment);
            });

            Assert.Equal(ExtensionLevel.LevelC, m.Manager.Umlmodel.extensionLevel);
            Assert.Contains(m.LogLines, l => l.Contains("Level A compliance check: Attribute comment on class Accident is missing in current model"));
            // Once Level C, the Situation package moves to the levelc namespace, as the definition
            // of packages[2] shows.
            Assert.Equal("http://datex2.eu/schema/levelc/3/situation", m.Manager.Umlmodel.packages[2].Namespace.namespacedef);
        }

        [Fact]
        public void WithoutAReadableBaseFileTheComplianceCanNotBeChecked()
        {
            Models m = new Models();
            Configuration config = new ConfigurationManager(m.Dialogs).Load();
            config.CheckLevelACompliance = true;
            config.BaseFilePath = Models.NewFolder();
            // The new folder holds no LevelAModel3.sbm, so the log must name the expected file.
            m = Models.Load(Models.DataFile("Model21.xml"), false, config);

            Assert.Contains(m.LogLines, l => l.Contains("Could not check compliance with Level A. Expected file") && l.Contains("LevelAModel3.sbm"));

            // a file that is no selection: the cause is logged and the file is not held open
            string baseFile = Path.Combine(config.BaseFilePath, "LevelAModel3.sbm");
            File.WriteAllText(baseFile, "<Other/>");
            m = Models.Load(Models.DataFile("Model21.xml"), false, config);
            Assert.Contains(m.LogLines, l => l.Contains("the selection file " + baseFile + " could not be read."));
            // This write throws if the load still holds the file open with sharing denied, which
            // is how the test checks that the file was released.
            File.WriteAllText(baseFile, "");
        }
    }
}
