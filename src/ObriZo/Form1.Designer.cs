namespace ObriZo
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
            this.buttonOpen = new System.Windows.Forms.Button();
            this.buttonStart = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.sp.BaudRate = 115200;
            this.buttonOpen.SetBounds(12, 12, 100, 25);
            this.buttonOpen.Text = "Open image";
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            this.buttonStart.SetBounds(120, 12, 100, 25);
            this.buttonStart.Text = "Start";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            this.labelStatus.SetBounds(12, 45, 360, 40);
            this.progressBar1.SetBounds(12, 90, 360, 20);
            this.progressBar1.Maximum = 0xF00;
            this.timer1.Enabled = true;
            this.timer1.Interval = 100;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.timer2.Enabled = true;
            this.timer2.Interval = 1;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            this.ClientSize = new System.Drawing.Size(384, 122);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.progressBar1);
            this.Text = "ObriZo";
            this.ResumeLayout(false);
        }

        private System.IO.Ports.SerialPort sp;
        private System.Windows.Forms.Button buttonOpen;
        private System.Windows.Forms.Button buttonStart;
        internal System.Windows.Forms.Label labelStatus;
        internal System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
    }
}
