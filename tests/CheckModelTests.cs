/*
 * Exercises the constraint check of the conversion manager. Each test loads a fresh model through
 * Models.Load21, breaks one part of it, runs Manager.CheckModel and then reads the dialog texts
 * collected in m.Dialogs.Messages and the lines collected in m.LogLines. Check is the shared path
 * for most tests: it applies the fault, clears the log, and requires CheckModel to return true, so
 * the faults tried through it are expected as findings that do not fail the check. The XMI 1.1
 * test and the hold-on-error test build their own paths, because one needs its message boxes
 * answered and the other expects the conversion to stop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using D2_Conversion;
using Xunit;

namespace D2Conversion.Tests
{
    public class CheckModelTests
    {
        /// <summary>
        /// The fault is applied before the log is cleared, so lines written while loading or
        /// changing the model never reach the assertions, and the returned model carries only the
        /// output of the check.
        /// </summary>
        private static Models Check(Action<Models> fault)
        {
            Models m = Models.Load21();
            fault(m);
            m.LogLines.Clear();
            Assert.True(m.Manager.CheckModel());
            return m;
        }

        /// <summary>
        /// Each finding must show up twice: as a dialog message starting with the caption followed
        /// by ': A violation of', and as a log line marked [Warning] that holds the detailed text.
        /// A check that only logs, or only shows a dialog, fails this assertion.
        /// </summary>
        private static void AssertViolation(Models m, string caption, string finding)
        {
            Assert.Contains(m.Dialogs.Messages, s => s.StartsWith(caption + ": A violation of"));
            Assert.Contains(m.LogLines, l => l.Contains("[Warning]") && l.Contains(finding));
        }

        [Fact]
        public void CleanModelPassesEveryCheck()
        {
            // An empty fault leaves the model unchanged: no dialog and no warning or error line
            // may appear, yet the check must still log base version 3 and its closing line.
            Models m = Check(model => { });

            Assert.Empty(m.Dialogs.Messages);
            Assert.DoesNotContain(m.LogLines, l => l.Contains("[Warning]") || l.Contains("[Error]"));
            Assert.Contains(m.LogLines, l => l.Contains("modelBaseVersion of the model: 3"));
            Assert.Contains(m.LogLines, l => l.EndsWith("checking the constrains successful finished"));
        }

        [Fact]
        public void NamesUsedTwiceOrDefinedTwiceAreFound()
        {
            // Three clashes in one model. Renaming Accident to Situation gives two classes of that
            // name in the Situation namespace, and renaming Integer to SeverityEnum clashes with
            // the enumeration. The added attribute reuses situationRecordCreationTime, which the
            // expected findings also place on SituationRecord with another type and definition.
            Models m = Check(model =>
            {
                model.Class("Accident").name = "Situation";
                model.Type("Integer").name = "SeverityEnum";
                D2Attribute comment = new D2Attribute();
                comment.name = "situationRecordCreationTime";
                comment.type = "T_String";
                comment.order = 9;
                comment.definition = "Another definition.";
                model.Class("SituationPublication").attributes.Add(comment);
            });

            AssertViolation(m, "Class name scope violation", "the class name 'Situation' appears several times within the namespace 'Situation'");
            AssertViolation(m, "Type name scope violation", "the type name 'SeverityEnum' appears several times");
            AssertViolation(m, "Attribute scope violation", "scope problem on attribute : situationRecordCreationTime on class : SituationPublication and on class : SituationRecord has different definitions");
            Assert.Contains(m.LogLines, l => l.Contains("situationRecordCreationTime") && l.Contains("has different types"));
        }

        [Fact]
        public void MissingDefinitionsAreFound()
        {
            // A null definition on the class and an empty one on the type are expected to give the
            // same wording, 'empty or missing'.
            Models m = Check(model =>
            {
                model.Class("Accident").definition = null;
                model.Type("String").definition = "";
            });

            AssertViolation(m, "Definition tagged value violation", "definition on class Accident is empty or missing");
            Assert.Contains(m.LogLines, l => l.Contains("definition on type String is empty or missing"));
        }

        [Fact]
        public void FacetsOnlyWhereTheAttributeEnforcesThemAreAllowed()
        {
            // accidentCode gets a well-formed facet, which is rejected because the attribute is
            // tagged attribute = yes. comment gets a facet that lacks its closing '/>', which is
            // reported as not closed.
            Models m = Check(model =>
            {
                model.Class("Accident").attributes.Single(a => a.name == "accidentCode").facets = "<xs:maxLength value=\"8\"/>";
                model.Class("Accident").attributes.Single(a => a.name == "comment").facets = "<xs:maxLength value=\"8\"";
            });

            AssertViolation(m, "Facets violation", "accidentCode on class : Accident where tagged value attribute = yes");
            Assert.Contains(m.LogLines, l => l.Contains("comment on class : Accident that are not closed"));
        }

        [Fact]
        public void NamespacesWithoutPrefixOrExternalValuesAreFound()
        {
            Models m = Check(model =>
            {
                model.Manager.Umlmodel.packages[1].Namespace.nsPrefix = "";
                ((D2ExternalNamespace)model.Manager.Umlmodel.packages[3]).nameSpaceURI = null;
                ((D2ExternalComponent)model.Manager.Umlmodel.d2Components["C_Point"]).schemaName = null;
            });

            AssertViolation(m, "Namespace prefix violation", "namespace 'http://datex2.eu/schema/3/common' has no prefix");
            AssertViolation(m, "External namespace violation", "namespaceUri on external namespace Gml is empty or missing");
            AssertViolation(m, "External class violation", "schemaName on external class Point is empty or missing");
        }

        [Fact]
        public void AnAssociationToItselfIsAForbiddenCycle()
        {
            // Pointing Situation's first relation back at C_Situation makes a cycle of length one,
            // which must be counted as exactly one cyclic loop.
            Models m = Check(model => model.Class("Situation").relations[0].target = "C_Situation");

            Assert.Contains(m.Dialogs.Messages, s => s.StartsWith("Cyclic loop found: This DATEX II model contains 1 cyclic loops"));
            Assert.Contains(m.LogLines, l => l.Contains("an forbidden cyclic loop found relating class 'Situation'"));
        }

        [Fact]
        public void DeadLinksAndFaultsOfTheChecksOfAnXmi11FileAreReported()
        {
            // The XMI 1.1 file is changed before loading. A generalization and an association are
            // appended to package EAPK_Sit, and each of them has one end pointing at EAID_Missing,
            // an id the expected findings report as a dead link.
            string file = Models.ChangedFile("Model11.xml", xmi =>
            {
                XmlDocumentFragment dead = xmi.CreateDocumentFragment();
                dead.InnerXml = "<UML:Generalization xmlns:UML='omg.org/UML1.3' xmi.id='EAID_G_Dead' subtype='EAID_Situation' supertype='EAID_Missing'/>" +
                    "<UML:Association xmlns:UML='omg.org/UML1.3' xmi.id='EAID_R_Dead'><UML:ModelElement.taggedValue><UML:TaggedValue tag='direction' value='Source -&gt; Destination'/></UML:ModelElement.taggedValue>" +
                    "<UML:Association.connection><UML:AssociationEnd type='EAID_Missing' multiplicity='1' name='missing'/><UML:AssociationEnd type='EAID_SituationPublication' multiplicity='0..1'/></UML:Association.connection></UML:Association>";
                xmi.SelectSingleNode("//*[@xmi.id='EAPK_Sit']/*[local-name()='Namespace.ownedElement']").AppendChild(dead);
                // a package and its diagram with an apostrophe in their name
                foreach (XmlElement common in xmi.SelectNodes("//*[@name='Common']")) common.SetAttribute("name", "Driver's");
            });
            Models m = Models.Load(file, true);

            bool passed = false;
            // CheckModel shows message boxes here. AnsweringMessageBoxes runs it while answering
            // each box with OK and returns the captions it met. The result of the check leaves the
            // lambda through the captured variable passed.
            List<string> captions = Models.AnsweringMessageBoxes(DialogResult.OK, () => passed = m.Manager.CheckModel());

            Assert.True(passed);
            // Renaming Common to Driver's puts an apostrophe into the package and diagram names,
            // and the package must still find its diagram.
            Assert.DoesNotContain(m.LogLines, l => l.Contains("no diagram for the package"));
            // the dead association has no ea_type: the check of the constraints says why it failed
            Assert.Contains(m.LogLines, l => l.Contains("[Error]") && l.Contains("Error while checking the constraints."));
            // Each dead link is named by the missing id together with the name of the end that
            // exists: SituationPublication for the association, and Situation as the subtype of
            // the generalization.
            Assert.Contains("Dead links discovered", captions);
            Assert.Contains(m.LogLines, l => l.EndsWith("a dead link between 'EAID_Missing' and 'SituationPublication' found!"));
            Assert.Contains(m.LogLines, l => l.EndsWith("a dead inheritance between EAID_Missing and Situation found!"));
        }

        [Fact]
        public void LevelCModelNeedsItsOwnNamespaceAndSchemaName()
        {
            Models m = Check(model =>
            {
                // A Level C model whose configured Level C namespace equals the DATEX II first
                // part has no namespace of its own, and that must be flagged.
                model.Manager.Umlmodel.extensionLevel = ExtensionLevel.LevelC;
                model.Manager.Config.LevelCNamespaceFirstpart = model.Manager.Config.DATEXIINamespaceFirstPart;
            });

            AssertViolation(m, "Level C namespace violation", "the level C namespace 'http://datex2.eu/schema/' of the configuration is empty or the DATEX II namespace");
        }

        [Fact]
        public void WithHoldOnErrorAFaultStopsTheConversion()
        {
            // Built by hand rather than through Check. With HoldOnError set, the same missing
            // definition must be logged as an error, GeneratePSM must return false, and the fresh
            // target folder must stay empty, so no schema file is written.
            Models m = Models.Load21();
            m.Manager.HoldOnError = true;
            m.Class("Accident").definition = null;
            m.Manager.TargetPath = Models.NewFolder();

            Assert.False(m.Manager.GeneratePSM(PSM.XMLSchema));
            Assert.Contains(m.LogLines, l => l.Contains("[Error]") && l.Contains("definition on class Accident is empty or missing"));
            Assert.Contains(m.LogLines, l => l.EndsWith("checking of the constrains finished with errors and conversion will be stopped"));
            Assert.Empty(Directory.GetFiles(m.Manager.TargetPath));
        }
    }
}
