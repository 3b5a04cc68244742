/*
 * Windows form that takes a server address, an output folder and a file name, saves each entry to
 * the application settings as it is typed, and runs the export on a worker thread when the button
 * is pressed. The button's Enabled state doubles as the busy flag, which the closing handler
 * reads.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using IntraVUE_plant_layout_exporter.Properties;

namespace IntraVUE_plant_layout_exporter
{
    public partial class MainForm : Form
    {
        



        public MainForm()
        {
            InitializeComponent();
        }



        /// <summary>
        /// The text boxes are read on the UI thread before Task.Run, because the worker must not
        /// touch controls. An exception from the builder is rethrown by the await, and the only
        /// result is the failure message.
        /// </summary>
        private async void CreateVisioFileBtn_Click(object sender, EventArgs e)
        {
            this.ExportMessageLbl.Text = Config.processingInfo;
            this.CreateVisioFileBtn.Enabled = false;
            string url = urlTB.Text, path = pathTB.Text, file = fileTB.Text;

            try
            {
                await Task.Run(() => new VisioBuilder(url, path, file));
                this.ExportMessageLbl.Text = Config.exportSucceeded;
            }
            catch (Exception err)
            {
                this.ExportMessageLbl.Text = Config.exportFailed;
                Console.WriteLine(err);
            }
            this.CreateVisioFileBtn.Enabled = true;

        }

        /// <summary>
        /// Each keystroke writes and saves the setting, so MainForm_Load restores the last values
        /// at the next start.
        /// </summary>
        private void urlTB_TextChanged(object sender, EventArgs e)
        {
            Settings.Default.urlString = urlTB.Text;
            Settings.Default.Save();
        }


        private void pathTB_TextChanged(object sender, EventArgs e)
        {
            Settings.Default.outFilePath = pathTB.Text;
            Settings.Default.Save();
        }

        private void fileTB_TextChanged(object sender, EventArgs e)
        {
            Settings.Default.fileName = fileTB.Text;
            Settings.Default.Save();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            this.urlTB.Text = Settings.Default.urlString;
            this.pathTB.Text = Settings.Default.outFilePath;
            this.fileTB.Text = Settings.Default.fileName;
        }

        // An export runs beside the window: the window stays until it has ended.
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = !this.CreateVisioFileBtn.Enabled;
        }

        private void ExportMessageLbl_Click(object sender, EventArgs e)
        {

        }
    }
}
