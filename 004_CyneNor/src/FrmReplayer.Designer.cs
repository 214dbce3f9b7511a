namespace CyneNor
{
    partial class FrmReplayer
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
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(770, 424);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.Url = new System.Uri("http://game.cardroom.example/replayer/handHistory.html", System.UriKind.Absolute);
            // 
            // FrmReplayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(770, 424);
            this.Controls.Add(this.webBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximumSize = new System.Drawing.Size(786, 463);
            this.MinimumSize = new System.Drawing.Size(786, 463);
            this.Name = "FrmReplayer";
            this.Text = "Replayer";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmReplayer_FormClosed);
            this.Load += new System.EventHandler(this.FrmReplayer_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.WebBrowser webBrowser1;
    }
}
