namespace D2_Conversion
{
    /// <summary>
    /// Unset fields default to false and null, so check before reading text.
    /// </summary>
    class RuleResult
    {
        public bool Status;
        public string StatusDescription;
        
        public string Level;
    }
    // End of the class
}
// End of the namespace.
