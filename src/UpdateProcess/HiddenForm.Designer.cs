namespace Jaltavia.EditVoicepack.UpdateProcess
{
	partial class HiddenForm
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
			this.label3 = new System.Windows.Forms.Label();
			this.fsPathLabel = new System.Windows.Forms.Label();
			this.pipeNameLabel = new System.Windows.Forms.Label();
			this.apiVersionLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.msgTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "API Version:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(13, 37);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(62, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Pipe Name:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(13, 61);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(106, 13);
			this.label3.TabIndex = 2;
			this.label3.Text = "Flight Simulator Path:";
			// 
			// fsPathLabel
			// 
			this.fsPathLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fsPathLabel.AutoEllipsis = true;
			this.fsPathLabel.Location = new System.Drawing.Point(125, 61);
			this.fsPathLabel.Name = "fsPathLabel";
			this.fsPathLabel.Size = new System.Drawing.Size(351, 13);
			this.fsPathLabel.TabIndex = 3;
			this.fsPathLabel.Text = "label4";
			// 
			// pipeNameLabel
			// 
			this.pipeNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pipeNameLabel.AutoEllipsis = true;
			this.pipeNameLabel.Location = new System.Drawing.Point(125, 37);
			this.pipeNameLabel.Name = "pipeNameLabel";
			this.pipeNameLabel.Size = new System.Drawing.Size(351, 13);
			this.pipeNameLabel.TabIndex = 4;
			this.pipeNameLabel.Text = "label4";
			// 
			// apiVersionLabel
			// 
			this.apiVersionLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.apiVersionLabel.AutoEllipsis = true;
			this.apiVersionLabel.Location = new System.Drawing.Point(125, 13);
			this.apiVersionLabel.Name = "apiVersionLabel";
			this.apiVersionLabel.Size = new System.Drawing.Size(351, 13);
			this.apiVersionLabel.TabIndex = 5;
			this.apiVersionLabel.Text = "label4";
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(12, 229);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(464, 23);
			this.progressBar.TabIndex = 8;
			// 
			// msgTextBox
			// 
			this.msgTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.msgTextBox.Location = new System.Drawing.Point(12, 86);
			this.msgTextBox.Multiline = true;
			this.msgTextBox.Name = "msgTextBox";
			this.msgTextBox.ReadOnly = true;
			this.msgTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.msgTextBox.Size = new System.Drawing.Size(464, 137);
			this.msgTextBox.TabIndex = 9;
			// 
			// HiddenForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(488, 264);
			this.Controls.Add(this.msgTextBox);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.apiVersionLabel);
			this.Controls.Add(this.pipeNameLabel);
			this.Controls.Add(this.fsPathLabel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "HiddenForm";
			this.ShowInTaskbar = false;
			this.Text = "EditVoicepack Updater";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Load += new System.EventHandler(this.HiddenForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label fsPathLabel;
		private System.Windows.Forms.Label pipeNameLabel;
		private System.Windows.Forms.Label apiVersionLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.TextBox msgTextBox;
	}
}
