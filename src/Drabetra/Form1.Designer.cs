namespace Drabetra
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sp = new System.IO.Ports.SerialPort(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.labelCyl = new System.Windows.Forms.Label();
            this.numericUpDownCyl = new System.Windows.Forms.NumericUpDown();
            this.labelHP = new System.Windows.Forms.Label();
            this.numericUpDownHP = new System.Windows.Forms.NumericUpDown();
            this.buttonSAutoTuningN = new System.Windows.Forms.Button();
            this.buttonATNextN = new System.Windows.Forms.Button();
            this.GlabelBenzinInjTime = new System.Windows.Forms.Label();
            this.labelMaxPetrolTime = new System.Windows.Forms.Label();
            this.labelKoef = new System.Windows.Forms.Label();
            this.numericUpDownWorkPress = new System.Windows.Forms.NumericUpDown();
            this.labelKoef2 = new System.Windows.Forms.Label();
            this.checkBoxRPM2 = new System.Windows.Forms.CheckBox();
            this.checkBoxFG = new System.Windows.Forms.CheckBox();
            this.checkBoxOBDAdapt = new System.Windows.Forms.CheckBox();
            this.radioButtonPCC_off = new System.Windows.Forms.RadioButton();
            this.checkedListBox3 = new System.Windows.Forms.CheckedListBox();
            this.dataGridViewMAP = new System.Windows.Forms.DataGridView();
            this.SuspendLayout();
            this.sp.BaudRate = 57600;
            this.timer1.Enabled = true;
            this.timer1.Interval = 100;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.labelCyl.SetBounds(12, 14, 65, 20);
            this.labelCyl.Text = "Cylinders";
            this.Controls.Add(this.labelCyl);
            this.numericUpDownCyl.SetBounds(80, 12, 50, 20);
            this.numericUpDownCyl.Maximum = 16;
            this.Controls.Add(this.numericUpDownCyl);
            this.labelHP.SetBounds(140, 14, 75, 20);
            this.labelHP.Text = "Power (HP)";
            this.Controls.Add(this.labelHP);
            this.numericUpDownHP.SetBounds(215, 12, 60, 20);
            this.numericUpDownHP.Maximum = 1000;
            this.Controls.Add(this.numericUpDownHP);
            this.buttonSAutoTuningN.SetBounds(290, 10, 80, 25);
            this.buttonSAutoTuningN.Click += new System.EventHandler(this.buttonSAutoTuningN_Click);
            this.Controls.Add(this.buttonSAutoTuningN);
            this.buttonATNextN.SetBounds(380, 10, 80, 25);
            this.buttonATNextN.Text = "Next";
            this.buttonATNextN.Visible = false;
            this.buttonATNextN.Click += new System.EventHandler(this.buttonATNextN_Click);
            this.Controls.Add(this.buttonATNextN);
            this.GlabelBenzinInjTime.SetBounds(12, 45, 80, 20);
            this.Controls.Add(this.GlabelBenzinInjTime);
            this.labelMaxPetrolTime.SetBounds(100, 45, 80, 20);
            this.labelMaxPetrolTime.Visible = false;
            this.Controls.Add(this.labelMaxPetrolTime);
            this.labelKoef.SetBounds(190, 45, 100, 20);
            this.Controls.Add(this.labelKoef);
            this.numericUpDownWorkPress.SetBounds(300, 43, 60, 20);
            this.numericUpDownWorkPress.DecimalPlaces = 2;
            this.numericUpDownWorkPress.Increment = 0.01M;
            this.numericUpDownWorkPress.Maximum = 6;
            this.Controls.Add(this.numericUpDownWorkPress);
            this.labelKoef2.SetBounds(12, 75, 450, 30);
            this.Controls.Add(this.labelKoef2);
            this.checkBoxRPM2.SetBounds(12, 110, 70, 20);
            this.checkBoxRPM2.Text = "RPM2";
            this.Controls.Add(this.checkBoxRPM2);
            this.checkBoxFG.SetBounds(90, 110, 70, 20);
            this.checkBoxFG.Text = "FG";
            this.Controls.Add(this.checkBoxFG);
            this.checkBoxOBDAdapt.SetBounds(170, 110, 120, 20);
            this.checkBoxOBDAdapt.Text = "OBD adaptation";
            this.checkBoxOBDAdapt.Checked = true;
            this.Controls.Add(this.checkBoxOBDAdapt);
            this.radioButtonPCC_off.SetBounds(300, 110, 100, 20);
            this.radioButtonPCC_off.Text = "PCC off";
            this.Controls.Add(this.radioButtonPCC_off);
            this.checkedListBox3.SetBounds(12, 140, 120, 40);
            this.checkedListBox3.Items.AddRange(new object[] { "Manual map", "Automap" });
            this.checkedListBox3.SelectedIndexChanged += new System.EventHandler(this.checkedListBox3_SelectedIndexChanged);
            this.Controls.Add(this.checkedListBox3);
            this.dataGridViewMAP.SetBounds(12, 300, 450, 382);
            this.dataGridViewMAP.AllowUserToAddRows = false;
            this.dataGridViewMAP.ReadOnly = true;
            this.dataGridViewMAP.RowHeadersVisible = false;
            this.dataGridViewMAP.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewMAP.ColumnCount = 12;
            this.dataGridViewMAP.RowCount = 16;
            this.Controls.Add(this.dataGridViewMAP);
            this.ClientSize = new System.Drawing.Size(474, 694);
            this.Text = "Drabetra";
            this.ResumeLayout(false);
        }

        private System.IO.Ports.SerialPort sp;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label labelCyl;
        internal System.Windows.Forms.NumericUpDown numericUpDownCyl;
        private System.Windows.Forms.Label labelHP;
        internal System.Windows.Forms.NumericUpDown numericUpDownHP;
        internal System.Windows.Forms.Button buttonSAutoTuningN;
        internal System.Windows.Forms.Button buttonATNextN;
        internal System.Windows.Forms.Label GlabelBenzinInjTime;
        internal System.Windows.Forms.Label labelMaxPetrolTime;
        internal System.Windows.Forms.Label labelKoef;
        internal System.Windows.Forms.NumericUpDown numericUpDownWorkPress;
        internal System.Windows.Forms.Label labelKoef2;
        internal System.Windows.Forms.CheckBox checkBoxRPM2;
        internal System.Windows.Forms.CheckBox checkBoxFG;
        internal System.Windows.Forms.CheckBox checkBoxOBDAdapt;
        internal System.Windows.Forms.RadioButton radioButtonPCC_off;
        internal System.Windows.Forms.CheckedListBox checkedListBox3;
        internal System.Windows.Forms.DataGridView dataGridViewMAP;
    }
}
