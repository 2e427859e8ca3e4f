namespace D2_Conversion
{
    public class XMIParserManager
    {
        Logging m_log = null;
        XMI1_1Parser m_xmi1_1;

        public delegate void progressAction(object sender, RuleSetEventArgs e);

        public bool HoldOnError
        {
            get { return holdOnError; }
            set { holdOnError = value; }
        }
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
            m_xmi1_1 = new XMI1_1Parser();
            m_xmi1_1.RuleSetProgressBarChangedEvent += new XMI1_1Parser.progressAction(m_xmi1_1_ProgressBarChangedEvent);
            m_xmi1_1.HoldOnError = holdOnError;
            m_xmi1_1.Log = m_log;
            return m_xmi1_1.LoadXMIData(source);
        }
        /// <summary>
        /// ПРоверяет привязанности элементов
        /// </summary>
        public bool checkConstrains()
        {
            if (m_xmi1_1 != null)
                return m_xmi1_1.checkConstrains(m_xmi1_1.XDoc);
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
        private void m_xmi1_1_ProgressBarChangedEvent(object sender, RuleSetEventArgs e)
        {
            this.doProgress(e.PercentLoad, e.CurrState);
        }
    }
}
