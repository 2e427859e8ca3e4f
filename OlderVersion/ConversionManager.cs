/*
 * Turns an XMI file into a schema in three stages. LoadModel parses the file into an UmlModel
 * through XMIParserManager. CheckModel runs a fixed series of rule checks on that model.
 * GenerateSchema runs the checks again and hands the model, namespace list and options to
 * SchemaGenerationManager. Progress from parsing, checking and generation is reported through one
 * event. Log and XMIFile must be set, and LoadModel called, before CheckModel or GenerateSchema,
 * because both use the parser and model that LoadModel creates.
 */
namespace D2_Conversion
{
  // Manager zum Start der Konvertierung
  using System;
  using System.Collections.Generic;

  public class ConversionManager
  {
    // Definition delegate
    public delegate void progressAction(object sender, RuleSetEventArgs e);

    // Definition RuleSetEventHandler
    public event progressAction RuleSetProgressBarChangedEvent;

    private XMIParserManager m_xmiParserManager;
    private RulesManager m_rulesManager;
    private SchemaGenerationManager m_schemaGenerationManager;
    private Logging m_log;

    private string m_XMIFile;
    private UmlModel m_Umlmodel;
    /// <summary>
    /// Progress counter: CheckModel reports step/max*100 after each check.
    /// </summary>
    private int step, max;
    /// <summary>
    /// Passed to the parser and the rules manager; in CheckModel, true makes any failed check stop
    /// the conversion.
    /// </summary>
    private bool holdOnError = false;
    /// <summary>
    /// Holds ns entries; GenerateSchema gives this same list object to the schema generator.
    /// </summary>
    private System.Collections.ArrayList m_nsList = new System.Collections.ArrayList();
    public bool showComments;
    /// <summary>
    /// Handed as the same list object to the RulesManager in CheckModel.
    /// </summary>
    public List<string> simpleTypes = new List<string>();
    private string m_targetPath;
    public bool selectionFeature;

    public string TargetPath
    {
      get { return this.m_targetPath; }
      set { this.m_targetPath = value; }
    }




    public System.Collections.ArrayList NsList
    {
      get { return this.m_nsList; }
      set { this.m_nsList = value; }
    }

    public bool HoldOnError
    {
      get { return this.holdOnError; }
      set { this.holdOnError = value; }
    }

    public ConversionManager()
    {
    }

    public UmlModel Umlmodel
    {
      get { return m_Umlmodel; }
      set { m_Umlmodel = value; }
    }

    public string XMIFile
    {
      get { return m_XMIFile; }
      set { m_XMIFile = value; }
    }

    public Logging Log
    {
      get { return m_log; }
      set { m_log = value; }
    }

    internal XMIParserManager XMIParserManager
    {
      get { return m_xmiParserManager; }
      set { m_xmiParserManager = value; }
    }

    internal RulesManager RulesManager
    {
      get { return m_rulesManager; }
      set { m_rulesManager = value; }
    }

    internal SchemaGenerationManager SchemaGenerationManager
    {
      get { return m_schemaGenerationManager; }
      set { m_schemaGenerationManager = value; }
    }

    /// <summary>
    /// Builds a new parser on each call and subscribes to its progress, so the loading percentage
    /// is forwarded directly. m_Umlmodel is assigned before the version test, so after an
    /// unsupported version it still holds the parsed model when the exception is thrown.
    /// </summary>
    public void LoadModel() // load and parse xmi file
    {
      step = 0;
      max = 8;
      this.m_xmiParserManager = new XMIParserManager();
      this.m_xmiParserManager.RuleSetProgressBarChangedEvent += new XMIParserManager.progressAction(m_xmiParserManager_ProgressBarChangedEvent);
      this.m_xmiParserManager.Log = m_log;
      this.m_xmiParserManager.HoldOnError = this.holdOnError;
      this.m_Umlmodel = this.m_xmiParserManager.LoadXMIData(this.m_XMIFile);

      // Used here only to set extensionLevel; CheckModel creates its own RulesManager.
      this.m_rulesManager = new RulesManager();
      this.m_Umlmodel.extensionLevel = this.m_rulesManager.CheckModelExtensionLevel(this.m_Umlmodel);

      // Only XMI version "1.1" is accepted; the error is logged first, so Log must be set.
      if (this.m_Umlmodel.XMIVersion != "1.1")
      {
        m_log.write("Unsupported XMI version!", logLevel.error);
        throw new Exception("Unsupported XMI version!");
      }
    }

    /// <summary>
    /// Forwards the parser's PercentLoad as the progress value.
    /// </summary>
    private void m_xmiParserManager_ProgressBarChangedEvent(object sender, RuleSetEventArgs e)
    {
      this.doProgress(e.PercentLoad, e.CurrState);
    }

    //CHECK Constrains
    public bool CheckModel()
    {
      // Every check runs even after an earlier one fails; failures only set checkError, which is
      // judged at the end. The exception is the last check, which stops at once.
      bool checkError = false;
      this.m_rulesManager = new RulesManager();
      this.m_rulesManager.HoldOnError = this.holdOnError;
      this.m_rulesManager.Log = m_log;
      this.m_rulesManager.simpleTypes = simpleTypes;
      this.m_log.write("start checking the constrains", logLevel.error);

      step = 0;
      // Equals the number of steps below, so the final report reaches 100. After the first step,
      // for example, (int)(1/19*100) = 5.
      max = 19;

      // check if all dependencies (links) have target

      bool check = this.m_xmiParserManager.checkDeadLinks();
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);


      // check if stereotypes exist
      check = this.m_xmiParserManager.checkConstraints();
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // read supported version
      this.m_rulesManager.CheckModelVersion(this.m_Umlmodel);
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // read Package-Definitions
      this.m_rulesManager.CheckPackageDefinitions(this.m_Umlmodel);
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check for if only predefined extensions are used
      check = this.m_rulesManager.CheckExtensions(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check if Attributes have allowed scope
      check = this.m_rulesManager.CheckAttributeScope(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check if d2OrderNumbers are valid
      check = this.m_rulesManager.CheckOrderNumbers(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check if Attribute types are valid
      check = this.m_rulesManager.CheckAttributeValidDataType(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check for attributes are of type Attribute
      check = this.m_rulesManager.CheckAttributeAttribute(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check for roles not being inline
      check = this.m_rulesManager.CheckRolesForDefinitions(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check for containment cycles
      check = this.m_rulesManager.checkCycles(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check for simple Datatype names
      check = this.m_rulesManager.CheckSimpleTypes(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);


      // check Naming-Conventions
      check = this.m_rulesManager.checkNamingConventions(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check Class-Definitions
      check = this.m_rulesManager.CheckClassDefinitions(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check Attribute-Definitions
      check = this.m_rulesManager.CheckAttributeDefinitions(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check Enum-Datatype-Definitions
      check = this.m_rulesManager.CheckEnumAndDatatypeDefinitions(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check Valid SchemaTypes
      check = this.m_rulesManager.CheckSchemaType(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // check target classes
      check = this.m_rulesManager.CheckTargetClass(this.m_Umlmodel);
      if (!check) checkError = true;
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // parse for packages and insert them in xsd:import on schema generation
      check = this.m_xmiParserManager.checkDiagramForPackages();
      if (!check)
      {
        this.m_log.write("checking of the constrains finished with errors and conversion will be stopped", logLevel.error);
        return false;
      }
      step++;
      doProgress((int)((float)step / (float)max * 100), state.None);

      // Without holdOnError, failed checks are only logged and true is returned. With holdOnError,
      // any failure returns false.
      if (!holdOnError)
      {
        if (checkError)
        {
          this.m_log.write("checking of the constrains finished with errors, but conversion continued", logLevel.error);
        }
        else
        {
          this.m_log.write("checking the constrains successful finished", logLevel.error);
        }
      }
      else
      {
        if (checkError)
        {
          this.m_log.write("checking of the constrains finished with errors and conversion will be stopped", logLevel.error);
          return false;
        }
        else
        {
          this.m_log.write("checking the constrains successful finished", logLevel.error);
        }
      }
      return true;
    }


    // Generate Schema
    public bool GenerateSchema()
    {
      // Checks run again on every generation, so progress restarts from 0 for the check phase.
      if (!CheckModel())
        return false;
      // Resets isGenerated flags so flags left by an earlier generation on the same model don't
      // carry over.
      ClearIsGenerated();

      this.m_log.write("Start generating schema.. ", logLevel.error);

      // A new generator is built per call and receives the current options, target path and
      // namespace list. Set them before calling.
      this.m_schemaGenerationManager = new SchemaGenerationManager();
      m_schemaGenerationManager.selectionFeature = this.selectionFeature;
      this.m_schemaGenerationManager.Log = m_log;
      this.m_schemaGenerationManager.RuleSetProgressBarChangedEvent += new SchemaGenerationManager.progressAction(m_schemaGenerationManager_ProgressBarChangedEvent);
      this.m_schemaGenerationManager.Umlmodel = this.m_Umlmodel;
      this.m_schemaGenerationManager.NsList = this.m_nsList;
      this.m_schemaGenerationManager.showComments = this.showComments;
      this.m_schemaGenerationManager.TargetPath = this.m_targetPath;
      this.m_schemaGenerationManager.GenerateSchema();

      return true;
    }


    // clear d2Type & d2Component to attribut!generate for model only
    private void ClearIsGenerated()
    {
      // Only isGenerated is reset here. The generate flags set by a selection stay as they are.
      foreach (D2Component component in m_Umlmodel.d2Components.Values)
      {
        component.isGenerated = false;
      }
      foreach (D2Type type in m_Umlmodel.d2Types.Values)
      {
        type.isGenerated = false;
      }
    }

    // clear all
    public void ClearGenerate()
    {
      // Turns off generate for every package and component and for the attributes and relations of
      // each component. d2Types are not touched. UpdateModelWithSelection can then switch chosen
      // items back on.
      foreach (D2Package package in m_Umlmodel.packages)
      {
        package.generate = false;
      }


      foreach (D2Component component in m_Umlmodel.d2Components.Values)
      {
        component.generate = false;
        foreach (D2Attribute attribute in component.attributes)
        {
          attribute.generate = false;
        }
        foreach (D2Relation relation in component.relations)
        {
          relation.generate = false;
        }
      }
    }

    private void m_schemaGenerationManager_ProgressBarChangedEvent(object sender, RuleSetEventArgs e)
    {
      // Forwards the generator's PercentConv, not PercentLoad.
      this.doProgress(e.PercentConv, e.CurrState);
    }

    private void doProgress(int percent, state flag)
    {
      // With no subscriber, progress is simply dropped.
      if (RuleSetProgressBarChangedEvent != null)
      {
        this.RuleSetProgressBarChangedEvent(this, new RuleSetEventArgs(percent, flag));
      }
    }

    /// <summary>
    /// The file name defaults to the namespace name; namespacename is left unset.
    /// </summary>
    public void addNamespace(string name, string pref)
    {
      ns nsn;
      nsn = new ns();
      nsn.name = name;
      nsn.prefix = pref;
      nsn.filename = name;
      this.m_nsList.Add(nsn);
    }

    /// <summary>
    /// Stores all four values as given; nothing checks for an existing entry with the same name.
    /// </summary>
    public void addNamespace(string name, string pref, string filename, string namespacename)
    {
      ns nsn; 
      nsn = new ns();
      nsn.name = name;
      nsn.prefix = pref;
      nsn.filename = filename;
      nsn.namespacename = namespacename;
      this.m_nsList.Add(nsn);
    }

    public void editNamespace(System.Array files)
    {

      ns nsn;
      ns newNsn;

      // Works only when the array has exactly as many entries as the list. Otherwise it does
      // nothing and gives no notice.
      if (this.m_nsList.Count == files.Length)
      {
        // Entries are matched by position, not by name. Element i overwrites the filename,
        // namespacename and prefix of list entry i, and name is kept.
        for(int i = 0; i < files.Length; i++)
        {
          nsn = (ns)files.GetValue(i);
          newNsn = (ns)this.m_nsList[i];
          newNsn.filename = nsn.filename;
          newNsn.namespacename = nsn.namespacename;
          newNsn.prefix = nsn.prefix;
          // The changed entry is stored back at its index, so the change holds whether ns is a
          // class or a struct.
          this.m_nsList[i] = newNsn;         
        }
      }
    }

    /// <summary>
    /// Returns a new ns[] with the list's entries in the same order. editNamespace expects this
    /// array back, of the same length, after the entries are edited.
    /// </summary>
    public System.Array getNamespaceFiles()
    {
      ns nsn;
      System.Array erg;
      erg = new ns[this.m_nsList.Count];
      for (int i = 0; i < this.m_nsList.Count; i++)
      {      
        nsn = (ns)this.m_nsList[i];
        erg.SetValue(nsn, i);
        
      }

      return erg;
    }

    public void resetFileNames()
    {
      ns nsn;
      
      // Sets each filename back to the name, the same default that addNamespace gives.
      for (int i = 0; i < this.m_nsList.Count; i++)
      {
        nsn = (ns)this.m_nsList[i];
        nsn.filename = nsn.name;
        this.m_nsList[i] = nsn;
      }
    }

    /// <summary>
    /// Linear search with an exact, case-sensitive string compare on name only. An empty list
    /// returns false.
    /// </summary>
    public bool checkNamespace(string pName)
    {
      ns nsn;
      for (int i = 0; i < this.m_nsList.Count; i++)
      {
        nsn = (ns)this.m_nsList[i];
        if (nsn.name == pName)
        {
          return true;
        }
      }
      return false;
    }


    public int getLengthNamespace()
    {
        return this.m_nsList.Count;
    }


    /// <summary>
    /// Diese Methode aktualisiert das Maßgebliche Model mit den neuen Ausesuchten Features.
    /// </summary>
    public void UpdateModelWithSelection(Selection selection)
    {
      // Copies generate flags from the selection into the model. Packages, components and
      // attributes are matched by name, relations by ID. A model item with no match in the
      // selection keeps its current flag. If names repeat, every match is updated, and for model
      // items the last match in the selection wins.
      foreach (D2Package tempPackage in selection.packages)
      {
        foreach (D2Package thePackage in this.m_Umlmodel.packages)
        {
          if (tempPackage.name == thePackage.name)
          {
            thePackage.generate = tempPackage.generate;
          }
        }
      }
      foreach (D2Component tempComponent in selection.d2Components)
      {
        foreach (D2Component theComponent in this.m_Umlmodel.d2Components.Values)
        {
          if (theComponent.name == tempComponent.name)
          {
            theComponent.generate = tempComponent.generate;
            // Attributes and relations are compared only inside components whose names already
            // matched.
            foreach (D2Attribute tempAttribute in tempComponent.attributes)
            {
              foreach (D2Attribute theAttribute in theComponent.attributes)
              {
                if (tempAttribute.name == theAttribute.name)
                {
                  theAttribute.generate = tempAttribute.generate;
                }
              }
            }
            foreach (D2Relation tempRelation in tempComponent.relations)
            {
              foreach (D2Relation theRelation in theComponent.relations)
              {
                if (tempRelation.ID == theRelation.ID)
                {
                  theRelation.generate = tempRelation.generate;
                }
              }
            }
          }
        }
      }
    }
  }
}
