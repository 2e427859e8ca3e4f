/*
 * Generates XML Schema and JSON Schema files from the loaded test models and checks both the files
 * and their content. Compile loads every .xsd of the output folder into one XmlSchemaSet and fails
 * on any error. Validate then reads a sample instance against that set, while Xs and Load pick
 * elements out of a generated file. JsonFiles parses every .json file and resolves each $ref
 * across the files. Several tests edit the loaded model before generating, to cover bounds,
 * missing types, cross-namespace references and failures that must stop the conversion before any
 * file is written.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using D2_Conversion;
using Newtonsoft.Json.Linq;
using Xunit;

namespace D2Conversion.Tests
{
    public class SchemaGenerationTests
    {
        /// <summary>
        /// XML Schema namespace, bound to the xs prefix by Xs for XPath queries.
        /// </summary>
        private const string XS = "http://www.w3.org/2001/XMLSchema";

        private static XmlSchemaSet Compile(string folder)
        {
            List<string> errors = new List<string>();
            XmlSchemaSet set = new XmlSchemaSet();
            // A resolver is set so that imports and includes between the files of the folder can
            // be loaded.
            set.XmlResolver = new XmlUrlResolver();
            // Only errors are collected, so compile warnings do not fail the test.
            set.ValidationEventHandler += (s, e) => { if (e.Severity == XmlSeverityType.Error) errors.Add(e.Message); };
            foreach (string file in Directory.GetFiles(folder, "*.xsd"))
            {
                // A null target namespace makes the set take it from each file's own
                // targetNamespace.
                set.Add(null, file);
            }
            // Compiling resolves references across files, so a type that one schema uses but no
            // file defines shows up here as an error.
            set.Compile();
            Assert.Empty(errors);
            return set;
        }

        private static void Validate(XmlSchemaSet set, string instance)
        {
            List<string> errors = new List<string>();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            settings.Schemas = set;
            // Unlike in Compile, every validation event here counts as a failure, warnings
            // included.
            settings.ValidationEventHandler += (s, e) => errors.Add(e.Message);
            using (XmlReader reader = XmlReader.Create(new StringReader(instance), settings))
            {
                // Reading to the end is what drives validation; events are raised as the reader
                // passes each node.
                while (reader.Read()) { }
            }
            Assert.Empty(errors);
        }

        private static XmlElement Xs(XmlDocument doc, string xpath)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("xs", XS);
            // Returns null when nothing matches, which the NotNull check on the accidentCode
            // attribute relies on.
            return (XmlElement)doc.SelectSingleNode(xpath, ns);
        }

        private static XmlDocument Load(string folder, string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(folder, file));
            return doc;
        }

        // the JSON Schema files of a folder, each reference resolved in them
        private static Dictionary<string, JObject> JsonFiles(string folder)
        {
            // Keys are bare file names, matching the file part of each $ref.
            Dictionary<string, JObject> files = Directory.GetFiles(folder, "*.json").ToDictionary(Path.GetFileName, f => JObject.Parse(File.ReadAllText(f)));
            foreach (JObject file in files.Values)
            {
                Assert.Equal("http://json-schema.org/draft-04/schema#", (string)file["$schema"]);
                // Every $ref property at any depth of the file is checked.
                foreach (JValue reference in file.Descendants().OfType<JProperty>().Where(p => p.Name == "$ref").Select(p => (JValue)p.Value))
                {
                    // A reference such as DATEXII_3_Common.json#/definitions/String splits into
                    // the file name and String, which must then be a key under that file's
                    // definitions.
                    string[] parts = ((string)reference).Split(new[] { "#/definitions/" }, System.StringSplitOptions.None);
                    // The reference text is the assertion message, so a failure names the
                    // reference that did not resolve.
                    Assert.True(files.ContainsKey(parts[0]), (string)reference);
                    Assert.NotNull(files[parts[0]]["definitions"][parts[1]]);
                }
            }
            return files;
        }

        [Fact]
        public void Xmi21ModelGivesSchemasThatCompileAndValidateAnInstance()
        {
            Models m = Models.Load21();
            string folder = Models.NewFolder();
            m.Manager.TargetPath = folder;
            // With showComments on, documentation is written into the schema, and the InnerText
            // check on comment below reads it.
            m.Manager.showComments = true;

            Assert.True(m.Manager.GeneratePSM(PSM.XMLSchema));

            // Names are sorted because GetFiles has no guaranteed order; the Gml package gives no
            // file of its own.
            Assert.Equal(new[] { "DATEXII_3_Common.xsd", "DATEXII_3_D2Payload.xsd", "DATEXII_3_Situation.xsd" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray());
            XmlSchemaSet set = Compile(folder);

            XmlDocument sit = Load(folder, "DATEXII_3_Situation.xsd");
            Assert.Equal("http://datex2.eu/schema/3/situation", sit.DocumentElement.GetAttribute("targetNamespace"));
            // The sequence order is checked exactly, with the _situationExtension placeholder
            // last.
            Assert.Equal(new[] { "overallSeverity", "relatedSituation", "situationRecord", "_situationExtension" },
                sit.SelectNodes("//*[@name='Situation']/*[local-name()='sequence']/*").Cast<XmlElement>().Select(e => e.GetAttribute("name")).ToArray());
            XmlElement records = Xs(sit, "//xs:element[@name='situationRecord']");
            Assert.Equal("sit:SituationRecord", records.GetAttribute("type"));
            // An absent minOccurs leaves the schema default of 1, matching the lower bound of 1
            // read for this relation.
            Assert.Equal("", records.GetAttribute("minOccurs"));
            Assert.Equal("unbounded", records.GetAttribute("maxOccurs"));
            XmlElement comment = Xs(sit, "//xs:element[@name='comment']");
            Assert.Equal("0", comment.GetAttribute("minOccurs"));
            Assert.Equal("unbounded", comment.GetAttribute("maxOccurs"));
            // InnerText gathers the annotation text under the element declaration.
            Assert.Equal("A comment on the accident.", comment.InnerText);
            Assert.Equal("sit:SituationRecord", Xs(sit, "//xs:complexType[@name='Accident']/xs:complexContent/xs:extension").GetAttribute("base"));
            // Accident gets its own extension element, typed with the common _ExtensionType.
            Assert.Equal("com:_ExtensionType", Xs(sit, "//xs:element[@name='_accidentExtension']").GetAttribute("type"));
            Assert.NotNull(Xs(sit, "//xs:complexType[@name='Accident']//xs:attribute[@name='accidentCode']"));

            XmlDocument com = Load(folder, "DATEXII_3_Common.xsd");
            // _extended is appended after the literals of the model.
            Assert.Equal(new[] { "highest", "low", "_extended" },
                com.SelectNodes("//*[@name='SeverityEnum']//*[local-name()='enumeration']/@value").Cast<XmlNode>().Select(n => n.Value).ToArray());
            Assert.Equal("1024", Xs(com, "//xs:simpleType[@name='String']/xs:restriction/xs:maxLength").GetAttribute("value"));
            // The restriction base is the generated name of T_Integer, the superD2Type seen in the
            // load test, prefixed for the common namespace.
            Assert.Equal("com:Integer", Xs(com, "//xs:simpleType[@name='NonNegativeInteger']/xs:restriction").GetAttribute("base"));
            Assert.Equal("d2:PayloadPublication", Xs(Load(folder, "DATEXII_3_D2Payload.xsd"), "/xs:schema/xs:element[@name='payload']").GetAttribute("type"));

            // The instance uses xsi:type for both the publication and the record, so validation
            // goes through derived types; the two comment elements exercise maxOccurs unbounded.
            Validate(set,
                "<d2:payload xmlns:d2='http://datex2.eu/schema/3/d2Payload' xmlns:sit='http://datex2.eu/schema/3/situation' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='sit:SituationPublication' modelBaseVersion='3'>" +
                "<d2:publicationTime>2026-12-10T10:00:00Z</d2:publicationTime>" +
                "<sit:situation id='s1' version='1'><sit:overallSeverity>highest</sit:overallSeverity>" +
                "<sit:relatedSituation id='s0' version='2' targetClass='Situation'/>" +
                "<sit:situationRecord xsi:type='sit:Accident' id='r1' version='1' accidentCode='A1'>" +
                "<sit:situationRecordCreationTime>2026-12-10T09:00:00Z</sit:situationRecordCreationTime>" +
                "<sit:numberOfVehiclesInvolved>2</sit:numberOfVehiclesInvolved><sit:comment>first</sit:comment><sit:comment>second</sit:comment>" +
                "</sit:situationRecord></sit:situation></d2:payload>");
        }

        [Fact]
        public void Xmi11ModelGivesOneSchemaWithTheEditedNamespace()
        {
            Models m = Models.Load11();
            string folder = Models.NewFolder();
            m.Manager.TargetPath = folder;
            // The first namespace entry is edited and passed back through editNamespace before
            // generating, so the file name and target namespace come from the edit.
            ns edited = (ns)m.Manager.getNamespaceFiles().GetValue(0);
            edited.namespacename = "http://datex2.eu/schema/2_0/1_0";
            edited.filename = "DATEXIISchema_2_1_0";
            m.Manager.editNamespace(new ns[] { edited });

            Assert.True(m.Manager.GeneratePSM(PSM.XMLSchema));

            // A single file results, named after the edited filename.
            Assert.Equal(new[] { "DATEXIISchema_2_1_0.xsd" }, Directory.GetFiles(folder).Select(Path.GetFileName).ToArray());
            XmlSchemaSet set = Compile(folder);
            XmlDocument d2 = Load(folder, "DATEXIISchema_2_1_0.xsd");
            Assert.Equal(new[] { "exchangeName", "payloadPublication", "_d2LogicalModelExtension" },
                d2.SelectNodes("//*[@name='D2LogicalModel']/*[local-name()='sequence']/*").Cast<XmlElement>().Select(e => e.GetAttribute("name")).ToArray());
            Assert.Equal("d2:PayloadPublication", Xs(d2, "//xs:complexType[@name='SituationPublication']/xs:complexContent/xs:extension").GetAttribute("base"));
            // lang is required on the publication, so the instance below has to supply it.
            Assert.Equal("required", Xs(d2, "//xs:attribute[@name='lang']").GetAttribute("use"));
            Assert.Equal("", Xs(d2, "//xs:element[@name='situation']").GetAttribute("minOccurs"));
            Assert.Equal("unbounded", Xs(d2, "//xs:element[@name='situation']").GetAttribute("maxOccurs"));

            Validate(set,
                "<d2:d2LogicalModel xmlns:d2='http://datex2.eu/schema/2_0/1_0' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' modelBaseVersion='2'>" +
                "<d2:exchangeName>test</d2:exchangeName>" +
                "<d2:payloadPublication xsi:type='d2:SituationPublication' lang='en'><d2:publicationTime>2026-12-10T10:00:00Z</d2:publicationTime>" +
                "<d2:situation id='s1'><d2:confidentiality>noRestriction</d2:confidentiality><d2:comment>a</d2:comment><d2:comment>b</d2:comment></d2:situation>" +
                "</d2:payloadPublication></d2:d2LogicalModel>");
        }

        [Fact]
        public void JsonSchemaFilesParseAndTheirReferencesResolve()
        {
            Models m = Models.Load21();
            string folder = Models.NewFolder();
            m.Manager.TargetPath = folder;
            m.Manager.showComments = true;
            D2Attribute comment = m.Class("Accident").attributes.Single(a => a.name == "comment");
            // A lower bound of 2 should appear as minItems 2 and as a required entry, and the
            // empty definition should leave out the description.
            comment.lowerBound = 2;
            comment.definition = "";
            // This type ID is not in d2Types, so generation still succeeds but logs a warning for
            // accidentCode.
            m.Class("Accident").attributes.Single(a => a.name == "accidentCode").type = "T_Missing";

            Assert.True(m.Manager.GeneratePSM(PSM.JSON));

            Assert.Contains(m.LogLines, l => l.Contains("[Warning]") && l.Contains("the type of the element 'accidentCode' in class 'Accident' could not be generated."));
            Dictionary<string, JObject> files = JsonFiles(folder);
            Assert.Equal(new[] { "DATEXII_3_Common.json", "DATEXII_3_D2Payload.json", "DATEXII_3_Situation.json" }, files.Keys.OrderBy(k => k).ToArray());

            JObject situation = (JObject)files["DATEXII_3_Situation.json"]["definitions"]["Situation"];
            // In JSON, id and version come first as properties, ahead of the elements in their
            // sequence order.
            Assert.Equal(new[] { "id", "version", "overallSeverity", "relatedSituation", "situationRecord", "_situationExtension" },
                ((JObject)situation["properties"]).Properties().Select(p => p.Name).ToArray());
            // The lower bound of 1 makes situationRecord required.
            Assert.Contains("situationRecord", situation["required"].Values<string>());
            JObject accident = (JObject)files["DATEXII_3_Situation.json"]["definitions"]["Accident"];
            Assert.Contains("comment", accident["required"].Values<string>());
            JObject commentSchema = (JObject)accident["properties"]["comment"];
            Assert.Null(commentSchema["description"]);
            Assert.Equal("array", (string)commentSchema["type"]);
            Assert.Equal(2, (int)commentSchema["minItems"]);
            // The item reference crosses into the common file, and JsonFiles has already checked
            // that it resolves.
            Assert.Equal("DATEXII_3_Common.json#/definitions/String", (string)commentSchema["items"]["$ref"]);
            Assert.Equal(new[] { "highest", "low", "_extended" }, files["DATEXII_3_Common.json"]["definitions"]["SeverityEnum"]["enum"].Values<string>().ToArray());
        }

        [Fact]
        public void JsonSchemaOfClassesReferringToEachOtherAcrossNamespaces()
        {
            Models m = Models.Load21();
            // records refer back to their situation
            D2Relation back = new D2Relation();
            // The relation back from SituationRecord to Situation makes the two classes refer to
            // each other across files.
            back.role = "situation";
            back.target = "C_Situation";
            back.generate = true;
            back.upperBoundUnlimited = true;
            m.Class("SituationRecord").relations.Add(back);
            // an accident of the common namespace is a record of the situation namespace,
            // a publication of the common namespace has qualified situations of the situation namespace
            foreach (D2Component moved in new[] { m.Class("Accident"), m.Class("SituationPublication") })
            {
                // Both the package's class list and the component's package field are updated, so
                // package and class stay consistent after the move to Common.
                moved.package.classes.Remove(moved);
                moved.package = m.Manager.Umlmodel.packages[1];
                moved.package.classes.Add(moved);
            }
            // With a qualifier, the relation is expected as an array whose items refer to
            // _Situation in the common file rather than to Situation directly.
            m.Class("SituationPublication").relations[0].qualifier = "index";
            string folder = Models.NewFolder();
            m.Manager.TargetPath = folder;

            Assert.True(m.Manager.GeneratePSM(PSM.JSON));

            Assert.DoesNotContain(m.Dialogs.Messages, s => s.StartsWith("Conversion error"));
            Dictionary<string, JObject> files = JsonFiles(folder);
            Assert.NotNull(files["DATEXII_3_Common.json"]["definitions"]["Accident"]);
            // SituationRecord stays in the situation file; only the two moved classes appear in
            // common.
            Assert.Null(files["DATEXII_3_Common.json"]["definitions"]["SituationRecord"]);
            JObject situations = (JObject)files["DATEXII_3_Common.json"]["definitions"]["SituationPublication"]["properties"]["situation"];
            Assert.Equal("array", (string)situations["type"]);
            Assert.Null(situations["$ref"]);
            Assert.Equal("DATEXII_3_Common.json#/definitions/_Situation", (string)situations["items"]["$ref"]);
        }

        [Fact]
        public void AClassThatFailsStopsTheConversionBeforeAnyFileIsWritten()
        {
            Models m = Models.Load21();
            // a generalization to a class that is not in the model, on a class with subclasses, with the selection on
            m.Class("SituationRecord").SuperD2Component = "C_Missing";
            m.Manager.selectionFeature = true;
            string folder = Models.NewFolder();
            m.Manager.TargetPath = folder;

            // Each format returns false and reports the conversion error once, giving the count of
            // 2 below.
            Assert.False(m.Manager.GeneratePSM(PSM.XMLSchema));
            Assert.False(m.Manager.GeneratePSM(PSM.JSON));

            Assert.Equal(2, m.Dialogs.Messages.Count(s => s == "Conversion error: An error occured while transforming the classes."));
            // The failure stops each run before any file is written.
            Assert.Empty(Directory.GetFiles(folder));

            // a level B extension of a class that fails: it is associated with a class whose generalization is missing
            Models extended = Models.Load21();
            D2Component broken = new D2Component { ID = "C_Broken", name = "Broken", generate = true, SuperD2Component = "C_Missing" };
            // Broken has a missing supertype, and the level B extension of Accident reaches it
            // only through a relation, so the failure has to come from an associated class.
            D2Component failing = new D2Component { ID = "C_Failing", name = "AccidentExtension", generate = true, isExtension = true, extension = "levelb", SuperD2Component = "C_Accident" };
            broken.package = failing.package = extended.Class("Accident").package;
            failing.relations.Add(new D2Relation { role = "broken", target = "C_Broken", generate = true });
            extended.Manager.Umlmodel.d2Components.Add(broken.ID, broken);
            extended.Manager.Umlmodel.d2Components.Add(failing.ID, failing);
            extended.Manager.TargetPath = folder;

            Assert.False(extended.Manager.GeneratePSM(PSM.XMLSchema));
            // Again nothing is written when the failing class is reached only through the
            // extension.
            Assert.Empty(Directory.GetFiles(folder));
        }
    }
}
