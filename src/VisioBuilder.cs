/*
 * Downloads a plant layout as JSON from an HTTP endpoint on the given domain, deserializes it into
 * a Rootobject and renders it into a new Visio drawing that is saved to disk. The constructor does
 * all the work: parseJson fills oRootObject, then create_visio starts an invisible Visio instance,
 * sizes the page (background image or auto-size) and calls drawNodes, connectNodes and
 * drawContainers in that order. connectedShapes is the shared state between these passes: index 0
 * holds the scanner and each drawn node stores its own index in pageID so the connection pass can
 * find its shape. Layout coordinates are turned into page inches by getVisioCordX and
 * getVisioCordY.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web.Script.Serialization;
using System.Net;
using System.Diagnostics;

namespace IntraVUE_plant_layout_exporter
{
    public class VisioBuilder
    {
        /// <summary>
        /// Filled by parseJson and read by every drawing method, so it must be set before
        /// create_visio runs.
        /// </summary>
        private Rootobject oRootObject;
        /// <summary>
        /// Callback applied to each node by travNodes; drawNode is the one passed in here.
        /// </summary>
        private delegate void ActionNode(Child c);
        /// <summary>
        /// First page of the new document, assigned in create_visio before any shape is drawn on
        /// it.
        /// </summary>
        Microsoft.Office.Interop.Visio.Page page;
        /// <summary>
        /// Index 0 is the scanner; every later entry is a node shape whose index equals that node's
        /// pageID.
        /// </summary>
        List<Microsoft.Office.Interop.Visio.Shape> connectedShapes;
        /// <summary>
        /// outPath and fileName are joined with no separator, so outPath must end with one.
        /// </summary>
        string inVisioUnits, outPath, urlDomain, apiLocation, fileName;

        /// <summary>
        /// Does network and Visio work in the constructor; download, parse and save failures all
        /// propagate to the caller.
        /// </summary>
        public VisioBuilder(string urlDomain, string outPath,string fileName)
        {
            connectedShapes = new List<Microsoft.Office.Interop.Visio.Shape>();
            this.urlDomain = urlDomain;
            this.outPath = outPath;
            this.fileName = fileName;
            inVisioUnits = Config.inVisioUnits;
            apiLocation = Config.apiLocation;
            parseJson();
            create_visio(outPath + fileName);
        }
        private void parseJson()
        {
            // apiLocation is appended straight after the domain, so it must supply its own leading
            // slash.
            string urlAddress = "http://" + urlDomain + apiLocation;
            string sJson = "";
            using (WebClient webClient = new WebClient())
            {
                 sJson = webClient.DownloadString(urlAddress);
            }
            JavaScriptSerializer js = new JavaScriptSerializer();
            // Deserialization errors propagate; a body that does not match Rootobject leaves its
            // fields null.
            oRootObject = js.Deserialize<Rootobject>(sJson);
        }

        private void create_visio(string filepath)
        {

            Microsoft.Office.Interop.Visio.InvisibleApp visioProcess = new Microsoft.Office.Interop.Visio.InvisibleAppClass();          
            try
            {
                // The new instance has only this blank document, so Documents[1] below refers to
                // it.
                Microsoft.Office.Interop.Visio.Document visioPackage = visioProcess.Documents.Add("");
                
                page = visioProcess.Documents[1].Pages[1];
                Microsoft.Office.Interop.Visio.Shape pageShape = page.PageSheet;

                // A null background URL means the workspace is not set up; an empty one means no
                // background, and the page auto-sizes instead.
                if (oRootObject.workspace.backgroundURL == null)
                {
                    throw new WorkspaceNotInitializedException();
                }
                if (oRootObject.workspace.backgroundURL != "")
                {
                    Microsoft.Office.Interop.Visio.Shape mediaShape = getImage(oRootObject.workspace.backgroundURL);

                    // GUARD keeps the image tied to the page size, so the page width and height
                    // set just below still stretch it to fill the page, pinned at its center.
                    mediaShape.Cells["Width"].FormulaForce = "=GUARD(ThePage!PageWidth)";
                    mediaShape.Cells["Height"].FormulaForce = "=GUARD(ThePage!PageHeight)";
                    mediaShape.Cells["PinX"].FormulaForce = "=GUARD(Width/2)";
                    mediaShape.Cells["PinY"].FormulaForce = "=GUARD(Height/2)";
                }
                else
                    page.AutoSize = true;
                // Page size in inches is workspace size times paperRatio; for example width "1000"
                // with a ratio of 0.01 gives "10 in". Parsing and the string join both use the
                // current culture.
                pageShape.Cells["PageWidth"].FormulaU = Double.Parse(oRootObject.workspace.width) * Config.paperRatio + " in";
                pageShape.Cells["PageHeight"].FormulaU = Double.Parse(oRootObject.workspace.height) * Config.paperRatio + " in";

                visioPackage.Protection = Microsoft.Office.Interop.Visio.VisProtection.visProtectShapes;
                pageShape.Cells["PrintPageOrientation"].FormulaU = "2"; // pageorientation ((1)-portrait (2)-landscape)
                pageShape.Cells["DrawingResizeType"].Formula = "2";

                Tree tree = oRootObject.tree;
                Child[] nodes = tree.children;
                // Order matters: drawNode sets pageID, which connectNodes reads, and containers
                // come last so their spatial search finds the shapes already on the page.
                drawNodes(nodes);
                connectNodes();
                drawContainers();
                // Save or close failures are rethrown as an IOException that carries only the
                // original message.
                try
                {
                    Console.WriteLine(filepath);
                    visioProcess.ActiveDocument.SaveAs(filepath);
                    visioProcess.ActiveDocument.Close();
                } catch(Exception ex)
                {
                    throw new IOException(ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Any failure closes the document before rethrowing, and the finally block quits
                // the invisible instance so no Visio process is left running.
                visioProcess.ActiveDocument.Close();
                throw ex;
            } 
            finally
            {
                visioProcess.Quit();
            }

        }

        /// <summary>
        /// Links two shapes with Visio's AutoConnect, then finds that connector by walking the
        /// shapes glued to fromShape and keeping the first one whose connections reach toShape,
        /// styles it and returns it.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Shape AutoConnect(Microsoft.Office.Interop.Visio.Shape fromShape, Microsoft.Office.Interop.Visio.Shape toShape, string linkColor)
        {
            fromShape.AutoConnect(toShape, Microsoft.Office.Interop.Visio.VisAutoConnectDir.visAutoConnectDirNone, null);
            // this returns the connector that connects shape1 to shape2 although there may exist multiple connectors
            // between these shapes which still doesn't represent a very good design, better to find closest connector to node2
            var ShapeBetween = fromShape.FromConnects
                .Cast<Microsoft.Office.Interop.Visio.Connect>()
                .SelectMany(c1 => c1.FromSheet.Connects.Cast<Microsoft.Office.Interop.Visio.Connect>(),
                (c1, c2) => new { c1, c2 })
                .Where(c => c.c2.ToSheet.ID == toShape.ID)
                .Select(c => c.c2.FromSheet).FirstOrDefault(); // it might have more than one connecting shape but we've chosen the first for now
            // Route style 16 selects center-to-center routing.
            ShapeBetween.CellsU["ShapeRouteStyle"].ResultIUForce = 16;
            // Only these three names set a color; any other value, including null, keeps the
            // default line color.
            switch (linkColor)
            {
                case "green":
                    ShapeBetween.Cells["LineColor"].FormulaU = "RGB(0,255,0)";
                    break;
                case "red":
                    ShapeBetween.Cells["LineColor"].FormulaU = "RGB(255,0,0)";
                    break;
                case "yellow":
                    ShapeBetween.Cells["LineColor"].FormulaU = "RGB(200,200,0)";
                    break;
                    
            }

            return ShapeBetween;
        }

        /// <summary>
        /// Links every top-level node to the scanner at index 0, then connectTrav links each deeper
        /// parent to its children.
        /// </summary>
        private void connectNodes()
        {
            foreach (Child node in oRootObject.tree.children)
            {
                // Relies on drawNodes having already set node.pageID to this node's index in
                // connectedShapes.
                AutoConnect(connectedShapes[0], connectedShapes[node.pageID], node.linkColor);
                connectTrav(node);
            }
        }

        private void connectTrav(Child node)
        {
            // Depth-first walk: each child gets exactly one connector from its parent's shape,
            // then its own children are handled.
            foreach (Child childNode in node.children)
            {
                Microsoft.Office.Interop.Visio.Shape fromNode = connectedShapes[node.pageID];
                AutoConnect(fromNode, connectedShapes[childNode.pageID], childNode.linkColor);
                connectTrav(childNode);
            }
        }

        /// <summary>
        /// Shifts by the workspace origin, scales layout units to page units, then adds half the
        /// page width so the origin lands at the page center; e.g. with origin 0, width 1000 and
        /// both factors 0.01, x=200 maps to 2 + 5 = 7.
        /// </summary>
        private float getVisioCordX(float intraVUECord)
        {
            intraVUECord -= float.Parse(oRootObject.workspace.x);
            return intraVUECord * Config.unitConverter + 0.5f * float.Parse(oRootObject.workspace.width) * (float)Config.paperRatio;
        }

        private float getVisioCordY(float intraVUECord)
        {
            // Negated because Visio's Y grows upward, so larger layout Y values end up lower on
            // the page.
            intraVUECord -= float.Parse(oRootObject.workspace.y);
            return -intraVUECord * Config.unitConverter + 0.5f * float.Parse(oRootObject.workspace.height) * (float)Config.paperRatio;
        }

        /// <summary>
        /// Draws each container as a translucent rectangle centered on locX/locY, with width along
        /// X and length along Y, then groups it with the shapes it fully contains.
        /// </summary>
        private void drawContainers()
        {
            foreach (Container container in oRootObject.containers)
            {
                // Subtracting half the size turns the center into the corner in layout units; the
                // rectangle then runs right by width and down by length in page units.
                float cordX = getVisioCordX(float.Parse(container.locX) - float.Parse(container.width) / 2);
                float cordY = getVisioCordY(float.Parse(container.locY) - float.Parse(container.length) / 2);
                Microsoft.Office.Interop.Visio.Shape containerShape = page.DrawRectangle(cordX, cordY, cordX + Config.unitConverter * float.Parse(container.width), cordY - float.Parse(container.length) * Config.unitConverter);
                // Top margin, top vertical alignment and negative line spacing put the label near
                // the top edge of the rectangle.
                containerShape.Cells["TopMargin"].FormulaU = "8.0000 pt";
                containerShape.Cells["VerticalAlign"].FormulaU = "0";
                containerShape.Cells["Para.SpLine"].FormulaU = "-80%";
                containerShape.Cells["Char.Pos"].FormulaU = "1";
                containerShape.Cells["Char.Size"].FormulaU = "14 pt";

                containerShape.Cells["FillForegndTrans"].FormulaU = "75%";
                containerShape.Cells["FillForegnd"].FormulaU = "=THEMEGUARD(RGB(153,214,255))";
                // visSpatialContain returns the shapes lying wholly inside the rectangle; the
                // container is added to that selection before grouping so they move together.
                Microsoft.Office.Interop.Visio.Selection selection = containerShape.SpatialNeighbors[
                    (short)Microsoft.Office.Interop.Visio.VisSpatialRelationCodes.visSpatialContain, 0, 0];
                selection.Select(containerShape, (short)Microsoft.Office.Interop.Visio.VisSelectArgs.visSelect);
                if (selection.Count > 0)
                {
                    selection.Group();
                }
                containerShape.SendToBack();
            }
        }

        /// <summary>
        /// One device is 400 layout units in page units; image nodes use 1.3 times this, plain
        /// nodes 1 times and image badges a quarter.
        /// </summary>
        private float getDeviceSize()
        {
            return 400 * Config.unitConverter;
        }

        /// <summary>
        /// Draws the scanner first so it takes index 0, then draws every subtree through travNodes.
        /// </summary>
        private void drawNodes(Child[] parentNodes)
        {

            // draws root (scanner) and adds to this.connected shapes so that node index represents page id
            float scannerX = getVisioCordX(float.Parse(oRootObject.tree.locX2) - getDeviceSize() / 2);
            // Corner of the scanner oval, half a device size left of and below its center.
            float scannerY = getVisioCordY(float.Parse(oRootObject.tree.locY2) - getDeviceSize() / 2);
            Microsoft.Office.Interop.Visio.Shape rootShape = page.DrawOval(scannerX,
                scannerY, 
                scannerX + getDeviceSize(),
                scannerY + getDeviceSize());
            // setProperties Scanner
            rootShape.Text = "Scanner";
            // Text pin and negative left margin place the label beside the shape instead of over
            // it.
            rootShape.Cells["TxtPinY"].FormulaForceU = "-.8*Height";
            rootShape.Cells["TxtPinX"].FormulaForceU = "-2.05*Width";
            rootShape.Cells["TextBkgnd"].FormulaU = "2";
            rootShape.Cells["FillForegnd"].FormulaU = "RGB(0,0,0)";
            rootShape.Cells["LeftMargin"].FormulaU = "-100 pt";
            rootShape.Cells["RightMargin"].FormulaU = "0 pt";
            rootShape.Cells["TopMargin"].FormulaU = "5 pt";
            rootShape.Cells["BottomMargin"].FormulaU = "0 pt";
            // Added first, so it sits at index 0 for connectNodes.
            connectedShapes.Add(rootShape);

            // draws rest nodes
            foreach (Child node in parentNodes)
            {
                travNodes(node, drawNode);
            }
        }

        /// <summary>
        /// Post-order walk: all children are handled before their parent, a null node is skipped
        /// and a node with null or no children gets the action alone. This means leaves receive
        /// lower pageIDs than their parents.
        /// </summary>
        private void travNodes(Child node, ActionNode action)
        {
            if (node == null) return;
            if (node.children == null || node.children.Count() < 1)
            {
                action(node);
            }
            else
            {
                foreach (Child childNode in node.children)
                {
                    travNodes(childNode, action);
                }
                action(node);
            }
        }

        /// <summary>
        /// Downloads an image from the same host into a temp path, appends the extension of the
        /// last URL segment so Import can tell the format from the name, and imports it onto the
        /// page.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Shape getImage(string imgPath)
        {

            string[] tokens = imgPath.Split('/');
            string name = tokens[tokens.Length - 1];
            string outFile = Path.GetTempFileName();

            using (WebClient webClient = new WebClient())
            {
                // The assignment inside the call updates outFile, so Import below opens the file
                // with the extension.
                webClient.DownloadFile("http://" +urlDomain+"/"+ imgPath, outFile = outFile + Path.GetExtension(name));
            }
            return this.page.Import(outFile);
        }
        /// <summary>
        /// Draws one node: an image with a small status badge at its corner when it has a thumbnail
        /// or is a switch, otherwise a full-size status bubble. The resulting shape is stored in
        /// connectedShapes.
        /// </summary>
        private void drawNode(Child c)
        {
            Microsoft.Office.Interop.Visio.Shape health;
            // The port state and switch flag arrive as numeric strings; a non-numeric value makes
            // int.Parse throw.
            int isportopen = int.Parse(c.isportopen);
            // A switch without a thumbnail gets the generic switch icon; otherwise the node's
            // thumbnail is used.
            if ((c.thumbnailName.Trim() != "") || Convert.ToBoolean(int.Parse(c.isSwitch))) // Image Node || is Switch
            {
                Microsoft.Office.Interop.Visio.Shape image;
                if (Convert.ToBoolean(int.Parse(c.isSwitch)) && c.thumbnailName.Trim() == "")
                {
                    image = getImage("iv3/assets/icons/topology/switch.png");
                }
                else
                {
                    image = getImage("/intravue/images/" + c.thumbnailName);
                }

                // The image is raised by half its 1.3-device height; with a device size of 4 that
                // is 2.6.
                image.Cells["PinX"].FormulaU = $"{getVisioCordX(float.Parse(c.locX2))}";
                image.Cells["PinY"].FormulaU = $"{getVisioCordY(float.Parse(c.locY2)) + 0.5f * getDeviceSize() * 1.3f}";
                image.Cells["Height"].FormulaU = $"{getDeviceSize() * 1.3}";
                image.Cells["Width"].FormulaU = $"{getDeviceSize() * 1.3}";
                // Quarter-size badge, first centered on the image pin; getHealthBubble then moves
                // it to the image's upper-right corner and groups them.
                health = getHealthBubble(image, 
                    Convert.ToBoolean(c.verified), 
                    isportopen, 
                    Convert.ToBoolean(int.Parse(c.isSwitch)), 
                    getShapeFloatVal(image, "PinX"),
                    getShapeFloatVal(image, "PinY"),
                    getDeviceSize()/4,getDeviceSize()/4);
                health.Cells["TxtPinY"].FormulaForceU = "-.5*Height";
                health.Cells["TxtPinX"].FormulaForceU = "-1.4*Width";
            }
            else 
            {
                // Without an image the bubble itself is the full-size node shape.
                health = getHealthBubble(null, 
                    Convert.ToBoolean(c.verified), 
                    isportopen, 
                    Convert.ToBoolean(int.Parse(c.isSwitch)), 
                    getVisioCordX(float.Parse(c.locX2)),
                        getVisioCordY(float.Parse(c.locY2)) + 0.5f * getDeviceSize() * 1.3f,
                        getDeviceSize(),getDeviceSize());
                health.Cells["TxtPinY"].FormulaForceU = "-.8*Height";
                health.Cells["TxtPinX"].FormulaForceU = "-2.05*Width";
            }
            // "no name" and the empty string are treated alike: only displayName is shown.
            if (c.name == "no name" || c.name == "")  
            {
                health.Text = c.displayName;
            }
            else
            {
                health.Text = c.displayName + '\n' + c.name;
            }
            health.Cells["TextBkgnd"].FormulaU = "2";
            health.CellsSRC[3, 0, 16].FormulaU = "0 pt";
            health.Cells["LeftMargin"].FormulaU = "-100 pt";
            health.Cells["RightMargin"].FormulaU = "0 pt";
            health.Cells["TopMargin"].FormulaU = "5 pt";
            health.Cells["BottomMargin"].FormulaU = "0 pt";

            
            // Index recorded as pageID is what connectNodes and connectTrav later look up.
            connectedShapes.Add(health);
            c.pageID = connectedShapes.Count() - 1;
        }

        /// <summary>
        /// Reads a cell's formula text and keeps the part before the first space, dropping a unit
        /// such as "in"; "2.5 in" gives 2.5 and an empty formula gives 0. Any other expression
        /// makes float.Parse throw.
        /// </summary>
        private float getShapeFloatVal(Microsoft.Office.Interop.Visio.Shape shape, string cellName)
        {
            if (shape.Cells[cellName].FormulaU.Split(' ')[0].Trim() == "")
                return 0;
            return float.Parse(shape.Cells[cellName].FormulaU.Split(' ')[0]);
        }

        /// <summary>
        /// Appends one row to the Shape Data section with the label and value written as quoted
        /// string formulas.
        /// </summary>
        private void visio_add_data_property(Microsoft.Office.Interop.Visio.Shape shape, string PropertyName, string propertyValue)
        {
            const short visSectionProp = 243;
            const short visRowLast = -2;
            const short visCustPropsValue = 0;
            const short visCustPropsLabel = 2;
            short rowNum;

            // visRowLast adds the row after any existing ones.
            rowNum = shape.AddRow(visSectionProp, visRowLast, 0);
            shape.CellsSRC[visSectionProp, rowNum, visCustPropsLabel].FormulaU = "\"" + PropertyName + "\"";
            shape.CellsSRC[visSectionProp, rowNum, visCustPropsValue].FormulaU = "\"" + propertyValue + "\"";
        }

        /// <summary>
        /// Draws an oval for a non-switch or a rectangle for a switch, centered on x,y with the
        /// given size. Line color follows the port state (3 green, 1 red, anything else grey) and
        /// fill follows verification.
        /// </summary>
        private Microsoft.Office.Interop.Visio.Shape getHealthBubble(Microsoft.Office.Interop.Visio.Shape imgShape,
            bool isVerified,int portOpen,bool isSwitch,float x,float y,float width,float height)
        {
            Microsoft.Office.Interop.Visio.Shape circleShape;
            if (!isSwitch)
                circleShape = this.page.DrawOval(x - 0.5f*width, y - 0.5f*height, 0.5f * width + x, 0.5f * height + y);
            else
                circleShape = this.page.DrawRectangle(x - 0.5f*width, y - 0.5f*height, 0.5f * width + x, 0.5f * height + y);

            if (portOpen == 3)
                circleShape.Cells["LineColor"].FormulaU = "THEMEGUARD(RGB(0,176,80))";
            else if (portOpen == 1)
                circleShape.Cells["LineColor"].FormulaU = "THEMEGUARD(RGB(255,0,0))";
            else
                circleShape.Cells["LineColor"].FormulaU = "THEMEGUARD(RGB(204, 204, 204))";

            if (isVerified)
                circleShape.Cells["FillForegnd"].FormulaU = "=THEMEGUARD(RGB(153,214,255))";
            else
                circleShape.Cells["FillForegnd"].FormulaU = "=THEMEGUARD(RGB(255, 210, 77))";
            
            // Border weight scales with the shape width, so small badges get thin borders.
            circleShape.Cells["LineWeight"].FormulaU = "Width*(1/4)";

            if (imgShape != null)
            {
                Microsoft.Office.Interop.Visio.Selection groupShapes =
                 page.CreateSelection(Microsoft.Office.Interop.Visio.VisSelectionTypes.visSelTypeEmpty,
                 Microsoft.Office.Interop.Visio.VisSelectMode.visSelModeSkipSuper, System.Type.Missing);
                // Moving the pin by half the image size puts the badge's center on the image's
                // upper-right corner.
                circleShape.Cells["PinX"].FormulaU = $"{ getShapeFloatVal(circleShape, "PinX") + getShapeFloatVal(imgShape, "Width")/2}";
                circleShape.Cells["PinY"].FormulaU = $"{ getShapeFloatVal(circleShape, "PinY") + getShapeFloatVal(imgShape, "Height") / 2}";
                groupShapes.Select(imgShape, (short)Microsoft.Office.Interop.Visio.VisSelectArgs.visSelect);
                groupShapes.Select(circleShape, (short)Microsoft.Office.Interop.Visio.VisSelectArgs.visSelect);
                // The group is returned, so the caller's text and the later connectors apply to
                // the group rather than the badge alone.
                return groupShapes.Group();
            }
            return circleShape;
        }

    }
}
