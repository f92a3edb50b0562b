namespace LanraBex.GG.PlayerControl
{
    partial class UniCameraControl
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
            this.timerPlayback = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerPlayback
            // 
            this.timerPlayback.Interval = 1000;
            // 
            // UniCameraControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.Name = "UniCameraControl";
            this.Size = new System.Drawing.Size(402, 280);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Timer timerPlayback;
    }
}
