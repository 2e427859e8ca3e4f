/*
 * Loads an XMI file, detects whether it is version 1.1 or 2.1 from its root element, and hands it
 * to the matching parser, which returns the UmlModel. The logger and the hold-on-error flag are
 * passed to that parser. The parser's progress events are re-raised from this manager. The check
 * methods run only against the XMI 1.1 parser kept from the last load. Log must be set before
 * loading, since the error paths write to it.
 */
using System.Windows.Forms;
using System.Xml;

namespace D2_Conversion
{
    public class XMIParserManager
    {
        Logging m_log = null;
        /// <summary>
        /// Set to null at the start of each load and filled only for XMI 1.1 files, so after a 2.1
        /// or failed load every check returns true.
        /// </summary>
        XMI1_1Parser m_xmi1_1;
        IDialogService dialogService;

        public XMIParserManager(IDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public delegate void progressAction(object sender, RuleSetEventArgs e);

        public bool HoldOnError
        {
            get { return holdOnError; }
            set { holdOnError = value; }
        }
        /// <summary>
        /// Copied into the parser that LoadXMIData creates, so changing it afterwards does not
        /// reach a parser that already exists.
        /// </summary>
        bool holdOnError = false;

        public event progressAction RuleSetProgressBarChangedEvent;
        /// <summary>
        /// Логгер 
        /// </summary>
        public Logging Log
        {
            get { return m_log; }
            set { m_log = value; }
        }

        /// <summary>
        /// Загружает данные из XMI файла
        /// </summary>
        /// <param name="source">Локальный путь к файлу</param>
        /// <returns>модель в внутреннем формате</returns>
        public UmlModel LoadXMIData(string source)
        {
            XmlDocument xDoc = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched during
            // Load.
            xDoc.XmlResolver = null;
            XMIVersion version = XMIVersion.Unknown;
            m_xmi1_1 = null;
            try
            {
                xDoc.Load(source);
                // Version 1.1 is read from the unprefixed xmi.version attribute and 2.1 from the
                // version attribute in the XMI 2.1 namespace. Any other value leaves the version
                // Unknown.
                if (xDoc.DocumentElement.GetAttribute("xmi.version") == "1.1")
                    version = XMIVersion.XMI1_1;
                else if (xDoc.DocumentElement.GetAttribute("version", "http://schema.omg.org/spec/XMI/2.1") == "2.1")
                    version = XMIVersion.XMI2_1;
            }
            catch (XmlException e)
            {
                // Only malformed XML is handled here. A missing or unreadable file throws a
                // non-XML exception that reaches the caller.
                m_log.write("Error while loading the XMI file '" + source + "'. " + e.Message, logLevel.Error);
                dialogService.ShowMessageBox("Error while loading the XMI file. Conversion cancelled", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            if (version == XMIVersion.XMI2_1)
            {
                // The 2.1 parser reuses the loaded document and is not stored, so the check
                // methods skip it.
                XMI2_1Parser xmi2_1 = new XMI2_1Parser(dialogService);
                xmi2_1.RuleSetProgressBarChangedEvent += new XMIParser.progressAction(m_xmi1_1_ProgressBarChangedEvent);
                xmi2_1.XDoc = xDoc;
                xmi2_1.HoldOnError = holdOnError;
                xmi2_1.Log = m_log;
                return xmi2_1.LoadXMIData();
            }
            if (version != XMIVersion.XMI1_1)
            {
                m_log.write("Unsupported XMI version in '" + source + "'. Supported are XMI 1.1 and XMI 2.1", logLevel.Error);
                dialogService.ShowMessageBox("The selected file is not an XMI 1.1 or XMI 2.1 export.\nConversion will be stopped!", "Unsupported XMI version", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
            // The 1.1 parser is given the path and reads the file again itself rather than using
            // xDoc.
            m_xmi1_1 = new XMI1_1Parser();
            m_xmi1_1.RuleSetProgressBarChangedEvent += new XMI1_1Parser.progressAction(m_xmi1_1_ProgressBarChangedEvent);
            m_xmi1_1.HoldOnError = holdOnError;
            m_xmi1_1.Log = m_log;
            return m_xmi1_1.LoadXMIData(source);
        }
        /// <summary>
        /// ПРоверяет привязанности элементов
        /// </summary>
        public bool checkConstraints()
        {
            if (m_xmi1_1 != null)
                return m_xmi1_1.checkConstraints(m_xmi1_1.XDoc);
            return true;
        }
        /// <summary>
        /// Проверяет наличие мертвых линков
        /// </summary>
        public bool checkDeadLinks()
        {
            if (m_xmi1_1 != null)
                return m_xmi1_1.checkDeadLinks(m_xmi1_1.XDoc);
            return true;
        }

        public bool checkDiagramForPackages()
        {
            if (m_xmi1_1 != null)
                return m_xmi1_1.checkDiagramForPackages(m_xmi1_1.XDoc);
            return true;
        }
        #region ProgressBar
        private void doProgress(int percent, state flag)
        {
            if (RuleSetProgressBarChangedEvent != null)
                this.RuleSetProgressBarChangedEvent(this, new RuleSetEventArgs(percent, flag));
        }
        #endregion
        /// <summary>
        /// Re-raises parser progress with the same percent and state, but with this manager as the
        /// sender.
        /// </summary>
        private void m_xmi1_1_ProgressBarChangedEvent(object sender, RuleSetEventArgs e)
        {
            this.doProgress(e.PercentLoad, e.CurrState);
        }
    }
}
