/*
 * Downloads one URL to a file path in a modal dialog. The download starts once the form is shown,
 * progress events move the bar, and the completion handler sets the result: OK on success, Cancel
 * after a warning on error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace IBuilder
{
    /// <summary>Downloads a file with progress; closes with OK once it is done.</summary>
    public class FormDownload : Form
    {
        string url;
        string filepath;
        WebClient client;

        private Label labelUrl;
        private ProgressBar progressBar1;
        private Button buttonCancel;

        public FormDownload(string url, string filepath)
        {
            this.url = url;
            this.filepath = filepath;
            InitializeComponent();
            labelUrl.Text = url;
        }

        private void FormDownload_Shown(object sender, EventArgs e)
        {
            client = new WebClient();
            // WebClient raises its async events on the thread that started the call, here the UI
            // thread, so the bar is set directly.
            client.DownloadProgressChanged += (s, ev) => progressBar1.Value = ev.ProgressPercentage;
            client.DownloadFileCompleted += client_DownloadFileCompleted;
            client.DownloadFileAsync(new Uri(url), filepath);
        }

        void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A cancelled download sets no result here, because buttonCancel_Click has already set
            // Cancel.
            if (e.Cancelled)
                return;
            if (e.Error != null)
            {
                MessageBox.Show("Download failed: " + e.Error.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                DialogResult = DialogResult.Cancel;
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // CancelAsync stops the transfer; the completion handler still fires with Cancelled
            // set.
            if (client != null)
                client.CancelAsync();
            DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.labelUrl = new Label();
            this.progressBar1 = new ProgressBar();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.labelUrl.AutoEllipsis = true;
            this.labelUrl.Location = new Point(12, 12);
            this.labelUrl.Name = "labelUrl";
            this.labelUrl.Size = new Size(400, 20);
            this.progressBar1.Location = new Point(12, 38);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(400, 20);
            this.buttonCancel.Location = new Point(337, 68);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.ClientSize = new Size(425, 100);
            this.Controls.Add(this.labelUrl);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDownload";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Downloading";
            this.Shown += new EventHandler(this.FormDownload_Shown);
            this.ResumeLayout(false);
        }
    }
}
