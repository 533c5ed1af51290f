using System;
using System.Windows.Forms;
using System.Xml;

namespace DradeTec
{
    class DBMLLayout
    {
        /// <summary>
        /// The DBML path plus ".layout"; Save writes here.
        /// </summary>
        string _fileName = null;
        string _dcName = null;
        XmlDocument _layoutFile = null;
        ShapeBounds _diagramBounds = null;
        /// <summary>
        /// Width and Height hold the right and bottom edges of all class shapes measured from the
        /// origin, not sizes.
        /// </summary>
        ShapeBounds _occupiedArea = null;
        /// <summary>
        /// Top-left of the next shape; GetUsedAreaBounds sets it and GetNewShapeLocation advances
        /// it.
        /// </summary>
        private decimal _nextShapeX = 0M;
        private decimal _nextShapeY = 0M;
        /// <summary>
        /// True stacks shapes downward in a column to the right of the used area; false lays them
        /// along a row below it.
        /// </summary>
        private bool _addColumns = true;

        /// <summary>
        /// Returns a layout even when the file is missing or unreadable; only the fallback path can
        /// still throw.
        /// </summary>
        public static DBMLLayout GetLayout(string dbmlFile, string dcName)
        {
            DBMLLayout retVal = new DBMLLayout();
            XmlDocument xDoc = null;

            retVal._dcName = dcName;
            retVal._fileName = dbmlFile + ".layout";
            try
            {
                xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(retVal._fileName);
            }
            catch
            {
                // Any load failure, including a missing file, lands here and builds a root with
                // bounds, a data context moniker and an empty nestedChildShapes list.
                xDoc = new XmlDocument();
                xDoc.AppendChild(xDoc.CreateElement("ordesignerObjectsDiagram"));
                xDoc.DocumentElement.SetAttribute("dslVersion", "1.0.0.0");
                xDoc.DocumentElement.SetAttribute("absoluteBounds", "0, 0, 10, 10");
                // Example: C:\m\Model.designer.dbml gives the diagram name "Model", the file name
                // cut at its first dot.
                string name = dbmlFile.Substring(dbmlFile.LastIndexOf(@"\") + 1);
                name = name.Substring(0, name.IndexOf("."));
                xDoc.DocumentElement.SetAttribute("name", name);
                XmlElement xEl = xDoc.CreateElement("DataContextMoniker");
                // Class monikers append "/TypeName" to this name.
                xEl.SetAttribute("Name", "/" + dcName);
                xDoc.DocumentElement.AppendChild(xEl);
                xDoc.DocumentElement.AppendChild(xDoc.CreateElement("nestedChildShapes"));
            }

            retVal._layoutFile = xDoc;
            // This runs after the fallback so that the root always has an absoluteBounds
            // attribute.
            retVal._diagramBounds = new ShapeBounds(xDoc.DocumentElement.SelectSingleNode("@absoluteBounds").InnerText);
            // Measuring also sets the cursor and direction, so it must happen before any
            // AddClassShape.
            retVal._occupiedArea = retVal.GetUsedAreaBounds();
            return retVal;
        }
       

        public void AddClassShape(string typeName, int columns)
        {
            // Height grows with the column count: 4 columns give (4+1)*0.20+0.56 = 1.56, with a
            // fixed width of 2.00. The cursor advances even if appending fails below.
            ShapeBounds newShape = GetNewShapeLocation(2.00M, (columns + 1) * 0.20M + 0.56M); 
            if (_layoutFile != null)
            {
                // Errors are swallowed; because the shape is attached last, a failure leaves the
                // document without it.
                try
                {
                    XmlElement xEl = _layoutFile.CreateElement("classShape");
                    xEl.SetAttribute("Id", Guid.NewGuid().ToString());
                    xEl.SetAttribute("absoluteBounds", newShape.GetBoundsString());

                    XmlElement xEl2 = _layoutFile.CreateElement("DataClassMoniker");
                    // Example: a context moniker "/MyContext" and type Customer give
                    // "/MyContext/Customer".
                    xEl2.SetAttribute("Name", _layoutFile.DocumentElement.SelectSingleNode("DataContextMoniker/@Name").InnerText + "/" + typeName);
                    xEl.AppendChild(xEl2);

                    XmlElement xEl3 = _layoutFile.CreateElement("nestedChildShapes");
                    xEl.AppendChild(xEl3); //<nestedChildShapes>

                    XmlElement xEl4 = _layoutFile.CreateElement("elementListCompartment"); //<elementListCompartment Id="a065ba35-d51f-4c2c-970a-5b4e275f1dc4" absoluteBounds="7.045, 4.855, 1.915, 0.23700000000000002" name="DataPropertiesCompartment" titleTextColor="Black" itemTextColor="Black" />
                    xEl3.AppendChild(xEl4);

                    // Insets the compartment: for a 2.00 by 1.56 shape at (x, y) it sits at
                    // (x+0.015, y+0.46) with size 1.97 by 1.00.
                    ShapeBounds childSB = new ShapeBounds(newShape, 0.015M, 0.46M, -0.03M, -0.56M);
                    xEl4.SetAttribute("Id", Guid.NewGuid().ToString());
                    xEl4.SetAttribute("absoluteBounds", childSB.GetBoundsString());
                    xEl4.SetAttribute("name", "DataPropertiesCompartment");
                    xEl4.SetAttribute("titleTextColor", "Black");
                    xEl4.SetAttribute("itemTextColor", "Black");

                    // Recreates the shape list when the loaded file lacks one.
                    XmlElement nestedChildShapes = _layoutFile.DocumentElement.SelectSingleNode("nestedChildShapes") as XmlElement;
                    if (nestedChildShapes == null)
                    {
                        nestedChildShapes = _layoutFile.CreateElement("nestedChildShapes");
                        _layoutFile.DocumentElement.AppendChild(nestedChildShapes);
                    }

                    if (nestedChildShapes != null)
                    {
                        _layoutFile.DocumentElement.SelectSingleNode("nestedChildShapes").AppendChild(xEl);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the next slot and moves the cursor on by the shape height or width plus a 1.5 gap. Once
        /// the cursor passes the occupied area, the area is measured again. That also resets the
        /// cursor past every shape added so far.
        /// </summary>
        private ShapeBounds GetNewShapeLocation(decimal width, decimal height)
        {
            // Example in column mode with an area height of 10: y runs 1, 4.06, 7.12, 10.18; the
            // fifth request sees 10.18 > 10 and re-measures before placing.
            if (_addColumns ? _nextShapeY > _occupiedArea.Height : _nextShapeX > _occupiedArea.Width)
                _occupiedArea = GetUsedAreaBounds();

            ShapeBounds retVal = new ShapeBounds(0M, 0M, width, height);
            retVal.X = _nextShapeX;
            retVal.Y = _nextShapeY;

            if (_addColumns)
            {
                // Example: y 1 plus height 1.56 plus the 1.5 gap gives a next y of 4.06.
                _nextShapeY = _nextShapeY + height + 1.5M;
            }
            else
            {
                _nextShapeX = _nextShapeX + width + 1.5M;
            }

            return retVal;
        }

        public void Save()
        {
            _layoutFile.Save(_fileName);
        }

        /// <summary>
        /// Rectangle in diagram units, written as "X, Y, Width, Height" with comma-and-space
        /// separators.
        /// </summary>
        internal class ShapeBounds
        {
            public ShapeBounds() { }
            public ShapeBounds(string coordinates)
            {
                try
                {
                    // A parse error keeps the values parsed so far and leaves the rest at zero.
                    string[] points = coordinates.Split(new string[] { ", " }, StringSplitOptions.None);
                    // A fixed en-us format makes parsing independent of the machine's culture.
                    X = decimal.Parse(points[0], new System.Globalization.CultureInfo("en-us").NumberFormat);
                    Y = decimal.Parse(points[1], new System.Globalization.CultureInfo("en-us").NumberFormat);
                    Width = decimal.Parse(points[2], new System.Globalization.CultureInfo("en-us").NumberFormat);
                    Height = decimal.Parse(points[3], new System.Globalization.CultureInfo("en-us").NumberFormat);
                }
                catch
                {
                }
            }
            public ShapeBounds(decimal xPos, decimal yPos, decimal width, decimal height)
            {
                X = xPos;
                Y = yPos;
                Width = width;
                Height = height;
            }
            /// <summary>
            /// Each offset is added to its value; negative offsets shrink the rectangle.
            /// </summary>
            public ShapeBounds(ShapeBounds baseBounds, decimal offsetX, decimal offsetY, decimal offsetWidth, decimal offsetHeight)
            {
                X = baseBounds.X + offsetX;
                Y = baseBounds.Y + offsetY;
                Width = baseBounds.Width + offsetWidth;
                Height = baseBounds.Height + offsetHeight;
            }

            public string GetBoundsString()
            {
                // Uses the same culture as parsing so that saved bounds read back the same.
                return X.ToString(new System.Globalization.CultureInfo("en-us").NumberFormat) + ", " +
                    Y.ToString(new System.Globalization.CultureInfo("en-us").NumberFormat) + ", " +
                    Width.ToString(new System.Globalization.CultureInfo("en-us").NumberFormat) + ", " +
                    Height.ToString(new System.Globalization.CultureInfo("en-us").NumberFormat);
            }
            public decimal X { get; set; }
            public decimal Y { get; set; }
            public decimal Width { get; set; }
            public decimal Height { get; set; }
        }

        private ShapeBounds GetUsedAreaBounds()
        {
            // Starting at all zeros keeps the origin inside the area; X and Y can only move
            // negative.
            ShapeBounds usedArea = new ShapeBounds(); 
            foreach(XmlElement xEl in _layoutFile.DocumentElement.SelectNodes("nestedChildShapes/classShape"))
            {
                ShapeBounds classSB = new ShapeBounds(xEl.SelectSingleNode("@absoluteBounds").InnerText);
                if (classSB.X < usedArea.X)
                    usedArea.X = classSB.X;
                if (classSB.Y < usedArea.Y)
                    usedArea.Y = classSB.Y;
                if (classSB.X + classSB.Width > usedArea.Width)
                    usedArea.Width = classSB.X + classSB.Width;
                if (classSB.Y + classSB.Height > usedArea.Height)
                    usedArea.Height = classSB.Y + classSB.Height;
            }

            // Example: one shape at (1, 1) sized 2 by 1.56 gives width 3 and height 2.56, so a row
            // starts at (1, 3.06). An empty diagram ties at 0 and gets a column at (0.5, 1).
            if (usedArea.Width > usedArea.Height)
            {
                _addColumns = false;
                _nextShapeX = 1M;
                _nextShapeY = usedArea.Height + 0.50M;
            }
            else
            {
                _addColumns = true;
                _nextShapeX = usedArea.Width + 0.50M;
                _nextShapeY = 1M;
            }

            return usedArea;
        }
    }
}
