/*
 * Checks that the XMI parser builds the expected UML model from the 2.1 and 1.1 test exports. It
 * checks packages with their namespaces, classes loaded as stereotype-specific component types,
 * attributes, relations and enumerations, each linked back to its owner. One test round-trips the
 * loaded model through XmlSerializer. The last two feed altered or broken files to the loader and
 * read the warnings and dialog messages it leaves, with LoadXMIData returning null for each file
 * it rejects.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using D2_Conversion;
using Xunit;

namespace D2Conversion.Tests
{
    public class LoadModelTests
    {
        [Fact]
        public void Xmi21ModelLoadsWithItsNamespacesClassesAndTypes()
        {
            Models m = Models.Load21();
            UmlModel model = m.Manager.Umlmodel;

            Assert.Equal("2.1", model.XMIVersion);
            Assert.Equal("3.0", model.Version);
            Assert.Equal("3", model.modelBaseVersion);
            Assert.Equal(ExtensionLevel.LevalA, model.extensionLevel);
            // The packages come in this order, so packages[2] below is Situation, and its parent
            // link points back to the D2Payload package.
            Assert.Equal(new[] { "D2Payload", "Common", "Situation", "Gml" }, model.packages.Select(p => p.name).ToArray());
            Assert.Equal("http://datex2.eu/schema/3/situation", model.packages[2].Namespace.namespacedef);
            Assert.Equal("sit", model.packages[2].Namespace.nsPrefix);
            Assert.Equal("DATEXII_3_Situation", model.packages[2].Namespace.schemaFileName);
            Assert.Equal("D2Payload", model.packages[2].parent.name);

            // The concrete subclass returned for each class shows which stereotype the parser
            // read: a model root, a versioned identifiable or an external component.
            Assert.IsType<D2ModelRoot>(m.Class("PayloadPublication"));
            Assert.Equal("payload", m.Class("PayloadPublication").rootElement);
            Assert.IsType<D2VersionedIdentifiable>(m.Class("Situation"));
            Assert.IsType<D2ExternalComponent>(model.d2Components["C_Point"]);
            // SuperD2ComponentObject holds a resolved object rather than an ID string, so
            // Assert.Same proves the generalization points to the very instance held for
            // SituationRecord.
            Assert.Same(m.Class("SituationRecord"), m.Class("Accident").SuperD2ComponentObject);

            D2Attribute comment = m.Class("Accident").attributes.Single(a => a.name == "comment");
            // comment.type holds a key into d2Types rather than a type name, so the name is looked
            // up through that dictionary.
            Assert.Equal("String", model.d2Types[comment.type].name);
            Assert.Equal(0, comment.lowerBound);
            // A lower bound of 0 with an unlimited upper bound is the 0..* multiplicity that the
            // schema tests expect as minOccurs 0 and maxOccurs unbounded.
            Assert.True(comment.upperBoundUnlimited);
            Assert.Same(m.Class("Accident"), comment.Component);
            // accidentCode is flagged as an XML attribute; the schema generation test expects it
            // as an xs:attribute of the Accident type.
            Assert.True(m.Class("Accident").attributes.Single(a => a.name == "accidentCode").attribute);

            D2Relation records = m.Class("Situation").relations.Single();
            Assert.Equal("situationRecord", records.role);
            // Relations keep the target class by its ID, not by its name.
            Assert.Equal("C_SituationRecord", records.target);
            Assert.Equal(1, records.lowerBound);
            Assert.True(records.upperBoundUnlimited);

            D2Enumeration severity = (D2Enumeration)m.Type("SeverityEnum");
            Assert.Equal(new[] { "highest", "low" }, severity.d2Litteral.Select(l => l.name).ToArray());
            Assert.True(severity.d2Litteral.All(l => l.generate));
            // superD2Type likewise keeps the ID of the base type, which the XML Schema test sees
            // generated as the restriction base com:Integer.
            Assert.Equal("T_Integer", ((D2DataType)m.Type("NonNegativeInteger")).superD2Type);
        }

        [Fact]
        public void Xmi11ModelLoadsWithTheConfiguredNamespace()
        {
            Models m = Models.Load11();
            UmlModel model = m.Manager.Umlmodel;

            Assert.Equal("1.1", model.XMIVersion);
            Assert.Equal("2", model.modelBaseVersion);
            Assert.Equal("TestExtension", model.extensionName);
            Assert.Equal(new[] { "D2LogicalModel", "Common", "Situation" }, model.packages.Select(p => p.name).ToArray());
            // The 1.1 export yields a single namespace, which the generation test edits and turns
            // into one schema file.
            Assert.Single(model.namespaces);
            Assert.Equal("http://datex2.eu/schema/2/2_0", model.packages[1].Namespace.namespacedef);
            // In the 1.1 export the Situation package hangs directly under the root package.
            Assert.Same(model.rootPackage, model.packages[2].parent);

            Assert.Equal("d2LogicalModel", m.Class("D2LogicalModel").rootElement);
            Assert.IsType<D2Identifiable>(m.Class("Situation"));
            // In the 1.1 export the supertype is kept as the exported element ID of the base
            // class.
            Assert.Equal("EAID_Payload", m.Class("SituationPublication").SuperD2Component);

            D2Attribute comment = m.Class("Situation").attributes.Single(a => a.name == "comment");
            Assert.Equal("String", model.d2Types[comment.type].name);
            Assert.True(comment.upperBoundUnlimited);
            // The 1.1 export fills originalCode while origin stays null.
            Assert.Equal("C1", comment.originalCode);
            Assert.Null(comment.origin);
            // An upper bound of 12 checks that a bounded multiplicity is read as a number and not
            // only through the unlimited flag.
            Assert.Equal(12, m.Class("D2LogicalModel").relations.Single().upperBound);
            Assert.Same(m.Class("Situation"), comment.Component);

            // each attribute, literal and association has its own kernelModel tagged value
            Assert.Equal(new[] { true }, m.Class("D2LogicalModel").attributes.Select(a => a.kernelModel).ToArray());
            Assert.True(m.Class("D2LogicalModel").relations.Single().kernelModel);
            Assert.False(m.Class("SituationPublication").relations.Single().kernelModel);

            D2Relation situation = m.Class("SituationPublication").relations.Single();
            Assert.Equal("situation", situation.role);
            Assert.Equal("EAID_Situation", situation.target);
            Assert.Equal(1, situation.lowerBound);
            Assert.True(situation.upperBoundUnlimited);

            D2Enumeration confidentiality = (D2Enumeration)m.Type("ConfidentialityValueEnum");
            Assert.Equal(new[] { "noRestriction", "restrictedToAuthorities" }, confidentiality.d2Litteral.Select(l => l.name).ToArray());
            Assert.True(confidentiality.d2Litteral.All(l => l.generate));
            // The literals of one enumeration differ in kernelModel, so the flag is read
            // separately for each literal.
            Assert.Equal(new[] { true, false }, confidentiality.d2Litteral.Select(l => l.kernelModel).ToArray());
        }

        [Fact]
        public void TheLoadedModelGoesThroughAnXmlSerializerAndBack()
        {
            // Only package names and the extension level are compared after the round trip; the
            // serializer must accept the model exactly as the loader builds it.
            UmlModel model = Models.Load21().Manager.Umlmodel;
            XmlSerializer serializer = new XmlSerializer(typeof(UmlModel));
            StringWriter text = new StringWriter();

            serializer.Serialize(text, model);
            UmlModel back = (UmlModel)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal(model.packages.Select(p => p.name), back.packages.Select(p => p.name));
            Assert.Equal(model.extensionLevel, back.extensionLevel);
        }

        [Fact]
        public void AnExtensionEnumerationOfAnUnknownEnumerationIsReported()
        {
            // The edit receives the export as an XmlDocument, and the returned path is the changed
            // copy that is loaded below.
            string file = Models.ChangedFile("Model21.xml", xmi =>
            {
                XmlDocumentFragment extension = xmi.CreateDocumentFragment();
                // The fragment holds an enumeration whose generalization points to E_Missing, an
                // ID absent from the model, plus the profile elements that mark it as a
                // D2Enumeration and its generalization as a level B extension.
                extension.InnerXml = "<packagedElement xmlns:xmi='http://schema.omg.org/spec/XMI/2.1' xmi:type='uml:Enumeration' xmi:id='E_Ext' name='SeverityExtensionEnum'>" +
                    "<generalization xmi:type='uml:Generalization' xmi:id='G_EExt' general='E_Missing'/></packagedElement>" +
                    "<UML_Profile_for_DATEX_II:D2Enumeration xmlns:UML_Profile_for_DATEX_II='http://www.sparxsystems.com/profiles/UML_Profile_for_DATEX_II/1.0' base_Enumeration='E_Ext' definition='More severities.'/>" +
                    "<UML_Profile_for_DATEX_II:D2LevelBExtension xmlns:UML_Profile_for_DATEX_II='http://www.sparxsystems.com/profiles/UML_Profile_for_DATEX_II/1.0' base_Generalization='G_EExt'/>";
                // Appending FirstChild moves the enumeration out of the fragment into package
                // P_Common, which leaves only the two profile elements in the fragment for the
                // next line.
                xmi.SelectSingleNode("//packagedElement[@xmi:id='P_Common']", Models.Ns(xmi)).AppendChild(extension.FirstChild);
                xmi.DocumentElement.FirstChild.AppendChild(extension);
            });

            Models m = Models.Load(file, false);

            // The enumeration is still loaded and flagged as an extension even though its general
            // enumeration cannot be found.
            Assert.True(((D2Enumeration)m.Type("SeverityExtensionEnum")).isExtension);
            Assert.Contains(m.LogLines, l => l.Contains("[Warning]") && l.EndsWith("Found unknown generalization on enumeration SeverityExtensionEnum"));
        }

        [Fact]
        public void AFileOfAnotherXmiVersionOrNotReadableGivesAMessageAndNoModel()
        {
            string file = Path.Combine(Models.NewFolder(), "other.xml");
            // A root declaring version 1.2 is rejected with a dialog message, and no model is
            // returned.
            File.WriteAllText(file, "<XMI xmi.version=\"1.2\"/>");
            RecordingDialogService dialogs = new RecordingDialogService();
            XMIParserManager parser = new XMIParserManager(dialogs);
            parser.Log = Models.Log;

            Assert.Null(parser.LoadXMIData(file));
            Assert.Contains(dialogs.Messages, s => s.StartsWith("Unsupported XMI version"));

            // The unclosed tag makes the XML unreadable, so the loader reports the load error and
            // again returns null.
            File.WriteAllText(file, "<XMI xmi.version=\"1.1\"><broken");
            Assert.Null(parser.LoadXMIData(file));
            Assert.Equal("Load Error: Error while loading the XMI file. Conversion cancelled", dialogs.Messages.Last());

            // the first package has another stereotype than D2Package or D2Namespace
            string otherRoot = Models.ChangedFile("Model21.xml", xmi =>
            {
                XmlNode payload = xmi.SelectSingleNode("//*[@base_Package='P_Payload']");
                // Creating the replacement with the old node's prefix and namespace keeps it
                // inside the same profile, so only the stereotype name changes.
                XmlElement external = xmi.CreateElement(payload.Prefix, "ExternalNamespace", payload.NamespaceURI);
                external.SetAttribute("base_Package", "P_Payload");
                payload.ParentNode.ReplaceChild(external, payload);
            });
            Assert.Null(parser.LoadXMIData(otherRoot));
            Assert.StartsWith("Error: The root of the exported model is not a D2Package or a D2Namespace!", dialogs.Messages.Last());
        }
    }
}
