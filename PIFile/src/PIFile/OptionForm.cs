/*
 * Options dialog that shows the settings held in a Configs object and writes them back to it.
 * OptionForm_Load fills the controls from Conf, and OKBtn_Click copies them back; Cancel skips
 * that copy. Lock time is offered as whole minutes and kept in Conf as milliseconds. The XML
 * export encoding is kept as an index into XmlEncoding.Types. The data file location reset goes
 * straight to Conf when its button is clicked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PIFile
{
	/// <summary>
	/// Summary description for OptionForm.
	/// </summary>
	internal class OptionForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox TimedLock;
		private System.Windows.Forms.ComboBox LockTime;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button OKBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.CheckBox HidePwd;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox XmlEncode;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Button ResetLocBtn;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private Configs Conf;

		/// <summary>
		/// The form writes straight into ConfIn, but only OK copies the control values back; Cancel
		/// leaves Conf as it was.
		/// </summary>
		public OptionForm(Configs ConfIn)
		{
			Conf = ConfIn;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only when disposing is true, that is, on an explicit
			// Dispose rather than from a finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.LockTime = new System.Windows.Forms.ComboBox();
			this.TimedLock = new System.Windows.Forms.CheckBox();
			this.HidePwd = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.XmlEncode = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.OKBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.ResetLocBtn = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.LockTime);
			this.groupBox1.Controls.Add(this.TimedLock);
			this.groupBox1.Controls.Add(this.HidePwd);
			this.groupBox1.Location = new System.Drawing.Point(13, 13);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(259, 81);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Security";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(191, 45);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(44, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "minutes";
			// 
			// LockTime
			// 
			this.LockTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LockTime.FormattingEnabled = true;
			this.LockTime.Items.AddRange(new object[] {
														 "1",
														 "2",
														 "3",
														 "5",
														 "10",
														 "20",
														 "30"});
			this.LockTime.Location = new System.Drawing.Point(125, 42);
			this.LockTime.Name = "LockTime";
			this.LockTime.Size = new System.Drawing.Size(60, 21);
			this.LockTime.TabIndex = 2;
			// 
			// TimedLock
			// 
			this.TimedLock.AutoSize = true;
			this.TimedLock.Location = new System.Drawing.Point(15, 44);
			this.TimedLock.Name = "TimedLock";
			this.TimedLock.Size = new System.Drawing.Size(113, 17);
			this.TimedLock.TabIndex = 1;
			this.TimedLock.Text = "&Lock if inactive for";
			this.TimedLock.UseVisualStyleBackColor = true;
			this.TimedLock.CheckedChanged += new System.EventHandler(this.TimedLock_CheckedChanged);
			// 
			// HidePwd
			// 
			this.HidePwd.AutoSize = true;
			this.HidePwd.Location = new System.Drawing.Point(15, 20);
			this.HidePwd.Name = "HidePwd";
			this.HidePwd.Size = new System.Drawing.Size(148, 17);
			this.HidePwd.TabIndex = 0;
			this.HidePwd.Text = "&Hide password by default";
			this.HidePwd.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.XmlEncode);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Location = new System.Drawing.Point(13, 100);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(259, 79);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "XML Export";
			// 
			// XmlEncode
			// 
			this.XmlEncode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.XmlEncode.FormattingEnabled = true;
			this.XmlEncode.Location = new System.Drawing.Point(75, 28);
			this.XmlEncode.Name = "XmlEncode";
			this.XmlEncode.Size = new System.Drawing.Size(160, 21);
			this.XmlEncode.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 31);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(54, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "&Encoding:";
			// 
			// OKBtn
			// 
			this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OKBtn.Location = new System.Drawing.Point(279, 13);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(88, 24);
			this.OKBtn.TabIndex = 2;
			this.OKBtn.Text = "OK";
			this.OKBtn.UseVisualStyleBackColor = true;
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(279, 41);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(88, 24);
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.ResetLocBtn);
			this.groupBox3.Location = new System.Drawing.Point(13, 185);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(259, 70);
			this.groupBox3.TabIndex = 4;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Data File Location";
			// 
			// ResetLocBtn
			// 
			this.ResetLocBtn.Location = new System.Drawing.Point(141, 29);
			this.ResetLocBtn.Name = "ResetLocBtn";
			this.ResetLocBtn.Size = new System.Drawing.Size(94, 24);
			this.ResetLocBtn.TabIndex = 0;
			this.ResetLocBtn.Text = "&Reset";
			this.ResetLocBtn.UseVisualStyleBackColor = true;
			this.ResetLocBtn.Click += new System.EventHandler(this.ResetLocBtn_Click);
			// 
			// OptionForm
			// 
			this.AcceptButton = this.OKBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(385, 267);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OKBtn);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options...";
			this.Load += new System.EventHandler(this.OptionForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Events
		private void OptionForm_Load(object sender, System.EventArgs e)
		{
			// Items must exist before SelectedIndex is set. Conf.XmlEncoding is an index into
			// XmlEncoding.Types, so the combo order must match that array.
			XmlEncode.Items.AddRange(XmlEncoding.Types);
			XmlEncode.SelectedIndex = Conf.XmlEncoding;

			TimedLock.Checked = Conf.TimedLock;
			HidePwd.Checked = Conf.HidePassword;
			
			// Maps stored milliseconds back to a combo index, following the order of the LockTime
			// items; e.g. 300000 ms is 5 minutes, item 3. Any other value leaves nothing selected.
			switch (Conf.LockTime) 
			{
				case 300000:
					LockTime.SelectedIndex = 3;
					break;
				case 60000:
					LockTime.SelectedIndex = 0;
					break;
				case 120000:
					LockTime.SelectedIndex = 1;
					break;
				case 180000:
					LockTime.SelectedIndex = 2;
					break;
				case 600000:
					LockTime.SelectedIndex = 4;
					break;
				case 1200000:
					LockTime.SelectedIndex = 5;
					break;
				case 1800000:
					LockTime.SelectedIndex = 6;
					break;
			}

			// The lock time can only be edited while timed locking is on.
			LockTime.Enabled = TimedLock.Checked;
		}

		/// <summary>
		/// OKBtn has DialogResult set to OK, so the form closes with that result once this handler
		/// returns. The caller can tell OK from Cancel through that result.
		/// </summary>
		private void OKBtn_Click(object sender, System.EventArgs e)
		{
			// Items are whole minutes, stored as milliseconds: "10" becomes 10 * 60 * 1000 =
			// 600000. The time is saved even when timed locking is off; with no item chosen the
			// stored time stays.
			if (LockTime.SelectedItem != null)
				Conf.LockTime = Convert.ToInt32(LockTime.SelectedItem) * 60 * 1000;
			// SelectedIndex is the position in XmlEncoding.Types, the same index Load selected
			// from, narrowed to 16 bits for storage.
			Conf.XmlEncoding = Convert.ToInt16(XmlEncode.SelectedIndex);
			Conf.HidePassword = HidePwd.Checked;
			Conf.TimedLock = TimedLock.Checked;
		}

		private void TimedLock_CheckedChanged(object sender, System.EventArgs e)
		{
			// This also runs when Load sets TimedLock.Checked to a different value, so the combo
			// follows every change of the box.
			LockTime.Enabled = TimedLock.Checked;
		}

		private void ResetLocBtn_Click(object sender, System.EventArgs e)
		{
			// This takes effect in Conf at once, whether the dialog later ends with OK or Cancel.
			Conf.ResetLocation();

			// Lc supplies the confirmation text stored under the key ResetLoc.
			AppRes Lc = new AppRes();
			
			MessageBox.Show(Lc.GetString("ResetLoc"), Application.SafeTopLevelCaptionFormat, 
				MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}
		#endregion
	}
}
