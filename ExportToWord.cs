/*
 * Builds a Word data-dictionary document from a UML model for one configured profile, driving Word
 * through COM interop. LoadConfig must first fill the profiles list from Config.xml. Export then
 * picks a profile, marks which classes, attributes and relations to include, and restores the
 * model's own selection flags once ExportDocument returns or throws. ExportDocument writes, for
 * each package, a heading and three tables through the Add...Content methods. Those methods also
 * collect the enumerations and data types used by exported attributes into shared lists, which
 * become the closing sections. CreateDesignation turns camel-case names into readable designations
 * for every table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Xml;
using System.Collections;



namespace D2_Conversion
{
    /// <summary>
    /// Keeps state between calls: the profiles from LoadConfig, plus the selected profile and the
    /// collected type lists of the current Export, so two exports on one instance would share these
    /// lists.
    /// </summary>
    class ExportToWord
    {
        /// <summary>
        /// Passed by reference for every optional COM parameter left at Word's default.
        /// </summary>
        object oMissing = System.Reflection.Missing.Value;
        object oEndOfDoc = "\\endofdoc"; /* \endofdoc is a predefined bookmark */
        object oTrue = "True";
        object oFalse = "False";
        /// <summary>
        /// Prefix of the document title; ExportDocument casts it back to string and appends " - "
        /// and the profile name.
        /// </summary>
        object oName = "ANNEX";
        /// <summary>
        /// Style names handed to set_Style; the first styles package names, table captions and
        /// enumeration names, the second styles definitions.
        /// </summary>
        object oTableTitleStyle = "Table title";
        object oNormalStyle = "DATEXIINORMAL";
        object oNumber = Word.WdNumberType.wdNumberListNum;
        object oNumberAll = Word.WdNumberType.wdNumberAllNumbers;
        object oDirection = Word.WdCollapseDirection.wdCollapseEnd;
        object oDirectionStart = Word.WdCollapseDirection.wdCollapseStart;
        /// <summary>
        /// Break type given to InsertBreak at the document end, after each package and before the
        /// data types section.
        /// </summary>
        object oPageBreak = Word.WdBreakType.wdPageBreak;

        /// <summary>
        /// Filled by LoadConfig and keyed by profile name; Export looks the requested profile up
        /// here, so it is null until LoadConfig has read the file.
        /// </summary>
        public SortedList<string, Profile> profiles;

        private Word.BuildingBlock wordBuildingBlock;
        /// <summary>
        /// Set at the start of Export and read by SetGenerate, ExportDocument and AddDataTypeToList
        /// to skip the profile's excluded packages.
        /// </summary>
        private Profile oSelectedProfile;

        /// <summary>
        /// Data types and enumerations met while writing attribute rows, each kept once; both are
        /// cleared at the start of every Export and written after all packages.
        /// </summary>
        List<D2DataType> oDataTypes = new List<D2DataType>();
        List<D2Enumeration> oEnumerations = new List<D2Enumeration>();


        //exports the data dictionary of the packages of the given profile into a new Word document
        public bool Export(UmlModel model, string profileName)
        {
            // Throws KeyNotFoundException for an unknown profile name; this happens before any
            // flag is changed, so nothing needs restoring.
            oSelectedProfile = profiles[profileName];
            oDataTypes.Clear();
            oEnumerations.Clear();

            // the selection of the model is restored after the export
            HashSet<object> selected = new HashSet<object>();
            // Records every component, attribute and relation whose generate flag is set now,
            // because ExportDocument overwrites those flags to describe the profile.
            foreach (D2Component component in model.d2Components.Values.OfType<D2Component>())
            {
                if (component.generate) selected.Add(component);
                selected.UnionWith(component.attributes.FindAll(a => a.generate));
                selected.UnionWith(component.relations.FindAll(r => r.generate));
            }
            try
            {
                // The finally block runs whether the export returns true, returns false or throws,
                // so the user's selection survives a failed Word start or a COM error.
                return ExportDocument(model);
            }
            finally
            {
                // Each flag is rebuilt from set membership: anything absent from the snapshot ends
                // false, even if ExportDocument set it true.
                foreach (D2Component component in model.d2Components.Values.OfType<D2Component>())
                {
                    component.generate = selected.Contains(component);
                    component.attributes.ForEach(a => a.generate = selected.Contains(a));
                    component.relations.ForEach(r => r.generate = selected.Contains(r));
                }
            }
        }


        /// <summary>
        /// Returns false only when Word cannot be started; otherwise it fills a visible Word
        /// document, leaves it open without saving it, and returns true.
        /// </summary>
        private bool ExportDocument(UmlModel model)
        {
            Word.Application oWord;
            Word.Document oDoc;

            // the classes of the profile's packages and what they use are exported
            foreach (D2Class d2Class in model.d2Components.Values)
            {
                // Discards the previous selection: each class is selected exactly when its package
                // name is in the profile's Package list, and every value must cast to D2Class.
                d2Class.generate = oSelectedProfile.Package.Contains(d2Class.package.name);
            }
            // Must run after the reset above, because it extends the selection from those classes
            // to everything they reference.
            SetGenerate(model);

            try
            {
                // Starting Word through COM can fail, for example when Word is not installed; the
                // user is told and the export ends.
                oWord = new Word.ApplicationClass();
            }
            catch (Exception)
            {
                MessageBox.Show("Error while starting Word. Make sure Word is installed", "Start Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Word is shown before any content is written, so the user watches the document being
            // filled.
            oWord.Visible = true;
            oDoc = oWord.Documents.Add(ref oMissing, ref oMissing, ref oMissing, ref oMissing);
            AddParagraph(oDoc, (string)oName + " - " + oSelectedProfile.name, oTableTitleStyle);

            foreach (D2Package package in model.packages)
            {
                // Excluded packages get no section, even if classes in them were pulled in by
                // relations from other packages.
                if (oSelectedProfile.Exclude.Contains(package.name)) continue;

                List<D2Component> classes = GetClasses(package, model).FindAll(c => c.generate);
                // A package with no selected class is skipped entirely, including its page break.
                if (classes.Count == 0) continue;

                AddParagraph(oDoc, package.name, oTableTitleStyle);
                AddParagraph(oDoc, package.definition, oNormalStyle);

                AddParagraph(oDoc, "Classes of the package " + package.name, oTableTitleStyle);
                Word.Table oTable = AddTable(oDoc, new string[] { "Name", "Designation", "Definition", "Stereotype", "Abstract" });
                foreach (D2Component component in classes)
                {
                    AddClassContent(oTable, component);
                }

                AddParagraph(oDoc, "Attributes of the classes of the package " + package.name, oTableTitleStyle);
                oTable = AddTable(oDoc, new string[] { "Class", "Attribute", "Designation", "Definition", "Multiplicity", "Type" });
                // GetAttributes also sets each attribute's Component, which this filter and
                // AddAttributeContent read. The owning component must be selected too, because
                // attributes of unselected components keep whatever flag they had before.
                foreach (D2Attribute attribute in GetAttributes(package, model))
                {
                    if (attribute.generate && attribute.Component.generate) AddAttributeContent(oTable, attribute, model);
                }

                AddParagraph(oDoc, "Associations of the classes of the package " + package.name, oTableTitleStyle);
                oTable = AddTable(oDoc, new string[] { "Class", "Role", "Designation", "Definition", "Multiplicity", "Target" });
                // Only relations with a role name reach this table; GetRoles sets their Component
                // the same way.
                foreach (D2Relation relation in GetRoles(package, model))
                {
                    if (relation.generate && relation.Component.generate) AddAssociationContent(oTable, relation, model);
                }

                // The break goes at the end-of-document bookmark, so each package section after
                // this one starts on a new page.
                oDoc.Bookmarks.get_Item(ref oEndOfDoc).Range.InsertBreak(ref oPageBreak);
            }

            // AddAttributeContent collected these enumerations while filling the attribute tables
            // above, so only enumerations typing an exported attribute appear. Each gets its own
            // heading, definition and literal table.
            oEnumerations.Sort(new D2EnumNameComparer());
            foreach (D2Enumeration d2Enum in oEnumerations)
            {
                AddParagraph(oDoc, d2Enum.name, oTableTitleStyle);
                AddParagraph(oDoc, d2Enum.definition, oNormalStyle);
                Word.Table oTable = AddTable(oDoc, new string[] { "Literal", "Designation", "Definition" });
                AddEnumContent(oTable, d2Enum);
            }

            // Written only when some exported attribute used a data type from a non-excluded
            // package.
            if (oDataTypes.Count > 0)
            {
                oDataTypes.Sort(new D2DataTypeNameComparer());
                oDoc.Bookmarks.get_Item(ref oEndOfDoc).Range.InsertBreak(ref oPageBreak);
                AddParagraph(oDoc, "Data types", oTableTitleStyle);
                Word.Table oTable = AddTable(oDoc, new string[] { "Name", "Designation", "Definition" });
                foreach (D2DataType dataType in oDataTypes)
                {
                    Word.Row newRow = oTable.Rows.Add(ref oMissing);
                    oTable.Cell(newRow.Index, 1).Range.Text = dataType.name;
                    oTable.Cell(newRow.Index, 2).Range.Text = CreateDesignation(dataType.name, dataType.name);
                    oTable.Cell(newRow.Index, 3).Range.Text = dataType.definition;
                    // The first data row follows the bold header row and is made non-bold, as in
                    // the Add...Content methods.
                    if (newRow.Index == 2)
                    {
                        for (int i = 1; i <= 3; i++) oTable.Cell(newRow.Index, i).Range.Bold = 0;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Appends a paragraph at the end of the document and styles it; InsertParagraphAfter then
        /// adds an empty paragraph, so the next text or table does not merge into this one.
        /// </summary>
        private void AddParagraph(Word.Document oDoc, string text, object oStyle)
        {
            Word.Paragraph oPara = oDoc.Content.Paragraphs.Add(ref oMissing);
            oPara.Range.Text = text;
            oPara.Range.set_Style(ref oStyle);
            oPara.Range.InsertParagraphAfter();
        }


        //adds a table with a header row at the end of the document
        private Word.Table AddTable(Word.Document oDoc, string[] header)
        {
            // Anchoring at the end-of-document bookmark keeps tables and paragraphs in call order.
            // The table starts with only the header row, and the Add...Content methods append one
            // row per item.
            Word.Range wrdRng = oDoc.Bookmarks.get_Item(ref oEndOfDoc).Range;
            Word.Table oTable = oDoc.Tables.Add(wrdRng, 1, header.Length, ref oMissing, ref oMissing);
            for (int i = 0; i < header.Length; i++)
            {
                oTable.Cell(1, i + 1).Range.Text = header[i];
                oTable.Cell(1, i + 1).Range.Bold = 1;
            }
            return oTable;
        }


        //propagates generate = true from the components of packages not excluded by the selected profile
        private void SetGenerate(UmlModel model)
        {
            foreach (D2Package package in model.packages)
            {
                if (oSelectedProfile.Exclude.Contains(package.name)) continue;

                foreach (D2Component component in package.classes.OfType<D2Component>())
                {
                    SetGenerateOnComponent(model, component);
                }
            }
        }


        /// <summary>
        /// Marks all attributes and relations of a selected component, then selects each relation's
        /// target and recurses into it. An unselected component is left untouched, so the walk
        /// spreads only outward from classes already chosen.
        /// </summary>
        private void SetGenerateOnComponent(UmlModel model, D2Component component)
        {
            if (!component.generate) return;

            foreach (D2Attribute attribute in component.attributes)
            {
                attribute.generate = true;
            }

            foreach (D2Relation relation in component.relations)
            {
                relation.generate = true;
                // The target key must exist in d2Components and map to a D2Component, otherwise
                // the lookup or the cast throws.
                D2Component target = (D2Component)model.d2Components[relation.target];
                // Stopping at already selected targets ends the recursion on cycles. With A
                // related to B and B back to A, B is selected and walked once, and its relation
                // back to A stops there. A target in an excluded package is still selected.
                if (target.generate) continue;
                target.generate = true;
                SetGenerateOnComponent(model, target);
            }
        }


        /// <summary>
        /// Returns the package's D2Component classes sorted by D2ComponentNameComparer, dropping
        /// entries that List.Contains reports as already present.
        /// </summary>
        private List<D2Component> GetClasses(D2Package package, UmlModel model)
        {
            List<D2Component> classes = new List<D2Component>();

            foreach (D2Component component in package.classes.OfType<D2Component>())
            {
                if (!classes.Contains(component)) classes.Add(component);
            }

            classes.Sort(new D2ComponentNameComparer());

            return classes;
        }


        /// <summary>
        /// Collects relations with a non-empty role from all the package's components and sorts
        /// them with D2RelationNameComparer. It also sets each relation's Component, which
        /// AddAssociationContent needs for the class column.
        /// </summary>
        private List<D2Relation> GetRoles(D2Package package, UmlModel model)
        {
            List<D2Relation> roles = new List<D2Relation>();

            foreach (D2Component component in package.classes.OfType<D2Component>())
            {
                foreach (D2Relation relation in component.relations)
                {
                    if (relation.role != "" && relation.role != null)
                    {
                        relation.Component = component;
                        roles.Add(relation);
                    }
                }
            }

            roles.Sort(new D2RelationNameComparer());

            return roles;
        }


        /// <summary>
        /// Collects each attribute of the package's components once, records its owner in
        /// Component, and sorts with D2AttributeNameComparer. If one attribute object belongs to
        /// two components, the first component keeps it.
        /// </summary>
        private List<D2Attribute> GetAttributes(D2Package package, UmlModel model)
        {
            List<D2Attribute> attr = new List<D2Attribute>();

            foreach (D2Component component in package.classes.OfType<D2Component>())
            {
                foreach (D2Attribute attribute in component.attributes)
                {
                    if (!attr.Contains(attribute))
                    {
                        attribute.Component = component;
                        attr.Add(attribute);
                    }
                }
            }

            attr.Sort(new D2AttributeNameComparer());

            return attr;
        }


        /// <summary>
        /// Appends one class row with name, designation, definition, stereotype and abstract flag.
        /// </summary>
        private void AddClassContent(Word.Table oTable, D2Component d2comp)
        {
            Word.Row newRow = oTable.Rows.Add(ref oMissing);

            oTable.Cell(newRow.Index, 1).Range.Text = d2comp.name;
            oTable.Cell(newRow.Index, 2).Range.Text = CreateDesignation(d2comp.name, d2comp.name);
            oTable.Cell(newRow.Index, 3).Range.Text = d2comp.definition;
            if (d2comp is D2Identifiable) oTable.Cell(newRow.Index, 4).Range.Text = "identifiable";
            // Checked after D2Identifiable, so an object matching both types ends up with
            // "versionedIdentifiable"; one matching neither leaves the cell empty.
            if (d2comp is D2VersionedIdentifiable) oTable.Cell(newRow.Index, 4).Range.Text = "versionedIdentifiable";
            if (d2comp.isAbstract) oTable.Cell(newRow.Index, 5).Range.Text = "yes";
            else oTable.Cell(newRow.Index, 5).Range.Text = "no";
            
            // Keeps each row on a single page.
            newRow.AllowBreakAcrossPages = 0;

            // A row added by Rows.Add takes the formatting of the row before it, so the first data
            // row inherits the bold header. Resetting it here also resets every later row, which
            // copies this one.
            if (newRow.Index == 2)
            {
                Microsoft.Office.Interop.Word.Range firstCell = oTable.Cell(newRow.Index, 1).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 2).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 3).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 4).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 5).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                firstCell.Bold = 0;
            }               
        }


        /// <summary>
        /// Writes one row per literal after sorting the literals with D2LitteralNameComparer.
        /// </summary>
        private void AddEnumContent(Word.Table oTable, D2Enumeration d2Enum)
        {
            List<D2Litteral> litterals = d2Enum.d2Litteral;
            litterals.Sort(new D2LitteralNameComparer());

            foreach (D2Litteral d2litteral in litterals)
            {
                Word.Row newRow = oTable.Rows.Add(ref oMissing);

                oTable.Cell(newRow.Index, 1).Range.Text = d2litteral.name;
                // The enumeration's name is the source, so literals of the enumeration named
                // "CountryEnum" keep their own name as designation.
                oTable.Cell(newRow.Index, 2).Range.Text = CreateDesignation(d2litteral.name, d2Enum.name);
                oTable.Cell(newRow.Index, 3).Range.Text = d2litteral.definition;

                newRow.AllowBreakAcrossPages = 0;

                // Same first-row reset as in AddClassContent.
                if (newRow.Index == 2)
                {
                    Microsoft.Office.Interop.Word.Range firstCell = oTable.Cell(newRow.Index, 1).Range;
                    firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    firstCell.Bold = 0;
                    firstCell = oTable.Cell(newRow.Index, 2).Range;
                    firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    firstCell.Bold = 0;
                    firstCell = oTable.Cell(newRow.Index, 3).Range;
                    firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                    firstCell.Bold = 0;
                }               
            }            
        }


        /// <summary>
        /// Looks up the attribute's type, records it as a used data type or enumeration, then
        /// writes the row. d2attr.Component must already have been set by GetAttributes.
        /// </summary>
        private void AddAttributeContent(Word.Table oTable, D2Attribute d2attr, UmlModel model)
        {
            // Throws KeyNotFoundException if the attribute's type key is not in d2Types.
            D2Type attrType = model.d2Types[d2attr.type];
            
            if(attrType is D2DataType)
                AddDataTypeToList((D2DataType)attrType);
            else if (attrType is D2Enumeration)
                AddEnumToList((D2Enumeration)attrType); 

            Word.Row newRow = oTable.Rows.Add(ref oMissing);

            // The first data row always shows the class name. From the third row on, the name is
            // blanked when it already appears in column 1 above, so each class name is shown once.
            if (newRow.Index > 2)
            {
                if (CheckComponentInTable(oTable, d2attr.Component.name, newRow))
                {
                    oTable.Cell(newRow.Index, 1).Range.Text = "";
                }
                else
                {
                    oTable.Cell(newRow.Index, 1).Range.Text = d2attr.Component.name;
                }
            }
            else
            {
                oTable.Cell(newRow.Index, 1).Range.Text = d2attr.Component.name;
            }
            oTable.Cell(newRow.Index, 2).Range.Text = d2attr.name;
            oTable.Cell(newRow.Index, 3).Range.Text = CreateDesignation(d2attr.name, d2attr.Component.name);
            oTable.Cell(newRow.Index, 4).Range.Text = d2attr.definition;
            // Multiplicity is written as lower..upper: a lower bound of 0 with an unlimited upper
            // bound gives "0..*", and bounds 1 and 1 give "1..1".
            if (d2attr.upperBoundUnlimited)
                oTable.Cell(newRow.Index, 5).Range.Text = d2attr.lowerBound.ToString() + "..*";
            else
                oTable.Cell(newRow.Index, 5).Range.Text = d2attr.lowerBound.ToString() + ".." + d2attr.upperBound.ToString();
            D2Type d2Type = model.d2Types[d2attr.type];
            oTable.Cell(newRow.Index, 6).Range.Text = d2Type.name;
            newRow.AllowBreakAcrossPages = 0;

            if (newRow.Index == 2)
            {
                Microsoft.Office.Interop.Word.Range firstCell = oTable.Cell(newRow.Index, 1).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 2).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 3).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 4).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 5).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 6).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
            }
            
        }


        /// <summary>
        /// Scans column 1 upward from the given row down to row 2 and returns true at the first
        /// cell equal to the component name. Word ends each cell's text with "\r\a", hence the two
        /// trims before comparing. Repeated names are blanked, so only the first row of each class
        /// holds the name, and that row is still found.
        /// </summary>
        private bool CheckComponentInTable(Word.Table oTable, string component, Word.Row row)
        {
            string s;
            for (int i = row.Index; i > 1; i--)
            {
                s = oTable.Cell(i, 1).Range.Text;
                s = s.TrimEnd('\a');
                s = s.TrimEnd('\r');
                if(s == component)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Writes one association row: owning class (blanked as for attributes), role, designation,
        /// definition, multiplicity, and the target class name looked up in d2Components.
        /// </summary>
        private void AddAssociationContent(Word.Table oTable, D2Relation d2assoc, UmlModel model)
        {
            Word.Row newRow = oTable.Rows.Add(ref oMissing);

            if (newRow.Index > 2)
            {
                if (CheckComponentInTable(oTable, d2assoc.Component.name, newRow))
                {
                    oTable.Cell(newRow.Index, 1).Range.Text = "";
                }
                else
                {
                    oTable.Cell(newRow.Index, 1).Range.Text = d2assoc.Component.name;
                }
            }
            else
            {
                oTable.Cell(newRow.Index, 1).Range.Text = d2assoc.Component.name;
            }
            oTable.Cell(newRow.Index, 2).Range.Text = d2assoc.role;
            oTable.Cell(newRow.Index, 3).Range.Text = CreateDesignation(d2assoc.role, d2assoc.Component.name);
            oTable.Cell(newRow.Index, 4).Range.Text = d2assoc.definition;
            if (d2assoc.upperBoundUnlimited)
                oTable.Cell(newRow.Index, 5).Range.Text = d2assoc.lowerBound.ToString() + "..*";
            else
                oTable.Cell(newRow.Index, 5).Range.Text = d2assoc.lowerBound.ToString() + ".." + d2assoc.upperBound.ToString();

            D2Class d2Comp = model.d2Components[d2assoc.target];
            oTable.Cell(newRow.Index, 6).Range.Text = d2Comp.name;
            newRow.AllowBreakAcrossPages = 0;

            if (newRow.Index == 2)
            {
                Microsoft.Office.Interop.Word.Range firstCell = oTable.Cell(newRow.Index, 1).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 2).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 3).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 4).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 5).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphCenter;
                firstCell.Bold = 0;
                firstCell = oTable.Cell(newRow.Index, 6).Range;
                firstCell.ParagraphFormat.Alignment = Word.WdParagraphAlignment.wdAlignParagraphLeft;
                firstCell.Bold = 0;
            }

        }

        /// <summary>
        /// Turns a camel-case name into a sentence-style designation: the first letter is
        /// upper-cased, and each later capital becomes a space plus its lower-case form. For
        /// example, "trafficStatus" becomes "Traffic status". A list of replacements then restores
        /// acronyms and hyphenated words. Input is returned unchanged when source is "CountryEnum".
        /// </summary>
        public static string CreateDesignation(string input, string source)
        { 
            if(source == "CountryEnum")
            {
                return input;
            }
            else
            {
                StringBuilder newText = new StringBuilder();
                for (int i = 0; i < input.Length; i++)
                {
                    char letter = input[i];
                    bool space = false;

                    if (i > 0)
                    {
                        // Every capital after the first is split, so a run of capitals splits
                        // letter by letter; "TPEG" at the start becomes "T p e g", which the
                        // replacements below join again.
                        if (char.IsUpper(letter) && !space)
                        {
                            newText.Append(' ');
                            letter = char.ToLower(letter);
                            space = true;
                        }
                        else
                        {
                            space = false;
                        }
                    }
                    else
                    {
                        // Only index 0 is upper-cased; an empty input yields an empty string.
                        letter = char.ToUpper(letter);
                    }
                    newText.Append(letter);
                }

                // Replacements run in order on the whole text. Many include a space, so they match
                // only at the word breaks made above; for example, "vmsStatus" gives "Vms status"
                // and then "VMS status".
                newText.Replace("Alert c ", "ALERT-C ");
                newText.Replace("T p e g ", "TPEG ");
                newText.Replace("Tpeg ", "TPEG ");
                newText.Replace("alert c ", "ALERT-C ");
                newText.Replace("Vms ", "VMS ");
                newText.Replace("vms ", "VMS ");
                newText.Replace(" vms", " VMS");
                newText.Replace("Url ", "URL ");
                newText.Replace("url ", "URL ");
                newText.Replace("Undg ", "UNDG ");
                newText.Replace("De icing ", "De-icing ");
                newText.Replace("Jackknifed ", "Jack-knifed ");
                newText.Replace(" vip", " VIP");
                newText.Replace(" uturns", " U-turns");
                // These patterns have no space, so they also match inside longer words.
                newText.Replace("Lpg", "LPG");
                newText.Replace("Rss", "RSS");
                newText.Replace("Iata ", "IATA ");
                newText.Replace(" icao", " ICAO");
                newText.Replace("Imo ", "IMO ");
                newText.Replace(" imdg", " IMDG");
                newText.Replace(" t v ", " TV ");
                newText.Replace(" pdf", " PDF");
                newText.Replace("Html", "HTML");
                newText.Replace(" ilc ", " ILC ");
                // Only a designation that is exactly "Adr" is changed.
                if (newText.ToString() == "Adr") newText.Replace("Adr", "ADR");

                return newText.ToString();
            }
        }


        /// <summary>
        /// Adds a data type once, and only when its package is not excluded by the selected
        /// profile.
        /// </summary>
        private void AddDataTypeToList(D2DataType dataType)
        {
            Boolean has = oDataTypes.Contains(dataType);
            if (!has)
            {                
                if(!oSelectedProfile.Exclude.Contains(dataType.package.name))
                    oDataTypes.Add(dataType);
            }
        }


        /// <summary>
        /// Adds each enumeration once, with no package check.
        /// </summary>
        private void AddEnumToList(D2Enumeration oEnum)
        {
            if (!oEnumerations.Contains(oEnum))
            {
                oEnumerations.Add(oEnum);
            }

        }




        //Loading the config file to get profiles 
        public void LoadConfig()
        {
            // Reads Config.xml from the application's base directory; if loading fails, the user
            // is told and profiles keeps its previous value.
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml"));

            }
            catch
            {
                MessageBox.Show("The configuration file for this Application could not be read!", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            try
            {
                // Replaces any earlier profile list; an error after this point leaves a partly
                // filled list.
                profiles = new SortedList<string, Profile>();

                // The first pass creates one Profile per Profile element, keyed by its name
                // attribute. A duplicate name makes SortedList.Add throw, and so does a missing
                // attribute; both end in the error box below.
                XmlNodeList nodeProfileList = xmlDoc.SelectNodes("Config/ExportWord/Profile");
                // Returning here leaves an empty list, so any later Export fails its profile
                // lookup.
                if (nodeProfileList.Count == 0)  //No profiles found
                {
                    return;
                }

                XmlElement element;
                for (int i = 0; i < nodeProfileList.Count; i++)
                {
                    element = (XmlElement)nodeProfileList.Item(i);
                    Profile profile = new Profile();
                    profile.name = element.Attributes.GetNamedItem("name").Value;
                    profiles.Add(profile.name, profile);
                }

                // The second pass appends each Package element's text to the profile named by its
                // parent element.
                nodeProfileList = xmlDoc.SelectNodes("Config/ExportWord/Profile/Package");
                // Returning here also skips the Exclude lists, even if the file has some.
                if (nodeProfileList.Count == 0)  //No packages found
                {
                    return;
                }
                Profile currentProfile = null;
                                
                for (int i = 0; i < nodeProfileList.Count; i++)
                {
                    element = (XmlElement)nodeProfileList.Item(i);
                    currentProfile = profiles[element.ParentNode.Attributes.GetNamedItem("name").Value];
                    currentProfile.Package.Add(element.InnerText);

                }

                // The third pass attaches Exclude/Package entries to the grandparent Profile
                // element.
                nodeProfileList = xmlDoc.SelectNodes("Config/ExportWord/Profile/Exclude/Package");
                if (nodeProfileList.Count == 0)  //No packages found
                {
                    return;
                }

                for (int i = 0; i < nodeProfileList.Count; i++)
                {
                    element = (XmlElement)nodeProfileList.Item(i);
                    //extract the profile
                    currentProfile = profiles[element.ParentNode.ParentNode.Attributes.GetNamedItem("name").Value];
                    //add package to the excluded packages
                    currentProfile.Exclude.Add(element.InnerText);
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show("Error while loading configuration for word export", "Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            xmlDoc = null;
            return;
        }
    }
}
