namespace Telnoren.CMS.SiteConverter.Winform
{
    partial class Form1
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnParse = new System.Windows.Forms.Button();
            this.txtOutput = new System.Windows.Forms.TextBox();
            this.btnSelectOutput = new System.Windows.Forms.Button();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.btnSelectDirectory = new System.Windows.Forms.Button();
            this.btnSelectZipfile = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkExceptions = new System.Windows.Forms.CheckBox();
            this.cmbParserType = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.chkRemoveMarkers = new System.Windows.Forms.CheckBox();
            this.cmbEncoding = new System.Windows.Forms.ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "HTML Template:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(107, 12);
            this.label2.TabIndex = 1;
            this.label2.Text = "Output Directory:";
            // 
            // btnParse
            // 
            this.btnParse.Location = new System.Drawing.Point(545, 164);
            this.btnParse.Name = "btnParse";
            this.btnParse.Size = new System.Drawing.Size(75, 23);
            this.btnParse.TabIndex = 8;
            this.btnParse.Text = "Parse";
            this.btnParse.UseVisualStyleBackColor = true;
            this.btnParse.Click += new System.EventHandler(this.btnParse_Click);
            // 
            // txtOutput
            // 
            this.txtOutput.Location = new System.Drawing.Point(9, 80);
            this.txtOutput.Name = "txtOutput";
            this.txtOutput.Size = new System.Drawing.Size(465, 21);
            this.txtOutput.TabIndex = 4;
            // 
            // btnSelectOutput
            // 
            this.btnSelectOutput.Location = new System.Drawing.Point(480, 78);
            this.btnSelectOutput.Name = "btnSelectOutput";
            this.btnSelectOutput.Size = new System.Drawing.Size(117, 23);
            this.btnSelectOutput.TabIndex = 5;
            this.btnSelectOutput.Text = "Select";
            this.btnSelectOutput.UseVisualStyleBackColor = true;
            this.btnSelectOutput.Click += new System.EventHandler(this.btnSelectOutput_Click);
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(9, 32);
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(343, 21);
            this.txtInput.TabIndex = 1;
            // 
            // btnSelectDirectory
            // 
            this.btnSelectDirectory.Location = new System.Drawing.Point(358, 32);
            this.btnSelectDirectory.Name = "btnSelectDirectory";
            this.btnSelectDirectory.Size = new System.Drawing.Size(116, 23);
            this.btnSelectDirectory.TabIndex = 2;
            this.btnSelectDirectory.Text = "Select Directory";
            this.btnSelectDirectory.UseVisualStyleBackColor = true;
            this.btnSelectDirectory.Click += new System.EventHandler(this.btnSelectDirectory_Click);
            // 
            // btnSelectZipfile
            // 
            this.btnSelectZipfile.Location = new System.Drawing.Point(480, 32);
            this.btnSelectZipfile.Name = "btnSelectZipfile";
            this.btnSelectZipfile.Size = new System.Drawing.Size(117, 23);
            this.btnSelectZipfile.TabIndex = 3;
            this.btnSelectZipfile.Text = "Select Zip File";
            this.btnSelectZipfile.UseVisualStyleBackColor = true;
            this.btnSelectZipfile.Click += new System.EventHandler(this.btnSelectZipfile_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtOutput);
            this.groupBox1.Controls.Add(this.btnSelectZipfile);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.btnSelectOutput);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnSelectDirectory);
            this.groupBox1.Controls.Add(this.txtInput);
            this.groupBox1.Location = new System.Drawing.Point(12, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(608, 115);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            // 
            // chkExceptions
            //
            this.chkExceptions.AutoSize = true;
            this.chkExceptions.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkExceptions.Location = new System.Drawing.Point(154, 128);
            this.chkExceptions.Name = "chkExceptions";
            this.chkExceptions.Size = new System.Drawing.Size(126, 16);
            this.chkExceptions.TabIndex = 6;
            this.chkExceptions.Text = "Throw Exceptions:";
            this.chkExceptions.UseVisualStyleBackColor = true;
            this.chkExceptions.CheckedChanged += new System.EventHandler(this.chkExceptions_CheckedChanged);
            // 
            // cmbParserType
            // 
            this.cmbParserType.FormattingEnabled = true;
            this.cmbParserType.Items.AddRange(new object[] {
            "Razor",
            "WebForm",
            "NVelocity"});
            this.cmbParserType.Location = new System.Drawing.Point(386, 125);
            this.cmbParserType.Name = "cmbParserType";
            this.cmbParserType.Size = new System.Drawing.Size(100, 20);
            this.cmbParserType.TabIndex = 7;
            this.cmbParserType.Text = "Razor";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(303, 129);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 12);
            this.label3.TabIndex = 11;
            this.label3.Text = "View Engine:";
            // 
            // chkRemoveMarkers
            // 
            this.chkRemoveMarkers.AutoSize = true;
            this.chkRemoveMarkers.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkRemoveMarkers.Location = new System.Drawing.Point(14, 129);
            this.chkRemoveMarkers.Name = "chkRemoveMarkers";
            this.chkRemoveMarkers.Size = new System.Drawing.Size(114, 16);
            this.chkRemoveMarkers.TabIndex = 12;
            this.chkRemoveMarkers.Text = "Remove Markers:";
            this.chkRemoveMarkers.UseVisualStyleBackColor = true;
            this.chkRemoveMarkers.CheckedChanged += new System.EventHandler(this.chkRemoveMarkers_CheckedChanged);
            // 
            // cmbEncoding
            // 
            this.cmbEncoding.FormattingEnabled = true;
            this.cmbEncoding.Items.AddRange(new object[] {
            "ANSI",
            "Unicode",
            "Unicode big endian",
            "UTF-8"});
            this.cmbEncoding.Location = new System.Drawing.Point(520, 126);
            this.cmbEncoding.Name = "cmbEncoding";
            this.cmbEncoding.Size = new System.Drawing.Size(100, 20);
            this.cmbEncoding.TabIndex = 13;
            this.cmbEncoding.Text = "ANSI";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(660, 223);
            this.Controls.Add(this.cmbEncoding);
            this.Controls.Add(this.chkRemoveMarkers);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbParserType);
            this.Controls.Add(this.chkExceptions);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnParse);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Telnoren.CMS.SiteConverter";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.DoubleClick += new System.EventHandler(this.Form1_DoubleClick);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnParse;
        private System.Windows.Forms.TextBox txtOutput;
        private System.Windows.Forms.Button btnSelectOutput;
        private System.Windows.Forms.TextBox txtInput;
        private System.Windows.Forms.Button btnSelectDirectory;
        private System.Windows.Forms.Button btnSelectZipfile;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox chkExceptions;
        private System.Windows.Forms.ComboBox cmbParserType;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkRemoveMarkers;
        private System.Windows.Forms.ComboBox cmbEncoding;
    }
}
