using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace TrayCopyAgent
{
    internal class AboutBox : Form
    {
        private Label labelCopyright;
        private Label labelProductName;
        private Label labelProductVersion;
        private Label labelProductDate;
        private Label labelVendor;
        private Label label4;
        private Label label5;
        private Label label7;
        private Button button1;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private Options m_appOptions;
        private System.ComponentModel.IContainer components = null;

        public AboutBox(ref Options a_options, bool bRemote)
        {
            m_appOptions = a_options;
            // Must run before the labels are filled in, since it creates them; it also sets a
            // designer title that the lines below replace.
            InitializeComponent();

            if (bRemote)
                Text = String.Format("About {0} :: REMOTE", AssemblyTitle);
            else
                Text = String.Format("About {0}", AssemblyTitle);

            // These come from Options, not from the assembly, so changing the assembly version does
            // not change what the dialog shows.
            labelProductName.Text = Options.productName;
            labelProductVersion.Text = Options.productVersion;
            labelProductDate.Text = Options.productDate;
            labelVendor.Text = AssemblyCompany;
            labelCopyright.Text = AssemblyCopyright;
        }

        public string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // Uses the first title attribute if its text is non-empty; otherwise falls back to
                // the assembly file name, so a CodeBase ending in Agent.exe gives Agent.
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                    return "";
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                    return "";
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                    return "";
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                    return "";
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        private void labelCompanyName_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Closing ends ShowDialog in the caller, which then disposes the form.
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components are only disposed on the explicit Dispose path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places every control at fixed pixel positions in a 589 by 421 client area and wires the
        /// OK click. Controls added earlier sit in front, so the splash picture, added last, lies
        /// behind the transparent labels and the button. The form icon is loaded from the form's
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            labelCopyright = new Label();
            labelProductName = new Label();
            labelProductVersion = new Label();
            labelProductDate = new Label();
            labelVendor = new Label();
            label4 = new Label();
            label5 = new Label();
            label7 = new Label();
            button1 = new Button();
            pictureBox1 = new PictureBox();
            pictureBox2 = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
            SuspendLayout();
            // 
            // labelCopyright
            // 
            labelCopyright.AutoSize = true;
            labelCopyright.BackColor = Color.Transparent;
            labelCopyright.BorderStyle = BorderStyle.Fixed3D;
            labelCopyright.Font = new Font("Arial", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelCopyright.ForeColor = Color.Blue;
            labelCopyright.Location = new Point(18, 379);
            labelCopyright.MinimumSize = new Size(460, 25);
            labelCopyright.Name = "labelCopyright";
            labelCopyright.Size = new Size(460, 25);
            labelCopyright.TabIndex = 0;
            labelCopyright.Text = "Copyright";
            labelCopyright.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelProductName
            // 
            labelProductName.AutoSize = true;
            labelProductName.BackColor = Color.Transparent;
            labelProductName.BorderStyle = BorderStyle.Fixed3D;
            labelProductName.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelProductName.ForeColor = SystemColors.WindowText;
            labelProductName.Location = new Point(187, 5);
            labelProductName.MinimumSize = new Size(210, 25);
            labelProductName.Name = "labelProductName";
            labelProductName.Size = new Size(210, 25);
            labelProductName.TabIndex = 1;
            labelProductName.Text = "label1";
            labelProductName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelProductVersion
            // 
            labelProductVersion.AutoSize = true;
            labelProductVersion.BackColor = Color.Transparent;
            labelProductVersion.BorderStyle = BorderStyle.Fixed3D;
            labelProductVersion.Location = new Point(187, 41);
            labelProductVersion.MinimumSize = new Size(100, 25);
            labelProductVersion.Name = "labelProductVersion";
            labelProductVersion.Size = new Size(100, 25);
            labelProductVersion.TabIndex = 2;
            labelProductVersion.Text = "label1";
            labelProductVersion.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelProductDate
            // 
            labelProductDate.AutoSize = true;
            labelProductDate.BackColor = Color.Transparent;
            labelProductDate.BorderStyle = BorderStyle.Fixed3D;
            labelProductDate.Location = new Point(296, 41);
            labelProductDate.MinimumSize = new Size(100, 25);
            labelProductDate.Name = "labelProductDate";
            labelProductDate.Size = new Size(100, 25);
            labelProductDate.TabIndex = 3;
            labelProductDate.Text = "label1";
            labelProductDate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelVendor
            // 
            labelVendor.AutoSize = true;
            labelVendor.BackColor = Color.Transparent;
            labelVendor.BorderStyle = BorderStyle.Fixed3D;
            labelVendor.Location = new Point(187, 77);
            labelVendor.MinimumSize = new Size(210, 25);
            labelVendor.Name = "labelVendor";
            labelVendor.Size = new Size(210, 25);
            labelVendor.TabIndex = 4;
            labelVendor.Text = "label1";
            labelVendor.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.BackColor = Color.Transparent;
            label4.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label4.Location = new Point(12, 8);
            label4.Name = "label4";
            label4.Size = new Size(116, 16);
            label4.TabIndex = 5;
            label4.Text = "PRODUCT NAME:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.BackColor = Color.Transparent;
            label5.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label5.Location = new Point(12, 44);
            label5.Name = "label5";
            label5.Size = new Size(137, 16);
            label5.TabIndex = 5;
            label5.Text = "PRODUCT VERSION:";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.BackColor = Color.Transparent;
            label7.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label7.Location = new Point(12, 80);
            label7.Name = "label7";
            label7.Size = new Size(133, 16);
            label7.TabIndex = 5;
            label7.Text = "PRODUCT VENDOR:";
            // 
            // button1
            // 
            button1.Location = new Point(495, 383);
            button1.Name = "button1";
            button1.Size = new Size(75, 23);
            button1.TabIndex = 6;
            button1.Text = "OK";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // pictureBox1
            // 
            pictureBox1.Image = TrayCopyAgent.Properties.Resources.pelnovo_splash;
            pictureBox1.InitialImage = null;
            pictureBox1.Location = new Point(-7, 105);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(595, 316);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 7;
            pictureBox1.TabStop = false;
            // 
            // pictureBox2
            // 
            pictureBox2.Image = TrayCopyAgent.Properties.Resources.marine_logo;
            pictureBox2.Location = new Point(403, 5);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new Size(180, 95);
            pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox2.TabIndex = 8;
            pictureBox2.TabStop = false;
            // 
            // AboutBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.LightGray;
            BackgroundImageLayout = ImageLayout.Center;
            ClientSize = new Size(589, 421);
            Controls.Add(pictureBox2);
            Controls.Add(button1);
            Controls.Add(label7);
            Controls.Add(label5);
            Controls.Add(label4);
            Controls.Add(labelVendor);
            Controls.Add(labelProductDate);
            Controls.Add(labelProductVersion);
            Controls.Add(labelProductName);
            Controls.Add(labelCopyright);
            Controls.Add(pictureBox1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AboutBox";
            Padding = new Padding(9);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Black Box Copy Agent  (C) 2024  PelnoVo Ltd ... About";
            ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
