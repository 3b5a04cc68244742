/*
 * Defines the entry point and data classes for a device response: a root object with workspace,
 * layout, a container list and a device tree whose nodes nest through children arrays. Main picks
 * the mode from the argument count. Exactly three arguments run one export straight away without a
 * window, none opens the form, and any other count prints usage text.
 */
using System;
using System.Windows.Forms;

namespace IntraVUE_plant_layout_exporter
{
    /// <summary>
    /// Top-level object of the response: tree holds the root device and containers holds the placed
    /// areas. Most values are strings, even numeric-looking ones such as viewNumber and age, while
    /// isError is an int.
    /// </summary>
    public class Rootobject
    {
        public string pk { get; set; }
        public Udnames udnames { get; set; }
        public Workspace workspace { get; set; }
        public Tree tree { get; set; }
        public Tooltip tooltip { get; set; }
        public string viewNumber { get; set; }
        public Overlimit[] overlimit { get; set; }
        public Layout layout { get; set; }
        public int isError { get; set; }
        public string age { get; set; }
        public string[] ivStatus { get; set; }
        public Svcstatus svcStatus { get; set; }
        public string online { get; set; }
        public Container[] containers { get; set; }
        public Supervisor supervisor { get; set; }
    }

    public class Udnames
    {
        public string userDefined6 { get; set; }
        public string userDefined4 { get; set; }
        public string userDefined5 { get; set; }
        public string userDefined2 { get; set; }
        public string userDefined3 { get; set; }
        public string userDefined1 { get; set; }
    }

    /// <summary>
    /// Drawing area of the layout, with its position, size and background image address, all kept
    /// as strings.
    /// </summary>
    public class Workspace
    {
        public string backgroundURL { get; set; }
        public string layoutSize { get; set; }
        public string width { get; set; }
        public string x { get; set; }
        public string y { get; set; }
        public string height { get; set; }
    }

    /// <summary>
    /// Root node of the device tree. Its locX, locY, locX2 and locY2 are strings, and children
    /// holds the first level of Child nodes.
    /// </summary>
    public class Tree
    {
        public string isGhost { get; set; }
        public string critical { get; set; }
        public string displayName { get; set; }
        public string networkName { get; set; }
        public string deviceChildrenURI { get; set; }
        public string deviceDetailsURI { get; set; }
        public object[] additionalInterfaces { get; set; }
        public string pinging { get; set; }
        public Child[] children { get; set; }
        public string isSwitch { get; set; }
        public string networkId { get; set; }
        public string root { get; set; }
        public int uplinkPort { get; set; }
        public int id { get; set; }
        public string locY2 { get; set; }
        public string deviceEventsURI { get; set; }
        public string thumbnailName { get; set; }
        public string isportopen { get; set; }
        public string verified { get; set; }
        public string locX { get; set; }
        public string locstatus { get; set; }
        public string locY { get; set; }
        public string linkColor { get; set; }
        public string thrAlarm { get; set; }
        public string deviceThresholdsURI { get; set; }
        public string isWireless { get; set; }
        public string linkPort { get; set; }
        public string name { get; set; }
        public string containerID { get; set; }
        public string locX2 { get; set; }
    }

    /// <summary>
    /// Node below the root. children is again Child[], so the tree can nest to any depth, and a
    /// leaf's children may be null or empty, which code walking it has to allow for. Unlike Tree,
    /// pinging and verified are int here and additionalInterfaces is typed.
    /// </summary>
    public class Child
    {
        public int pageID { get; set; }
        public string isGhost { get; set; }
        public string critical { get; set; }
        public string displayName { get; set; }
        public string networkName { get; set; }
        public string deviceChildrenURI { get; set; }
        public string deviceDetailsURI { get; set; }
        public Additionalinterface[] additionalInterfaces { get; set; }
        public int pinging { get; set; }
        public Child[] children { get; set; }
        public string isSwitch { get; set; }
        public string primaryIP { get; set; }
        public string networkId { get; set; }

        public int uplinkPort { get; set; }
        public int id { get; set; }
        public string locY2 { get; set; }
        public string deviceEventsURI { get; set; }
        public string thumbnailName { get; set; }
        public string viewName1 { get; set; }
        public string isportopen { get; set; }
        public int verified { get; set; }
        public string locX { get; set; }
        public string locstatus { get; set; }
        public string locY { get; set; }
        public string linkColor { get; set; }
        public string thrAlarm { get; set; }
        public string parentDetailsURI { get; set; }
        public string primaryMAC { get; set; }
        public string deviceThresholdsURI { get; set; }
        public string isWireless { get; set; }
        public string linkPort { get; set; }
        public string name { get; set; }
        public string containerID { get; set; }
        public string locX2 { get; set; }
    }

    /// <summary>
    /// One extra network interface of a device, as an IP and MAC string pair.
    /// </summary>
    public class Additionalinterface
    {
        public string ip { get; set; }
        public string mac { get; set; }
    }

    public class Tooltip
    {
        public string tooltip1 { get; set; }
        public string tooltip2 { get; set; }
    }

    public class Layout
    {
        public string layoutStatus { get; set; }
    }

    /// <summary>
    /// Service status; expirationDate stays a string and is not parsed here.
    /// </summary>
    public class Svcstatus
    {
        public int expired { get; set; }
        public int verifies { get; set; }
        public string expirationDate { get; set; }
    }

    public class Supervisor
    {
        public string supervisor { get; set; }
    }

    public class Overlimit
    {
        public string _string { get; set; }
    }

    /// <summary>
    /// Named area placed on the layout, with an image address, size and position; only id is
    /// numeric.
    /// </summary>
    public class Container
    {
        public string imageURL { get; set; }
        public string length { get; set; }
        public string width { get; set; }
        public string name { get; set; }
        public string locX { get; set; }
        public int id { get; set; }
        public string locY { get; set; }
    }

    class Program
    {


        
        /// <summary>
        /// Windows Forms needs the UI thread in a single-threaded apartment, which this attribute
        /// sets.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            //Command Line Input
            if (args.Length == 3)
            {
                // Arguments are taken by position (server address, folder to save into, then file
                // name) and are passed on without checks.
                var ServerLocation = args[0];
                var FileDestination = args[1];
                var FileName = args[2];
                // The new object is not kept; only its construction is needed here.
                new VisioBuilder(ServerLocation, FileDestination, FileName);
            }
            //Finally, the UI
            else if (args.Length == 0)
            {
                // Visual styles and text rendering must be set before the first window is created,
                // so these calls come before Application.Run.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Application.Run blocks until the form closes, so Main ends with the window.
                Application.Run(new MainForm());
            }
            else
            {
                // Any count other than zero or three only prints this usage text and exits without
                // exporting.
                Console.WriteLine("---Usage---\nNo Command Line arguments will run the GUI application\n" +
                                  "Command Line args: arg 1 = server location | arg 2 = path to save file | arg 3 = name of vsd file, must end in .vsd\n" +
                                  "Example: a.out localhost:8765 C:\\Users\\jdoe\\Documents export.vsd");
                
            }

        }
    }
}
