/*
 * Shows a modal prompt whose OK and Cancel buttons, also bound to Enter and Escape, close it with
 * their DialogResult, after which the caller reads Password. Masking starts from the constructor
 * flag and then follows the checkbox, and input is capped at DataStore.PwdLen characters.
 */
using System;
using System.Windows.Forms;

namespace PIFile
{
	/// <summary>
	/// Asks for a password. "Hide password" starts as the Options setting; unchecked, the typed
	/// password shows.
	/// </summary>
	internal class PasswordForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label PromptLabel;
		private System.Windows.Forms.TextBox PwdBox;
		private System.Windows.Forms.CheckBox HidePwd;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;

		public PasswordForm(string Prompt, bool bHide)
		{
			InitializeComponent();
			PromptLabel.Text = Prompt;
			HidePwd.Checked = bHide;
			PwdBox.UseSystemPasswordChar = bHide;
		}

		public string Password
		{
			get
			{
				return PwdBox.Text;
			}
		}

		private void InitializeComponent()
		{
			this.PromptLabel = new System.Windows.Forms.Label();
			this.PwdBox = new System.Windows.Forms.TextBox();
			this.HidePwd = new System.Windows.Forms.CheckBox();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// PromptLabel
			// 
			this.PromptLabel.AutoSize = true;
			this.PromptLabel.Location = new System.Drawing.Point(13, 13);
			this.PromptLabel.Name = "PromptLabel";
			this.PromptLabel.TabIndex = 0;
			// 
			// PwdBox
			// 
			this.PwdBox.Location = new System.Drawing.Point(16, 32);
			this.PwdBox.MaxLength = DataStore.PwdLen;
			this.PwdBox.Name = "PwdBox";
			this.PwdBox.Size = new System.Drawing.Size(261, 21);
			this.PwdBox.TabIndex = 1;
			// 
			// HidePwd
			// 
			this.HidePwd.AutoSize = true;
			this.HidePwd.Location = new System.Drawing.Point(16, 59);
			this.HidePwd.Name = "HidePwd";
			this.HidePwd.TabIndex = 2;
			this.HidePwd.Text = "&Hide password";
			this.HidePwd.UseVisualStyleBackColor = true;
			this.HidePwd.CheckedChanged += new System.EventHandler(this.HidePwd_CheckedChanged);
			// 
			// OKBtn
			// 
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.Location = new System.Drawing.Point(283, 10);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(88, 24);
			this.OKBtn.TabIndex = 3;
			this.OKBtn.Text = "OK";
			this.OKBtn.UseVisualStyleBackColor = true;
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(283, 37);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(88, 24);
			this.CancelBtn.TabIndex = 4;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.UseVisualStyleBackColor = true;
			// 
			// PasswordForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(383, 88);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.HidePwd);
			this.Controls.Add(this.PwdBox);
			this.Controls.Add(this.PromptLabel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PasswordForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Password";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void HidePwd_CheckedChanged(object sender, System.EventArgs e)
		{
			PwdBox.UseSystemPasswordChar = HidePwd.Checked;
		}
	}
}
