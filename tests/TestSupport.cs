/*
 * Loads the XMI test models through a ConversionManager with the program's configuration,
 * recording message boxes instead of showing them. All loads share one static log, whose lines go
 * into the list of whichever model was loaded last. Test parallelization is off for the assembly,
 * so only one load at a time owns that list. Helpers find classes and types by name, write changed
 * copies of test files into fresh temporary folders, and answer modal forms opened during a job.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using D2_Conversion;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace D2Conversion.Tests
{
    /// <summary>
    /// records the messages instead of showing them
    /// </summary>
    public class RecordingDialogService : IDialogService
    {
        /// <summary>
        /// Each call adds one entry, written as "caption: text".
        /// </summary>
        public List<string> Messages = new List<string>();

        public void ShowMessageBox(string text, string caption, MessageBoxButtons button, MessageBoxIcon icon)
        {
            Messages.Add(caption + ": " + text);
        }
    }

    /// <summary>
    /// the test models loaded as the main window loads them, with the Config.xml of the program
    /// </summary>
    public class Models
    {
        public RecordingDialogService Dialogs = new RecordingDialogService();
        public List<string> LogLines = new List<string>();
        public ConversionManager Manager;

        // one log for the test run, as the program has one: its file can be opened once only
        public static readonly Logging Log;
        /// <summary>
        /// This points at the LogLines of the model loaded last, and the log handler adds every
        /// line to it.
        /// </summary>
        private static List<string> s_lines;

        static Models()
        {
            // Relative paths then resolve against the test output folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Log = new Logging("4");
            Log.LogChangedEvent += (sender, e) => s_lines.Add(e.LogText);
        }

        public static string DataFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        public static Models Load21()
        {
            return Load(DataFile("Model21.xml"), false);
        }

        public static Models Load11()
        {
            return Load(DataFile("Model11.xml"), true);
        }

        public static Models Load(string file, bool withNamespaces)
        {
            // The configuration is loaded with its own dialog recorder, not with m.Dialogs.
            return Load(file, withNamespaces, new ConfigurationManager(new RecordingDialogService()).Load());
        }

        public static Models Load(string file, bool withNamespaces, Configuration config)
        {
            Models m = new Models();
            m.Manager = new ConversionManager(config, m.Dialogs);
            // From here on, log text goes to this model's LogLines until the next Load.
            s_lines = m.LogLines;
            // The log is set before LoadModel so that lines written while loading are recorded
            // too.
            m.Manager.Log = Log;
            if (withNamespaces)
            {
                m.Manager.addNamespace("D2LogicalModel", "d2", "DATEXIISchema", "http://datex2.eu/schema/[modelBaseVersion]/[modelBaseVersion]_0");
            }
            m.Manager.XMIFile = file;
            m.Manager.LoadModel();
            return m;
        }

        public D2Component Class(string name)
        {
            // The first component with the name wins, and foreach casts each value to D2Class. A
            // name that is not found throws KeyNotFoundException.
            foreach (D2Class c in Manager.Umlmodel.d2Components.Values)
            {
                if (c.name == name) return (D2Component)c;
            }
            throw new KeyNotFoundException(name);
        }

        public D2Type Type(string name)
        {
            // The first type with the name is returned, and a name that is not found throws
            // KeyNotFoundException.
            foreach (D2Type t in Manager.Umlmodel.d2Types.Values)
            {
                if (t.name == name) return t;
            }
            throw new KeyNotFoundException(name);
        }

        // a copy of a test model changed by change
        public static string ChangedFile(string name, Action<XmlDocument> change)
        {
            XmlDocument xmi = new XmlDocument();
            xmi.Load(DataFile(name));
            change(xmi);
            // The copy keeps the file name but goes into a new folder, so the data file itself is
            // never changed.
            string file = Path.Combine(NewFolder(), name);
            xmi.Save(file);
            return file;
        }

        // the prefix xmi of the XMI 2.1 test model, for XPath
        public static XmlNamespaceManager Ns(XmlDocument xmi)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(xmi.NameTable);
            // This is the XMI 2.1 namespace URI that the test model's xmi prefix stands for.
            ns.AddNamespace("xmi", "http://schema.omg.org/spec/XMI/2.1");
            return ns;
        }

        // answers each message box that job shows with answer; returns their captions
        public static List<string> AnsweringMessageBoxes(DialogResult answer, Action job)
        {
            List<string> captions = new List<string>();
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                // A Windows Forms timer ticks on the UI thread only while a message loop runs, and
                // a modal dialog opened by job runs its own loop.
                timer.Tick += (sender, e) =>
                {
                    // ToList takes a copy first, because closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        captions.Add(box.Text);
                        // Setting DialogResult on a modal form ends its dialog with that value.
                        box.DialogResult = answer;
                    }
                };
                timer.Start();
                // The timer is disposed as soon as job returns, so no ticks follow.
                job();
            }
            return captions;
        }

        public static string NewFolder()
        {
            // The GUID in "N" format is 32 hex digits, so each call makes a new folder, and
            // nothing here removes it.
            string folder = Path.Combine(Path.GetTempPath(), "d2test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
