/*
 * Shows a borderless, topmost wait dialog while a supplied handler runs on a background thread,
 * then reports any failure back to the caller. Run calls ShowDialog, whose Load starts a worker
 * thread. The worker marshals Show and later Close through Invoke, runs the handler in between
 * with null sender and arguments, and records any exception. Closing lets ShowDialog return, so
 * Run can rethrow.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.ExceptionServices;

namespace BraveVel
{
    public class WaitForm : Form
    {
        private delegate void ShowProgressDelegate();

        private PictureBox pictureBox1;
        private Label lblMsg;
        private IContainer components = null;

        private EventHandler doSomething;
        /// <summary>
        /// Written by the worker thread and read by Run only after ShowDialog returns; null means
        /// the handler finished normally or was never set.
        /// </summary>
        private ExceptionDispatchInfo error;

        public event EventHandler OnDoSomething
        {
            add
            {
                this.doSomething += value;
            }
            remove
            {
                this.doSomething -= value;
            }
        }

        public WaitForm()
        {
            InitializeComponent();
        }

        public WaitForm(EventHandler function)
            : this()
        {
            this.doSomething = function;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WaitForm));
            this.pictureBox1 = new PictureBox();
            this.lblMsg = new Label();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = ImageLayout.Center;
            this.pictureBox1.Dock = DockStyle.Bottom;
            this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            this.pictureBox1.Location = new Point(0, 23);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(255, 58);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.UseWaitCursor = true;
            // 
            // lblMsg
            // 
            this.lblMsg.Dock = DockStyle.Top;
            this.lblMsg.Font = new Font("宋体", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.lblMsg.Location = new Point(0, 0);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new Size(255, 31);
            this.lblMsg.TabIndex = 4;
            this.lblMsg.Text = "数据处理中，请耐心等待……";
            this.lblMsg.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // WaitForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.LightCyan;
            this.ClientSize = new Size(255, 81);
            this.Controls.Add(this.lblMsg);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "WaitForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "数据处理中，请耐心等待……";
            this.TopMost = true;
            this.Load += new EventHandler(this.WaitForm_Load);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 窗体加载事件
        /// </summary>
        private void WaitForm_Load(object sender, EventArgs e)
        {
            // Started from Load so the dialog's message loop is already running when the worker
            // calls Invoke. IsBackground keeps this thread from holding the process open.
            Thread thread = new Thread(new ThreadStart(ShowProgress));
            thread.IsBackground = true;
            thread.Start(); 
        }

        /// <summary>
        /// 显示等待窗体
        /// </summary>
        private void ShowProgress()
        {
            this.Invoke(new ShowProgressDelegate(this.Show));
            try
            {
                if (this.doSomething != null)
                {
                    // Runs on the worker thread, not the UI thread.
                    this.doSomething(null, null);
                }
            }
            catch (Exception ex)
            {
                // Kept for Run to throw on the caller's thread once the dialog is closed.
                this.error = ExceptionDispatchInfo.Capture(ex);
            }
            // Reached even when the handler threw, so the dialog always closes and Run returns.
            this.Invoke(new ShowProgressDelegate(this.Close));
        }

        /// <summary>
        /// Blocks the caller until the work completes, and throws what the work threw.
        /// </summary>
        public void Run()
        {
            this.ShowDialog();
            if (this.error != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the worker's original stack
                // trace.
                this.error.Throw();
            }
        }
    }
}
