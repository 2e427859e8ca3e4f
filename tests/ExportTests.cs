/*
 * Runs each exporter on the model from Models.Load21, after small changes, and checks what it
 * writes. CSV and RST output lands as files in a new folder. Excel and Word output is read from
 * standard output, captured by redirecting Console.Out to a StringWriter. The Excel and RST tests
 * switch the thread culture to de-DE and expect it unchanged even after an export that throws;
 * their finally blocks restore the culture and the console so a failed assertion cannot carry them
 * into other tests. The last test calls the two relation comparers directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using D2_Conversion;
using Xunit;

namespace D2Conversion.Tests
{
    public class ExportTests
    {
        [Fact]
        public void CsvExportWritesTheDictionaryOfTheModel()
        {
            Models m = Models.Load21();
            // With generate turned off, accidentCode must have no row in attributes.csv. The
            // Situation definition holds the separator, quotes and a line break to test how fields
            // are quoted.
            m.Class("Accident").attributes.Find(a => a.name == "accidentCode").generate = false;
            m.Class("Situation").definition = "A situation; \"traffic\"\nor other.";
            ((D2Enumeration)m.Type("SeverityEnum")).d2Litteral[0].name = "inAlertCArea";
            string folder = Path.Combine(Models.NewFolder(), "csv");

            Assert.True(new ExportToCsv().Export(m.Manager.Umlmodel, true, folder));

            string[] classes = File.ReadAllLines(Path.Combine(folder, "classes.csv"));
            Assert.Equal("Package name;Class name;Designation;Definition;Stereotype;Abstract", classes[0]);
            Assert.Contains("Situation;Accident;Accident;An accident.;;No", classes);
            // The definition contains ';', so the field is wrapped in quotes and each inner quote
            // is doubled. The line break inside it ends the line that ReadAllLines returns, so
            // only the part before the break is matched.
            Assert.Contains("Situation;Situation;Situation;\"A situation; \"\"traffic\"\"", classes);
            // The designation column is derived from the name. The expected row shows inAlertCArea
            // rendered as 'In ALERT-C area', not as a plain split at capitals.
            Assert.Contains("SeverityEnum;inAlertCArea;In ALERT-C area;The highest severity.;;", File.ReadAllLines(Path.Combine(folder, "literals.csv")));
            Assert.Contains("Accident;comment;Comment;A comment on the accident.;0..*;String;;", File.ReadAllLines(Path.Combine(folder, "attributes.csv")));
            Assert.DoesNotContain(File.ReadAllLines(Path.Combine(folder, "attributes.csv")), l => l.StartsWith("Accident;accidentCode;"));
            Assert.Contains("Situation;situationRecord;Situation record;The records of the situation.;1..*;SituationRecord", File.ReadAllLines(Path.Combine(folder, "relations.csv")));
            Assert.Contains("SeverityEnum;low;Low;A low severity.;;", File.ReadAllLines(Path.Combine(folder, "literals.csv")));
            Assert.Contains("Common;Common types.", File.ReadAllLines(Path.Combine(folder, "packages.csv")));
        }

        [Fact]
        public void ExcelExportWritesItsSheetsAndGivesBackTheCultureEvenWhenItFails()
        {
            Models m = Models.Load21();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The first export must succeed. The Situation relation is then pointed at
                // C_Missing, and the second export must throw KeyNotFoundException while resolving
                // that target.
                Assert.True(new ExportToExcel().Export(m.Manager.Umlmodel));
                m.Class("Situation").relations[0].target = "C_Missing";
                Assert.Throws<KeyNotFoundException>(() => new ExportToExcel().Export(m.Manager.Umlmodel));
                // Still de-DE after the throw, so the exporter must put back the culture it found,
                // even when it fails.
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                Console.SetOut(console);
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Contains("Excel: sheet 'Attributes' cell (3,2) = accidentCode", output.ToString());
        }

        [Fact]
        public void RstExportWritesAFilePerPackageAndClass()
        {
            Models m = Models.Load21();
            string folder = Models.NewFolder();

            Assert.True(new ExportToRst().Export(m.Manager.Umlmodel, true, folder));

            // the toctree lists the written files, its option and entries indented under it
            string[] index = File.ReadAllLines(Path.Combine(folder, "index.rst"));
            // The first five lines are fixed: the directive, its option indented by three spaces,
            // a blank line, then entries giving each written file's path without .rst. A package
            // file sits in a folder of its own name, so D2Payload becomes D2Payload/D2Payload.
            Assert.Equal(new[] { ".. toctree::", "   :maxdepth: 3", "", "   D2Payload/D2Payload", "   D2Payload/Common/Common" }, index.Take(5).ToArray());
            Assert.Contains("   D2Payload/Situation/Situation", index);
            Assert.Contains("   D2Payload/Situation/Accident/Accident", index);
            // labels are targets, sub-packages are references to them, headings and lists stand apart from the text
            string[] payload = File.ReadAllLines(Path.Combine(folder, "D2Payload", "D2Payload.rst"));
            // A package file opens with its label and a blank line, then the title with a line of
            // '=' above and below it as long as the name: nine for D2Payload.
            Assert.Equal(new[] { ".. _D2Payload:", "", "=========", "D2Payload", "=========", "" }, payload.Take(6).ToArray());
            // Sub-packages link with :ref: to the label built from their path. A class file, as
            // Accident shows, is labelled by the class name alone.
            Assert.Contains("* :ref:`D2Payload/Situation`", payload);
            string[] situation = File.ReadAllLines(Path.Combine(folder, "D2Payload", "Situation", "Situation.rst"));
            Assert.Equal(".. _D2Payload/Situation:", situation[0]);
            Assert.Contains("Traffic situations.", situation);
            // After the package text come a blank line, the 'Classes' heading ruled with seven '-'
            // above and below it, another blank line, and then the list of classes.
            Assert.Equal(new[] { "", "-------", "Classes", "-------", "", "* SituationPublication" }, situation.SkipWhile(l => l != "Traffic situations.").Skip(1).Take(6).ToArray());
            string[] accident = File.ReadAllLines(Path.Combine(folder, "D2Payload", "Situation", "Accident", "Accident.rst"));
            Assert.Equal(".. _Accident:", accident[0]);
            Assert.Contains("* numberOfVehiclesInvolved", accident);

            // a target folder that is not there fails, and the culture is given back
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Exporting into a folder that does not exist must throw
                // DirectoryNotFoundException, and the culture must still read de-DE afterwards.
                Assert.Throws<DirectoryNotFoundException>(() => new ExportToRst().Export(m.Manager.Umlmodel, true, Path.Combine(folder, "missing")));
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void WordExportOfAProfileWritesItsPackagesOnly()
        {
            Models m = Models.Load21();
            m.Class("Accident").attributes[0].generate = false;
            // records and situations refer to each other
            D2Relation back = new D2Relation();
            back.role = "situation";
            back.target = "C_Situation";
            back.generate = true;
            // The added relation from SituationRecord back to C_Situation meets Situation's own
            // relation to its records. The export must still finish and list both roles,
            // situationRecord and situation.
            m.Class("SituationRecord").relations.Add(back);
            ExportToWord word = new ExportToWord();
            word.LoadConfig();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // The second argument names the package to export. Only Situation and its content
                // may appear, so PayloadPublication, the Common classes and the data types part
                // must be absent from the output.
                Assert.True(word.Export(m.Manager.Umlmodel, "Situation"));
            }
            finally
            {
                Console.SetOut(console);
            }

            string document = output.ToString();
            Assert.Contains("Word: paragraph [Table title] Classes of the package Situation", document);
            Assert.Contains("Word: table 1 cell (2,1) = Accident", document);
            Assert.Contains("= numberOfVehiclesInvolved", document);
            Assert.Contains("= situationRecord", document);
            Assert.Contains("= situation", document);
            Assert.Contains("Word: paragraph [Table title] SeverityEnum", document);
            Assert.DoesNotContain("PayloadPublication", document);
            Assert.DoesNotContain("Classes of the package Common", document);
            Assert.DoesNotContain("Data types", document);
            // Both flags must come out of the export as they went in. The attribute turned off
            // stays off, and PayloadPublication, outside the exported package, keeps generate
            // true.
            Assert.False(m.Class("Accident").attributes[0].generate);
            Assert.True(m.Class("PayloadPublication").generate);
        }

        [Fact]
        public void RelationsSortConsistentlyEvenWithoutRoles()
        {
            Models m = Models.Load21();
            D2Relation records = m.Class("Situation").relations[0];
            D2Relation withoutRole = new D2Relation();
            withoutRole.Component = m.Class("Situation");
            D2Relation alsoWithoutRole = new D2Relation();
            alsoWithoutRole.Component = m.Class("Accident");

            // by class, then by role with an empty role first
            D2RelationNameComparer byClass = new D2RelationNameComparer();
            // withoutRole equals itself. Against a relation of Accident it sorts after, because
            // Situation follows Accident. Against records, a relation of the same class that has a
            // role, the empty role comes first, and swapping the arguments flips the sign.
            Assert.Equal(0, byClass.Compare(withoutRole, withoutRole));
            Assert.True(byClass.Compare(withoutRole, alsoWithoutRole) > 0);
            Assert.True(byClass.Compare(withoutRole, records) < 0);
            Assert.True(byClass.Compare(records, withoutRole) > 0);

            // D2RelationComparer looks at the role only. Two relations without a role compare
            // equal even though their classes differ, and an empty role sorts before the role of
            // records.
            D2RelationComparer byRole = new D2RelationComparer();
            Assert.Equal(0, byRole.Compare(withoutRole, alsoWithoutRole));
            Assert.True(byRole.Compare(withoutRole, records) < 0);
        }
    }
}
