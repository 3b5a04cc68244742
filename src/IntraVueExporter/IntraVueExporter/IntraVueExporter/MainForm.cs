using System;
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



        private void CreateVisioFileBtn_Click(object sender, EventArgs e)
        {
            this.ExportMessageLbl.Text = Config.processingInfo;

            try
            {
                var visio = new VisioBuilder(urlTB.Text, pathTB.Text, fileTB.Text);
            }
            catch (Exception err)
            {
                this.ExportMessageLbl.Text = Config.exportFailed;
                Console.WriteLine(err);
            }

        }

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

        private void ExportMessageLbl_Click(object sender, EventArgs e)
        {

        }
    }
}
