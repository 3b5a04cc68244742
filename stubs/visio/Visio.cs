// A plain stand-in for Microsoft.Office.Interop.Visio, Visio's interop assembly: Visio cannot run here and no
// registry serves its interop. It holds only the members that VisioBuilder calls, keeps the drawing in memory
// and saves it as plain text that a person can read: the page's cells, then each shape with its kind, text and cells.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Visio
{
    public enum VisProtection { visProtectNone = 0, visProtectShapes = 1 }
    public enum VisAutoConnectDir { visAutoConnectDirNone = 0 }
    public enum VisSpatialRelationCodes { visSpatialContain = 2 }
    public enum VisSelectArgs { visSelect = 2 }
    public enum VisSelectionTypes { visSelTypeEmpty = 0 }
    public enum VisSelectMode { visSelModeSkipSuper = 256 }

    public class InvisibleApp
    {
        // How many applications are started and not quit: each would be a Visio process left running.
        public static int Running { get; private set; }

        public InvisibleApp()
        {
            Running++;
        }

        public Documents Documents { get; } = new Documents();
        public Document ActiveDocument { get { return Documents.Active; } }

        public void Quit()
        {
            Running--;
        }
    }

    public class InvisibleAppClass : InvisibleApp
    {
    }

    public class Documents
    {
        private readonly List<Document> documents = new List<Document>();
        internal Document Active;

        public Document this[int index] { get { return documents[index - 1]; } }

        /// <summary>
        /// The template name is ignored and every document starts with one empty page, unlike
        /// Visio, which builds the new document from the named template.
        /// </summary>
        public Document Add(string template)
        {
            Active = new Document(this);
            documents.Add(Active);
            return Active;
        }

        internal void Remove(Document document)
        {
            documents.Remove(document);
            Active = documents.LastOrDefault();
        }
    }

    public class Document
    {
        private readonly Documents documents;

        internal Document(Documents documents)
        {
            this.documents = documents;
        }

        public Pages Pages { get; } = new Pages();
        public VisProtection Protection { get; set; }

        public void SaveAs(string path)
        {
            Page page = Pages[1];
            var text = new StringBuilder("page AutoSize=" + page.AutoSize + page.PageSheet.Cells + "\n");
            foreach (Shape shape in page.Shapes)
            {
                shape.Write(text, "");
            }
            File.WriteAllText(path, text.ToString());
        }

        public void Close()
        {
            documents.Remove(this);
        }
    }

    public class Pages
    {
        private readonly List<Page> pages = new List<Page> { new Page() };

        public Page this[int index] { get { return pages[index - 1]; } }
    }

    public class Page
    {
        internal readonly List<Shape> Shapes = new List<Shape>();
        private int lastID;

        public Page()
        {
            PageSheet = new Shape(this, "page");
        }

        public Shape PageSheet { get; }
        public bool AutoSize { get; set; }

        internal Shape Add(string kind)
        {
            var shape = new Shape(this, kind) { ID = ++lastID };
            Shapes.Add(shape);
            return shape;
        }

        /// <summary>
        /// The picture gets only a kind and an ID, no size cells, so Box gives null for it until
        /// those are set; Visio sizes an imported picture from the file.
        /// </summary>
        public Shape Import(string file)
        {
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Cannot import " + file, file);
            }
            return Add("image " + file);
        }

        public Shape DrawRectangle(double x1, double y1, double x2, double y2)
        {
            return Draw("rectangle", x1, y1, x2, y2);
        }

        public Shape DrawOval(double x1, double y1, double x2, double y2)
        {
            return Draw("oval", x1, y1, x2, y2);
        }

        private Shape Draw(string kind, double x1, double y1, double x2, double y2)
        {
            Shape shape = Add(kind);
            shape.Cells["PinX"].Formula = Inches((x1 + x2) / 2);
            shape.Cells["PinY"].Formula = Inches((y1 + y2) / 2);
            shape.Cells["Width"].Formula = Inches(Math.Abs(x2 - x1));
            shape.Cells["Height"].Formula = Inches(Math.Abs(y2 - y1));
            return shape;
        }

        private static string Inches(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture) + " in";
        }

        public Selection CreateSelection(VisSelectionTypes type, VisSelectMode mode, object data)
        {
            return new Selection();
        }
    }

    public class Shape
    {
        internal readonly Page Page;
        private readonly string kind;
        internal readonly List<Shape> Members = new List<Shape>();
        internal List<Shape> Parent;
        private short rows;

        internal Shape(Page page, string kind)
        {
            Page = page;
            this.kind = kind;
            Parent = page.Shapes;
        }

        public int ID { get; internal set; }
        public string Text { get; set; }
        public Cells Cells { get; } = new Cells();
        public Cells CellsU { get { return Cells; } }
        public Cells CellsSRC { get { return Cells; } }
        public List<Connect> FromConnects { get; } = new List<Connect>();
        public List<Connect> Connects { get; } = new List<Connect>();
        public Neighbors SpatialNeighbors { get { return new Neighbors(this); } }

        /// <summary>
        /// Ignores section, row and tag, adds no cells and returns 0, 1, 2 in call order, unlike
        /// Visio, which inserts the row at the given index and returns that index.
        /// </summary>
        public short AddRow(short section, short row, short tag)
        {
            return rows++;
        }

        public void AutoConnect(Shape toShape, VisAutoConnectDir dir, object connector)
        {
            Shape line = Page.Add("connector");
            foreach (Shape end in new[] { this, toShape })
            {
                var connect = new Connect { FromSheet = line, ToSheet = end };
                line.Connects.Add(connect);
                end.FromConnects.Add(connect);
            }
        }

        public void SendToBack()
        {
            Parent.Remove(this);
            Parent.Insert(0, this);
        }

        // The box (left, bottom, right, top) from the cells as they stand, a group's from its members; null where none is known.
        internal double[] Box()
        {
            var boxes = Members.Select(m => m.Box()).Where(b => b != null).ToList();
            if (boxes.Count > 0)
            {
                return new[] { boxes.Min(b => b[0]), boxes.Min(b => b[1]), boxes.Max(b => b[2]), boxes.Max(b => b[3]) };
            }
            double x, y, width, height;
            if (!Cells.Number("PinX", out x) || !Cells.Number("PinY", out y) || !Cells.Number("Width", out width) || !Cells.Number("Height", out height))
            {
                return null;
            }
            return new[] { x - width / 2, y - height / 2, x + width / 2, y + height / 2 };
        }

        internal void Write(StringBuilder text, string indent)
        {
            text.Append(indent + ID + " " + kind);
            if (Connects.Count == 2)
            {
                text.Append(" from " + Connects[0].ToSheet.ID + " to " + Connects[1].ToSheet.ID);
            }
            text.Append(" text=\"" + Text + "\"" + Cells + "\n");
            foreach (Shape member in Members)
            {
                member.Write(text, indent + "  ");
            }
        }
    }

    public class Cells
    {
        private readonly Dictionary<string, Cell> cells = new Dictionary<string, Cell>();

        /// <summary>
        /// A name that is not a cell is created here as an empty cell, where Visio raises an error.
        /// </summary>
        public Cell this[string name]
        {
            get
            {
                if (!cells.ContainsKey(name))
                {
                    cells[name] = new Cell();
                }
                return cells[name];
            }
        }

        public Cell this[short section, short row, short cell]
        {
            get { return this[section + "," + row + "," + cell]; }
        }

        internal bool Number(string name, out double value)
        {
            value = 0;
            return cells.ContainsKey(name) && double.TryParse(cells[name].Formula.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public override string ToString()
        {
            return string.Concat(cells.Select(c => " " + c.Key + "=" + c.Value.Formula));
        }
    }

    public class Cell
    {
        public string Formula { get; set; } = "";
        public string FormulaU { get { return Formula; } set { Formula = value; } }
        public string FormulaForce { get { return Formula; } set { Formula = value; } }
        public string FormulaForceU { get { return Formula; } set { Formula = value; } }
        public double ResultIUForce { set { Formula = value.ToString(CultureInfo.InvariantCulture); } }
    }

    public class Connect
    {
        public Shape FromSheet { get; internal set; }
        public Shape ToSheet { get; internal set; }
    }

    public class Neighbors
    {
        private readonly Shape shape;

        internal Neighbors(Shape shape)
        {
            this.shape = shape;
        }

        // VisioBuilder asks only for visSpatialContain: the shapes beside this one whose box lies inside its box.
        public Selection this[short relation, double tolerance, short flags]
        {
            // Relation, tolerance and flags are all ignored: any request gets containment among
            // the shape's siblings, with touching edges counted as inside, unlike Visio, which
            // applies the relation and tolerance given.
            get
            {
                var selection = new Selection();
                double[] outer = shape.Box();
                foreach (Shape other in shape.Parent.Where(s => s != shape))
                {
                    double[] box = other.Box();
                    if (box != null && box[0] >= outer[0] && box[1] >= outer[1] && box[2] <= outer[2] && box[3] <= outer[3])
                    {
                        selection.Select(other, (short)VisSelectArgs.visSelect);
                    }
                }
                return selection;
            }
        }
    }

    public class Selection
    {
        private readonly List<Shape> shapes = new List<Shape>();

        public int Count { get { return shapes.Count; } }

        public void Select(Shape shape, short args)
        {
            shapes.Add(shape);
        }

        // Replaces the selected shapes by one group shape that holds them.
        public Shape Group()
        {
            Shape group = shapes[0].Page.Add("group");
            foreach (Shape shape in shapes)
            {
                shape.Parent.Remove(shape);
                shape.Parent = group.Members;
                group.Members.Add(shape);
            }
            return group;
        }
    }
}
