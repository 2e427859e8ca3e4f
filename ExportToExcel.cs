/*
 * Writes a UML model into a new, visible Excel workbook through COM interop, with one worksheet
 * each for classes, attributes, associations, enumerations, enumeration literals and packages.
 * Export runs the whole job under the en-US culture and restores the caller's culture in a finally
 * block, even on early return or exception. Before each sheet is replaced, the previous sheet and
 * header range are released with releaseObject. The component list is sorted once and reused, so
 * the class, attribute and association sheets list classes in the same order. Excel is never
 * closed here, so the workbook stays open for the user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;
using System.Threading;
using System.Globalization;

namespace D2_Conversion
{
    class ExportToExcel
    {
        #region Public

        public bool Export(UmlModel model)
        {
            // Store the current culture, and change to en-US culture so we can parse numbers correctly
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // The finally below restores the culture on every exit, including the early return
            // when Excel cannot start.
            try
            {
            
                Excel.Application xlApp = null;
                Excel.Workbook xlWorkBook = null;
                Excel.Worksheet xlWorkSheet = null;
                object Missing = System.Reflection.Missing.Value;
                Excel.Range aRange;

                // Open Excel
                try
                {
                    // Starts an Excel instance. Any failure here shows a message and returns false
                    // before any workbook exists.
                    xlApp = new Excel.ApplicationClass();
                }
                catch (Exception)
                {
                    MessageBox.Show("Error while starting Excel. Make sure Excel is installed", "Start Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // Makes Excel visible, so the user watches the sheets fill and gets the finished
                // workbook on screen.
                xlApp.Visible = true;
                // The xlWBATWorksheet template creates a workbook holding a single worksheet,
                // which becomes the Classes sheet.
                xlWorkBook = xlApp.Workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);

                // Create classes worksheet
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);
                xlWorkSheet.Name = "Classes";

                // Cells are addressed as [row, column], both starting at 1; row 1 holds the
                // headers and data starts at row 2.
                xlWorkSheet.Cells[1, 1] = "Package name";
                xlWorkSheet.Cells[1, 2] = "Class name";
                xlWorkSheet.Cells[1, 3] = "Designation";
                xlWorkSheet.Cells[1, 4] = "Definition";
                xlWorkSheet.Cells[1, 5] = "Stereotype";
                xlWorkSheet.Cells[1, 6] = "Abstract";

                // Range a1:f1 spans the six headers. Setting ColumnWidth through it widens those
                // whole columns, not just row 1.
                aRange = xlWorkSheet.get_Range("a1", "f1");
                aRange.Font.Bold = true;
                aRange.Font.Size = 14;
                aRange.Cells.ColumnWidth = 30;

                // Insert all the data for each component
                int line = 2;
                // OfType keeps only values that are D2Component instances; any other entries in
                // d2Components are left out of all three class-based sheets.
                List<D2Component> components = new List<D2Component>(model.d2Components.Values.OfType<D2Component>());
                components.Sort(new D2ComponentNamePackageComparer());
                foreach (D2Component component in components)
                {
                    xlWorkSheet.Cells[line, 1] = component.package.name;
                    xlWorkSheet.Cells[line, 2] = component.name;
                    xlWorkSheet.Cells[line, 3] = ExportToWord.CreateDesignation(component.name, component.name);

                    xlWorkSheet.Cells[line, 4] = component.definition;

                    // Both tests run in turn. If a component passes both, the second write leaves
                    // "versionedIdentifiable"; if it passes neither, the column stays empty.
                    if (component is D2Identifiable)
                        xlWorkSheet.Cells[line, 5] = "identifiable";
                    if (component is D2VersionedIdentifiable)
                        xlWorkSheet.Cells[line, 5] = "versionedIdentifiable";

                    if (component.isAbstract)
                        xlWorkSheet.Cells[line, 6] = "yes";
                    else
                        xlWorkSheet.Cells[line, 6] = "no";

                    line++;
                }

                // Create attributes worksheet
                releaseObject(aRange);
                releaseObject(xlWorkSheet);
                // Called with all arguments missing, Excel inserts the new sheet before the active
                // one and activates it, so tabs end up in reverse order of creation, with Packages
                // first.
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(Missing, Missing, Missing, Missing);
                xlWorkSheet.Name = "Attributes";

                xlWorkSheet.Cells[1, 1] = "Class name";
                xlWorkSheet.Cells[1, 2] = "Attribute name";
                xlWorkSheet.Cells[1, 3] = "Designation";
                xlWorkSheet.Cells[1, 4] = "Definition";
                xlWorkSheet.Cells[1, 5] = "Multiplicity";
                xlWorkSheet.Cells[1, 6] = "Type";
                xlWorkSheet.Cells[1, 7] = "Origin";
                xlWorkSheet.Cells[1, 8] = "Original code";

                aRange = xlWorkSheet.get_Range("a1", "h1");
                aRange.Cells.ColumnWidth = 30;
                aRange.Font.Bold = true;
                aRange.Font.Size = 14;

                line = 2;
                foreach (D2Component component in components)
                {
                    // Sorts a copy, leaving the component's own attribute list in its original
                    // order.
                    List<D2Attribute> attributes= new List<D2Attribute>(component.attributes);
                    attributes.Sort(new D2AttributeComparer());
                    foreach (D2Attribute attribute in attributes)
                    {
                        xlWorkSheet.Cells[line, 1] = component.name;
                        xlWorkSheet.Cells[line, 2] = attribute.name;
                        xlWorkSheet.Cells[line, 3] = ExportToWord.CreateDesignation(attribute.name, attribute.name);
                        xlWorkSheet.Cells[line, 4] = attribute.definition;

                        // Multiplicity is written as lower..upper, for example lowerBound 0 with
                        // an unlimited upper bound gives "0..*", and bounds 1 and 1 give "1..1".
                        if (attribute.upperBoundUnlimited)
                            xlWorkSheet.Cells[line, 5] = attribute.lowerBound.ToString() + "..*";
                        else
                            xlWorkSheet.Cells[line, 5] = attribute.lowerBound.ToString() + ".." + attribute.upperBound.ToString();

                        // attribute.type is a key into model.d2Types; the cell shows the
                        // referenced type's name rather than the key.
                        D2Type type = model.d2Types [attribute.type];
                        xlWorkSheet.Cells[line, 6] = type.name;

                        // A null origin or original code leaves that cell blank instead of writing
                        // anything.
                        if (attribute.origin != null)
                            xlWorkSheet.Cells[line, 7] = attribute.origin;
                        if (attribute.originalCode != null)
                            xlWorkSheet.Cells[line, 8] = attribute.originalCode;

                        line++;
                    }
                }

                // Create association worksheet
                releaseObject(aRange);
                releaseObject(xlWorkSheet);
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(Missing, Missing, Missing, Missing);
                xlWorkSheet.Name = "Associations";

                xlWorkSheet.Cells[1, 1] = "Class name";
                xlWorkSheet.Cells[1, 2] = "Role name";
                xlWorkSheet.Cells[1, 3] = "Designation";
                xlWorkSheet.Cells[1, 4] = "Definition";
                xlWorkSheet.Cells[1, 5] = "Multiplicity";
                xlWorkSheet.Cells[1, 6] = "Target";

                aRange = xlWorkSheet.get_Range("a1", "f1");
                aRange.Cells.ColumnWidth = 30;
                aRange.Font.Bold = true;
                aRange.Font.Size = 14;

                line = 2;
                foreach (D2Component component in components)
                {
                    // Sorts a copy of the relations, so the component's own list keeps its order.
                    List<D2Relation> relations = new List<D2Relation>(component.relations);
                    relations.Sort(new D2RelationComparer());
                    foreach (D2Relation relation in relations)
                    {
                        xlWorkSheet.Cells[line, 1] = component.name;

                        // Relations without a role leave both the role and designation columns
                        // empty.
                        if (relation.role != null)
                        {
                            xlWorkSheet.Cells[line, 2] = relation.role;
                            xlWorkSheet.Cells[line, 3] = ExportToWord.CreateDesignation(relation.role, relation.role);
                        }

                        if (relation.definition != null)
                            xlWorkSheet.Cells[line, 4] = relation.definition;

                        if (relation.upperBoundUnlimited)
                            xlWorkSheet.Cells[line, 5] = relation.lowerBound.ToString() + "..*";
                        else
                            xlWorkSheet.Cells[line, 5] = relation.lowerBound.ToString() + ".." + relation.upperBound.ToString();

                        // relation.target is a key into model.d2Components, and the cell shows the
                        // target class name.
                        D2Class target = model.d2Components [relation.target];
                        xlWorkSheet.Cells[line, 6] = target.name;

                        line++;
                    }
                }

                // Create types worksheet
                releaseObject(aRange);
                releaseObject(xlWorkSheet);
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(Missing, Missing, Missing, Missing);
                xlWorkSheet.Name = "Enumerations";

                xlWorkSheet.Cells[1, 1] = "Enumeration name";
                xlWorkSheet.Cells[1, 2] = "Definition";

                aRange = xlWorkSheet.get_Range("a1", "b1");
                aRange.Cells.ColumnWidth = 30;
                aRange.Font.Bold = true;
                aRange.Font.Size = 14;

                // Insert all the data for each enumeration
                line = 2;
                // Gathers only the D2Enumeration entries among all model types. Other types are
                // skipped.
                List<D2Enumeration> enumeration_types= new List<D2Enumeration>();
                foreach (D2Type type in model.d2Types.Values)
                {
                    if (type is D2Enumeration)
                    {
                        enumeration_types.Add((D2Enumeration)type);
                    }
                }
                enumeration_types.Sort(new D2EnumNameComparer());
                foreach(D2Enumeration d2Enumeration in enumeration_types)
                {
                    // Add an Enumeration per line
                    xlWorkSheet.Cells[line, 1] = d2Enumeration.name;
                    if (d2Enumeration.definition != null)
                        xlWorkSheet.Cells[line, 2] = d2Enumeration.definition;

                    line++;
                }

                // Create literals worksheet
                releaseObject(aRange);
                releaseObject(xlWorkSheet);
                xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.Add(Missing, Missing, Missing, Missing);
                xlWorkSheet.Name = "Enumeration litterals";

                xlWorkSheet.Cells[1, 1] = "Enumeration name";
                xlWorkSheet.Cells[1, 2] = "Enumeration litteral";
                xlWorkSheet.Cells[1, 3] = "Designation";
                xlWorkSheet.Cells[1, 4] = "Definition";
                xlWorkSheet.Cells[1, 5] = "Origin";
                xlWorkSheet.Cells[1, 6] = "Original code";

                aRange = xlWorkSheet.get_Range("a1", "f1");
                aRange.Cells.ColumnWidth = 30;
                aRange.Font.Bold = true;
                aRange.Font.Size = 14;

                // Insert all the data for each enumeration literal
                line = 2;
                // The same enumeration list is built again for the literals sheet, and sorted the
                // same way, so both sheets follow one enumeration order.
                List<D2Enumeration> types = new List<D2Enumeration>();
                foreach (D2Type type in model.d2Types.Values)
                {
                    if (type is D2Enumeration)
                    {
                        types.Add((D2Enumeration)type);
                    }
                }

                types.Sort(new D2EnumNameComparer());
            
                foreach (D2Enumeration d2Enumeration in types)
                {
                    List<D2Litteral> litterals = d2Enumeration.d2Litteral;
                    // Unlike the copies above, this sorts the enumeration's own literal list in
                    // place, so the model keeps the sorted order after export.
                    litterals.Sort(new D2LitteralNameComparer());
                    foreach(D2Litteral d2Litteral in litterals)
                    {
                        xlWorkSheet.Cells[line, 1] = d2Enumeration.name;
                        xlWorkSheet.Cells[line, 2] = d2Litteral.name;
                        // A literal's designation is built from both the literal name and its
                        // enumeration name.
                        xlWorkSheet.Cells[line, 3] = ExportToWord.CreateDesignation(d2Litteral.name, d2Enumeration.name);
                        if (d2Litteral.definition != null)
                            xlWorkSheet.Cells[line, 4] = d2Litteral.definition;
                        if (d2Litteral.origin != null)
                            xlWorkSheet.Cells[line, 5] = d2Litteral.origin;
                        if (d2Litteral.originalCode != null)
                            xlWorkSheet.Cells[line, 6] = d2Litteral.originalCode;

                        line++;
                    }
                }

                // Create packages worksheet
                releaseObject(aRange);
                releaseObject(xlWorkSheet);
                xlWorkSheet = (Excel.Worksheet) xlWorkBook.Worksheets.Add(Missing, Missing, Missing, Missing);
                xlWorkSheet.Name = "Packages";

                xlWorkSheet.Cells[1, 1] = "Package name";
                xlWorkSheet.Cells[1, 2] = "Definition";

                aRange = xlWorkSheet.get_Range("a1", "b1");
                aRange.Cells.ColumnWidth = 30;
                aRange.Font.Bold = true;
                aRange.Font.Size = 14;

                line = 2;
                // Packages are copied before sorting, so model.packages is not reordered.
                List<D2Package> packages = new List<D2Package>(model.packages);
                packages.Sort(new D2PackageNameComparer());
                foreach (D2Package package in packages)
                {
                    xlWorkSheet.Cells[line, 1] = package.name;
                    // The definition is written even when null, unlike the optional columns on the
                    // other sheets.
                    xlWorkSheet.Cells[line, 2] = package.definition;
                    line++;

                }
            
                // Clean up memory
                releaseObject(aRange);
                releaseObject(xlWorkSheet);
                releaseObject(xlWorkBook);
                releaseObject(xlApp);

                return true;
            }
            finally
            {
                // Restore the current culture settings
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Releases one COM wrapper. Any exception from the release is swallowed, so cleanup of the
        /// remaining objects goes on.
        /// </summary>
        private void releaseObject(object obj)
        {
            try
            {
                // ReleaseComObject decrements the runtime-callable wrapper's reference count on
                // the COM object.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception )
            {
                obj = null;
            }
            finally
            {
                // Runs after every release attempt, successful or not, forcing a garbage
                // collection so released wrappers are collected promptly.
                GC.Collect();
            }
        }

        #endregion
    }
}
