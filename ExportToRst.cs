/*
 * Writes a package tree as reStructuredText files under a chosen folder, with one folder and one
 * file per package and per class. It also writes an index.rst whose toctree lists every file
 * written. Export opens the index and walks the packages depth first from the root. Each package
 * or class appends its own index entry before writing its file, so the entries follow the walk
 * order. The shared index writer must be open before any ExportPackage or ExportClass call.
 */
using System.IO;
using System.Linq;
using System.Threading;

namespace D2_Conversion
{
    public class ExportToRst
    {
        private string m_path;
        private const string STRONG = "**";
        /// <summary>
        /// Open only during Export; every AddIndexItem call writes to it.
        /// </summary>
        private StreamWriter m_indexFile;

        public bool Export(UmlModel model, bool wholeModel, string path)
        {
            //let rst able to read floating numbers
            System.Globalization.CultureInfo oci = Thread.CurrentThread.CurrentCulture;
            // With en-US, numbers written during the export use a dot as the decimal separator;
            // the previous culture is restored in the finally block.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

            m_path = path;
            try
            {
                CreateIndex();

                ExportPackage(model.rootPackage, "");
            }
            finally
            {
                if (m_indexFile != null)
                    m_indexFile.Close();

                //restore culture
                Thread.CurrentThread.CurrentCulture = oci;
            }
                       
            // Reached only when no exception was thrown; failures propagate after the index is
            // closed.
            return true;
        }

        private void CreateIndex()
        {
            string file = "index.rst";
            m_indexFile = new StreamWriter(Path.Combine(m_path, file));

            // Entries are indented three spaces so that they belong to this toctree directive.
            m_indexFile.WriteLine(".. toctree::");
            m_indexFile.WriteLine("   :maxdepth: 3");
            m_indexFile.WriteLine();
        }

        private void AddIndexItem(string index)
        {
            m_indexFile.WriteLine("   " + index);
        }

        private void AddIndexItem(D2Package package, string path)
        {
            // Uses forward slashes because toctree entries are document paths. For example, parent
            // path A and package B give A/B/B, which is the file B.rst inside folder A/B, named
            // without its extension.
            string p = Path.Combine(path, package.name).Replace("\\","/");
            AddIndexItem(p + "/" + package.name);
        }

        private void AddIndexItem(D2Component d2Component, string path)
        {
            // The path already ends in the class folder, so parent A/B/C and class C give A/B/C/C.
            string p = path.Replace("\\", "/");
            AddIndexItem(p + "/" + d2Component.name);
        }
        
        private bool ExportPackage(D2Package package, string parentPath)
        {
            string file = package.name + ".rst";
            string path;
            // The root call passes an empty parent path, which places the root package directly in
            // m_path.
            if (parentPath != "")
                path = Path.Combine(m_path, parentPath, package.name);
            else
                path = Path.Combine(m_path, package.name);

            DirectoryInfo info = new DirectoryInfo(path);
            if(!info.Exists)
            {
                info.Create();
            }

            AddIndexItem(package, parentPath);

            using (StreamWriter file2 = new StreamWriter(Path.Combine(path, file)))
            {
                AddPackageLabel(file2, package);
                AddHeading(file2, package.name);
                file2.WriteLine(STRONG + "Definition" + STRONG);

                file2.WriteLine(package.definition);

                if (package.packages.Count > 0)
                {
                    package.packages.Sort(new D2PackageNameComparer());
                    AddSubHeading(file2, "Packages");
                    foreach (D2Package p in package.packages)
                    {
                        file2.WriteLine("* " + GetPackageReference(p));
                        // The recursion adds the child's folders and index entries before this
                        // file lists its classes.
                        ExportPackage(p, Path.Combine(parentPath, package.name));
                    }
                }

                if (package.classes.Count > 0)
                {
                    AddSubHeading(file2, "Classes");
                    // Only D2Component entries are exported, but the heading is written whenever
                    // the list is non-empty.
                    foreach (D2Component c in package.classes.OfType<D2Component>())
                    {
                        file2.WriteLine("* " + c.name);
                        ExportClass(c, Path.Combine(parentPath, package.name, c.name));
                    }
                }
            }

            return true;
        }

        private bool ExportClass(D2Component d2Component, string parentPath)
        {
            string file = d2Component.name + ".rst";
            string path;
            if (parentPath != "")
                path = Path.Combine(m_path, parentPath);
            else
                path = m_path;

            DirectoryInfo info = new DirectoryInfo(path);
            if (!info.Exists)
            {
                info.Create();
            }

            AddIndexItem(d2Component, parentPath);

            using (StreamWriter file2 = new StreamWriter(Path.Combine(path, file)))
            {
                AddLabel(file2, d2Component.name);
                AddHeading(file2, d2Component.name);
                file2.WriteLine(STRONG + "Definition" + STRONG);
                file2.WriteLine(d2Component.definition);

                if (d2Component.attributes.Count > 0)
                {
                    // Sorted in place like the packages; relations keep their model order.
                    d2Component.attributes.Sort(new D2AttributeNameComparer());
                    AddSubHeading(file2, "Attributes");
                    foreach (D2Attribute a in d2Component.attributes)
                    {
                        file2.WriteLine("* " + a.name);
                    }
                }

                if (d2Component.relations.Count > 0)
                {
                    AddSubHeading(file2, "Associations");
                    foreach (D2Relation r in d2Component.relations)
                    {
                        // Relations with no role name are left out of the list.
                        if(!string.IsNullOrEmpty(r.role))
                            file2.WriteLine("* " + r.role);
                    }
                }

            }
            return true;
        }

        private string GetPackageReference(D2Package package)
        {
            // Points to the label that AddPackageLabel writes in that package's file, since both
            // use the same full name.
            return ":ref:`" + BuildPackageName(package) + "`";
        }

        private void AddPackageLabel(StreamWriter file, D2Package package)
        {
            file.WriteLine(".. _" + BuildPackageName(package) + ":");
        }

        private void AddLabel(StreamWriter file, string label)
        {
            file.WriteLine(".. _" + label + ":");
        }

        private void AddHeading(StreamWriter file, string heading)
        {
            // The overline and underline match the title length, as reStructuredText requires; for
            // example, a four-letter title gets "====".
            string s = new string('=',heading.Length);
            file.WriteLine();
            file.WriteLine(s);
            file.WriteLine(heading);
            file.WriteLine(s);
            file.WriteLine();
        }

        private void AddSubHeading(StreamWriter file, string heading)
        {
            string s = new string('-', heading.Length);
            file.WriteLine();
            file.WriteLine(s);
            file.WriteLine(heading);
            file.WriteLine(s);
            file.WriteLine();
        }

        /// <summary>
        /// Joins names from the root down with slashes; root R with child A and grandchild B gives
        /// R/A/B.
        /// </summary>
        private string BuildPackageName(D2Package d2package)
        {
            string fullPackageName = "";
            if (d2package.parent != null)
            {
                fullPackageName = BuildPackageName(d2package.parent);
                fullPackageName = fullPackageName + "/" + d2package.name;
                return fullPackageName;
            }
            else
                return d2package.name;
        }
    }
}
