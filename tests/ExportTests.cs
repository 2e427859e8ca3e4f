using System;
using System.IO;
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
            string folder = Path.Combine(Models.NewFolder(), "csv");

            Assert.True(new ExportToCsv().Export(m.Manager.Umlmodel, true, folder));

            Assert.Contains("Situation;Accident;Accident;An accident.;;No", File.ReadAllLines(Path.Combine(folder, "classes.csv")));
            Assert.Contains("Accident;comment;Comment;A comment on the accident.;0..*;String;;", File.ReadAllLines(Path.Combine(folder, "attributes.csv")));
            Assert.Contains("Situation;situationRecord;Situation record;The records of the situation.;1..*;SituationRecord", File.ReadAllLines(Path.Combine(folder, "relations.csv")));
            Assert.Contains("SeverityEnum;low;Low;A low severity.;;", File.ReadAllLines(Path.Combine(folder, "literals.csv")));
            Assert.Contains("Common;Common types.", File.ReadAllLines(Path.Combine(folder, "packages.csv")));
        }

        [Fact]
        public void RstExportWritesAFilePerPackageAndClass()
        {
            Models m = Models.Load21();
            string folder = Models.NewFolder();

            Assert.True(new ExportToRst().Export(m.Manager.Umlmodel, true, folder));

            string index = File.ReadAllText(Path.Combine(folder, "index.rst"));
            Assert.Contains("D2Payload/Situation", index);
            string situation = File.ReadAllText(Path.Combine(folder, "D2Payload", "Situation", "Situation.rst"));
            Assert.Contains("Traffic situations.", situation);
            Assert.Contains("*Accident", situation);
            string accident = File.ReadAllText(Path.Combine(folder, "D2Payload", "Situation", "Accident", "Accident.rst"));
            Assert.Contains("*numberOfVehiclesInvolved", accident);
        }

        [Fact]
        public void WordExportOfAProfileWritesItsPackagesOnly()
        {
            Models m = Models.Load21();
            m.Class("Accident").attributes[0].generate = false;
            ExportToWord word = new ExportToWord();
            word.LoadConfig();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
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
            Assert.Contains("Word: paragraph [Table title] SeverityEnum", document);
            Assert.DoesNotContain("PayloadPublication", document);
            Assert.DoesNotContain("Classes of the package Common", document);
            Assert.DoesNotContain("Data types", document);
            Assert.False(m.Class("Accident").attributes[0].generate);
            Assert.True(m.Class("PayloadPublication").generate);
        }
    }
}
