/*
 * Runs the exporter end to end against the stubs/intravue folder served by a local python3
 * http.server, once through the program's entry point with command-line arguments and once through
 * MainForm. Each test instance gets its own temporary output folder; StandIn starts the server on
 * a free port and kills it on dispose, and VariantStandIn serves a copy whose workspace has a
 * rewritten backgroundURL entry. Drawings are checked in the plain text that the Visio classes
 * used here save, line by line and by regular expression, and InvisibleApp.Running checks that
 * every Visio application started was quit. Window tests find controls by name and pump messages
 * until the export button is enabled again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using IntraVUE_plant_layout_exporter.Properties;
using Xunit;

namespace IntraVUE_plant_layout_exporter
{
    public class ExporterTests
    {
        /// <summary>
        /// Found once for all tests by walking up from the build output folder.
        /// </summary>
        private static readonly string StandInFolder = FindStandIn(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// The trailing slash lets tests build file paths by plain concatenation, as in outFolder +
        /// "plant.vsd".
        /// </summary>
        private readonly string outFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";

        public ExporterTests()
        {
            Directory.CreateDirectory(outFolder);
        }

        /// <summary>
        /// TrimEnd('/') makes GetDirectoryName step to the parent instead of only dropping the
        /// slash: "/a/b/bin/" becomes "/a/b/bin", then "/a/b". Past the root GetDirectoryName gives
        /// null and Path.Combine throws.
        /// </summary>
        private static string FindStandIn(string dir)
        {
            string standIn = Path.Combine(dir, "stubs", "intravue");
            return Directory.Exists(standIn) ? standIn : FindStandIn(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        // The IntraVUE stand-in, started the README's way on a free port.
        private class StandIn : IDisposable
        {
            private readonly Process server;
            public readonly string Host;

            public StandIn(string folder)
            {
                // Binding port 0 lets the system choose a free port, which is read and released so
                // the server can bind it.
                var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
                listener.Start();
                int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                Host = "localhost:" + port;
                server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --directory {folder}") { UseShellExecute = false });
                // Tries to connect up to 101 times, 100 ms apart, about 10 s; the filter lets the
                // last SocketException escape instead of looping forever.
                for (int tries = 0; ; tries++)
                {
                    try
                    {
                        new TcpClient("127.0.0.1", port).Close();
                        return;
                    }
                    catch (SocketException) when (tries < 100)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            public void Dispose()
            {
                server.Kill();
            }
        }

        /// <summary>
        /// Runs the exporter's Main in-process with console output captured, so tests can read what
        /// it prints.
        /// </summary>
        private static string RunProgram(params string[] args)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                typeof(VisioBuilder).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps whatever Main throws; rethrowing the inner exception lets
                // Assert.Throws see WorkspaceNotInitializedException itself.
                throw e.InnerException;
            }
            finally
            {
                // Restored in finally so a run that throws does not leave Console.Out redirected
                // for later tests.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static T Field<T>(Form form, string name) where T : Control
        {
            // Searches only the form's direct children; Single throws when the name is missing or
            // found twice.
            return (T)form.Controls.Find(name, false).Single();
        }

        // Lets the window run until the export that a click started has ended.
        private static void WaitForExport(Form form)
        {
            // At most 500 rounds of 20 ms, about 10 s; DoEvents is needed because the test holds
            // the UI thread. On timeout it returns quietly and the next assertion fails.
            for (int tries = 0; !Field<Button>(form, "CreateVisioFileBtn").Enabled && tries < 500; tries++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        // A copy of the stand-in whose workspace answers with the given backgroundURL entry.
        private string VariantStandIn(string backgroundEntry)
        {
            string folder = Path.Combine(outFolder, "server");
            foreach (string file in Directory.GetFiles(StandInFolder, "*", SearchOption.AllDirectories))
            {
                // Substring keeps the path relative to StandInFolder, leading separator included,
                // so concatenation rebuilds it under folder.
                string copy = folder + file.Substring(StandInFolder.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            string devices = Path.Combine(folder, "iv2", "api", "devices");
            // Only the exact plant.png entry with its trailing comma is replaced: "" removes the
            // key, while "\"backgroundURL\": \"\"," keeps it with an empty value.
            File.WriteAllText(devices, File.ReadAllText(devices).Replace("\"backgroundURL\": \"intravue/images/plant.png\",", backgroundEntry));
            return folder;
        }

        [Fact]
        public void WrongArgumentCountPrintsUsage()
        {
            // Two arguments instead of host, folder and file print the usage text.
            Assert.Contains("---Usage---", RunProgram(outFolder, "export.vsd"));
        }

        [Fact]
        public void CommandLineExportDrawsThePlant()
        {
            using (var server = new StandIn(StandInFolder))
            {
                // Main prints the saved file's path; Trim drops the line end.
                Assert.Equal(outFolder + "plant.vsd", RunProgram(server.Host, outFolder, "plant.vsd").Trim());
            }
            // Zero means the application the export started was quit.
            Assert.Equal(0, Microsoft.Office.Interop.Visio.InvisibleApp.Running);
            string[] drawing = File.ReadAllLines(outFolder + "plant.vsd");
            // With a background the page is sized, about 11 by 8.5 inches, and not auto-sized.
            Assert.Matches("^page AutoSize=False PageWidth=10.99[0-9]* in PageHeight=8.49[0-9]* in", drawing[0]);
            // The background image is added first, so it is shape 1, its width bound to the page
            // width.
            Assert.Matches("^1 image .* Width==GUARD\\(ThePage!PageWidth\\)", drawing[1]);
            Assert.Matches("^2 oval text=\"Scanner\" .*FillForegnd=RGB\\(0,0,0\\)", drawing[2]);
            string text = string.Join("\n", drawing);
            // the switch without a thumbnail: its icon grouped with a rectangle bubble, port open and verified
            Assert.Matches("\n\\d+ group text=\"Core switch\nsw-core\".*\n  \\d+ image .*\n  \\d+ rectangle .*LineColor=THEMEGUARD\\(RGB\\(0,176,80\\)\\) FillForegnd==THEMEGUARD\\(RGB\\(153,214,255\\)\\)", text);
            // a thumbnail with an oval bubble, not verified; no name shown when it is empty
            Assert.Matches("\n\\d+ group text=\"Operator HMI\" .*\n  \\d+ image .*\n  \\d+ oval .*LineColor=THEMEGUARD\\(RGB\\(0,176,80\\)\\) FillForegnd==THEMEGUARD\\(RGB\\(255, 210, 77\\)\\)", text);
            // the container's rectangle, sent to the back of a group with the two devices inside it
            Assert.Matches("\n\\d+ group text=\"\".*\n  \\d+ rectangle .*FillForegndTrans=75%.*" +
                "\n  \\d+ oval text=\"Sensor 7\" .*LineColor=THEMEGUARD\\(RGB\\(255,0,0\\)\\).*" +
                "\n  \\d+ group text=\"Line 1 PLC\nplc-1\".*\n    \\d+ image .*\n    \\d+ oval .*LineColor=THEMEGUARD\\(RGB\\(204, 204, 204\\)\\)", text);
            // Finds a shape's ID by the start of its text, so "Core switch" matches the group
            // whose text begins with it; no match gives "".
            Func<string, string> id = label => Regex.Match(text, "(\\d+) \\w+ text=\"" + label).Groups[1].Value;
            // Connector lines in the order they were added, compared on their ends and cells.
            Assert.Equal(new[]
            {
                $"from 2 to {id("Core switch")} text=\"\" ShapeRouteStyle=16 LineColor=RGB(0,255,0)",
                $"from {id("Core switch")} to {id("Sensor 7")} text=\"\" ShapeRouteStyle=16 LineColor=RGB(255,0,0)",
                $"from {id("Core switch")} to {id("Line 1 PLC")} text=\"\" ShapeRouteStyle=16 LineColor=RGB(200,200,0)",
                $"from 2 to {id("Operator HMI")} text=\"\" ShapeRouteStyle=16 LineColor=RGB(0,255,0)",
            }, drawing.Where(line => line.Contains(" connector ")).Select(line => line.Substring(line.IndexOf("from"))));
        }

        [Fact]
        public void WorkspaceWithoutBackgroundIsRefusedAndEmptyBackgroundAutoSizesThePage()
        {
            // A workspace with no backgroundURL entry is refused before anything is saved, and
            // Visio is still quit.
            using (var server = new StandIn(VariantStandIn("")))
            {
                Assert.Throws<WorkspaceNotInitializedException>(() => RunProgram(server.Host, outFolder, "none.vsd"));
            }
            Assert.False(File.Exists(outFolder + "none.vsd"));
            Assert.Equal(0, Microsoft.Office.Interop.Visio.InvisibleApp.Running);
            // Emptied so the next VariantStandIn can copy into the same folder, since File.Copy
            // does not overwrite.
            Directory.Delete(outFolder + "server", true);
            using (var server = new StandIn(VariantStandIn("\"backgroundURL\": \"\",")))
            {
                RunProgram(server.Host, outFolder, "blank.vsd");
            }
            string[] drawing = File.ReadAllLines(outFolder + "blank.vsd");
            Assert.StartsWith("page AutoSize=True", drawing[0]);
            // With no background image the Scanner becomes shape 1.
            Assert.StartsWith("1 oval text=\"Scanner\"", drawing[1]);
        }

        [Fact]
        public void WindowFillsFieldsFromSettingsAndSavesEdits()
        {
            // Saved before the form is made, so its load reads this folder.
            Settings.Default.outFilePath = outFolder;
            Settings.Default.Save();
            using (var form = new MainForm())
            {
                form.Show();
                Assert.Equal(Settings.Default.urlString, Field<TextBox>(form, "urlTB").Text);
                Assert.Equal(outFolder, Field<TextBox>(form, "pathTB").Text);
                Assert.Equal(Settings.Default.fileName, Field<TextBox>(form, "fileTB").Text);
                Field<TextBox>(form, "fileTB").Text = "edited.vsd";
            }
            // Reload reads the saved settings back, so this passes only if the edit was saved, not
            // just set in memory.
            Settings.Default.Reload();
            Assert.Equal("edited.vsd", Settings.Default.fileName);
        }

        [Fact]
        public void WindowExportsAndShowsWhenItFails()
        {
            using (var server = new StandIn(StandInFolder))
            using (var form = new MainForm())
            {
                form.Show();
                Field<TextBox>(form, "urlTB").Text = server.Host;
                Field<TextBox>(form, "pathTB").Text = outFolder;
                Field<TextBox>(form, "fileTB").Text = "window.vsd";
                Field<Button>(form, "CreateVisioFileBtn").PerformClick();
                // the export runs beside the window, which shows that it is busy
                Assert.False(Field<Button>(form, "CreateVisioFileBtn").Enabled);
                Assert.Equal("Processing...", Field<Label>(form, "ExportMessageLbl").Text);
                // Closing during an export must leave the window open.
                form.Close();
                Assert.True(form.Visible);
                WaitForExport(form);
                Assert.Equal("Export complete.", Field<Label>(form, "ExportMessageLbl").Text);
                Assert.Contains("text=\"Operator HMI\"", File.ReadAllText(outFolder + "window.vsd"));

                // An empty host must make the export fail and say so.
                Field<TextBox>(form, "urlTB").Text = "";
                Field<Button>(form, "CreateVisioFileBtn").PerformClick();
                WaitForExport(form);
                Assert.Equal("Export failed, please try again.", Field<Label>(form, "ExportMessageLbl").Text);
            }
        }
    }
}
