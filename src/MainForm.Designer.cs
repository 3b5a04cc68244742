namespace IntraVUE_plant_layout_exporter
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.urlLbl = new System.Windows.Forms.Label();
            this.urlTB = new System.Windows.Forms.TextBox();
            this.pathLbl = new System.Windows.Forms.Label();
            this.pathTB = new System.Windows.Forms.TextBox();
            this.fileLbl = new System.Windows.Forms.Label();
            this.fileTB = new System.Windows.Forms.TextBox();
            this.CreateVisioFileBtn = new System.Windows.Forms.Button();
            this.ExportMessageLbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // urlLbl
            // 
            this.urlLbl.AutoSize = true;
            this.urlLbl.Location = new System.Drawing.Point(12, 15);
            this.urlLbl.Name = "urlLbl";
            this.urlLbl.Text = "IntraVUE server (host:port)";
            // 
            // urlTB
            // 
            this.urlTB.Location = new System.Drawing.Point(180, 12);
            this.urlTB.Name = "urlTB";
            this.urlTB.Size = new System.Drawing.Size(280, 20);
            this.urlTB.TextChanged += new System.EventHandler(this.urlTB_TextChanged);
            // 
            // pathLbl
            // 
            this.pathLbl.AutoSize = true;
            this.pathLbl.Location = new System.Drawing.Point(12, 45);
            this.pathLbl.Name = "pathLbl";
            this.pathLbl.Text = "Output folder";
            // 
            // pathTB
            // 
            this.pathTB.Location = new System.Drawing.Point(180, 42);
            this.pathTB.Name = "pathTB";
            this.pathTB.Size = new System.Drawing.Size(280, 20);
            this.pathTB.TextChanged += new System.EventHandler(this.pathTB_TextChanged);
            // 
            // fileLbl
            // 
            this.fileLbl.AutoSize = true;
            this.fileLbl.Location = new System.Drawing.Point(12, 75);
            this.fileLbl.Name = "fileLbl";
            this.fileLbl.Text = "File name (.vsd)";
            // 
            // fileTB
            // 
            this.fileTB.Location = new System.Drawing.Point(180, 72);
            this.fileTB.Name = "fileTB";
            this.fileTB.Size = new System.Drawing.Size(280, 20);
            this.fileTB.TextChanged += new System.EventHandler(this.fileTB_TextChanged);
            // 
            // CreateVisioFileBtn
            // 
            this.CreateVisioFileBtn.Location = new System.Drawing.Point(180, 105);
            this.CreateVisioFileBtn.Name = "CreateVisioFileBtn";
            this.CreateVisioFileBtn.Size = new System.Drawing.Size(100, 25);
            this.CreateVisioFileBtn.Text = "Export";
            this.CreateVisioFileBtn.Click += new System.EventHandler(this.CreateVisioFileBtn_Click);
            // 
            // ExportMessageLbl
            // 
            this.ExportMessageLbl.AutoSize = true;
            this.ExportMessageLbl.Location = new System.Drawing.Point(12, 140);
            this.ExportMessageLbl.Name = "ExportMessageLbl";
            this.ExportMessageLbl.Click += new System.EventHandler(this.ExportMessageLbl_Click);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(480, 170);
            this.Controls.Add(this.urlLbl);
            this.Controls.Add(this.urlTB);
            this.Controls.Add(this.pathLbl);
            this.Controls.Add(this.pathTB);
            this.Controls.Add(this.fileLbl);
            this.Controls.Add(this.fileTB);
            this.Controls.Add(this.CreateVisioFileBtn);
            this.Controls.Add(this.ExportMessageLbl);
            this.Name = "MainForm";
            this.Text = "IntraVUE plant layout exporter";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label urlLbl;
        private System.Windows.Forms.TextBox urlTB;
        private System.Windows.Forms.Label pathLbl;
        private System.Windows.Forms.TextBox pathTB;
        private System.Windows.Forms.Label fileLbl;
        private System.Windows.Forms.TextBox fileTB;
        private System.Windows.Forms.Button CreateVisioFileBtn;
        private System.Windows.Forms.Label ExportMessageLbl;
    }
}
