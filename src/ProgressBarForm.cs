using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C_PSRenamer
{
    public class ProgressBarForm : Form
    {
        private ProgressBar progressBar1;
        private BackgroundWorker backgroundWorker1;

        /// <summary>
        /// Internal so ThreadProg can set the file text before the form is shown.
        /// </summary>
        internal Label InfoText;

        private System.ComponentModel.IContainer components = null;


        public ProgressBarForm()
        {
            InitializeComponent();
            // The worker starts in the constructor, before ShowDialog, so the bar animates as soon
            // as the form exists. The handle is made here, on the form's own thread, so the worker's
            // events can be handed to it before ShowDialog.
            CreateHandle();
            ProgressBarStart();
        }

        private void ProgressBarStart()
        {
            backgroundWorker1.RunWorkerAsync();
        }

        private void BackgroundWorker1DoWork(object sender, DoWorkEventArgs e)
        {
            while (!ProStilRenProg.ThreadStop)
            {
                // The worker runs on another thread than the form's; the bar is changed on the form's.
                progressBar1.BeginInvoke(new MethodInvoker(() => progressBar1.Style = ProgressBarStyle.Marquee));
                for (int loop = 1; loop <= 100; loop++)
                {
                    System.Threading.Thread.Sleep(15);
                    backgroundWorker1.ReportProgress(loop);
                    progressBar1.BeginInvoke(new MethodInvoker(progressBar1.Invalidate));
                    // Setting the counter to 100 ends the inner loop after this step, so the bar
                    // reacts to ThreadStop within about 15 ms instead of finishing a full cycle.
                    if (ProStilRenProg.ThreadStop) loop = 100;
                }
            }
        }

        private void BackgroundWorker1ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Mono raises the worker's events on another thread than the form's; hand them over.
            if (InvokeRequired) { BeginInvoke(new ProgressChangedEventHandler(BackgroundWorker1ProgressChanged), sender, e); return; }
            progressBar1.Value = e.ProgressPercentage;
        }

        private void BackgroundWorker1RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (InvokeRequired) { BeginInvoke(new RunWorkerCompletedEventHandler(BackgroundWorker1RunWorkerCompleted), sender, e); return; }
            // Hiding the modal form ends its ShowDialog call in ThreadProg, which lets that thread
            // finish. Mono enables the forms that ShowDialog disabled only for a DialogResult.
            DialogResult = DialogResult.OK;
            this.Hide();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.InfoText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 23);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(304, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.BackgroundWorker1ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1RunWorkerCompleted);
            // 
            // InfoText
            // 

            this.InfoText.Font = new Font("BankGothic Lt BT", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            
            this.InfoText.AutoSize = true;
            this.InfoText.Location = new System.Drawing.Point(12, 63);
            this.InfoText.Name = "InfoText";
            this.InfoText.Size = new System.Drawing.Size(305, 14);
            this.InfoText.TabIndex = 1;
            this.InfoText.Text = "Die Zeichnungsdatenbank wird gelesen";


            // 
            // ProgressBarForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(227, 245, 255);
            this.ClientSize = new System.Drawing.Size(328, 107);
            this.ControlBox = false;
            this.Controls.Add(this.InfoText);
            this.Controls.Add(this.progressBar1);
            this.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBarForm";
            this.Opacity = 0.85;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.TransparencyKey = System.Drawing.Color.White;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
