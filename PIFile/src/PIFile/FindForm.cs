/*
 * Searches a two-level tree of item nodes for the typed text and lists the hits in a Results tree,
 * copying each hit's key, text and image. Top-level nodes match on their caption only. Child nodes
 * match on their caption or on the decrypted fields of the DataItem in their Tag. The form opens
 * short, with Results out of view, and grows to show it once a search finds something.
 */
using System;

namespace PIFile
{
	internal class FindForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox FindBox;
		private System.Windows.Forms.CheckBox MatchCase;
		private System.Windows.Forms.Button FindBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.CheckBox NoteFind;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Public so callers can read the hits; each result node carries the key of the node it was
		/// copied from.
		/// </summary>
		public Infragistics.Win.UltraWinTree.UltraTree Results;
		private System.ComponentModel.Container components;

        private System.Windows.Forms.ImageList CommonIm;
        /// <summary>
        /// Only these nodes and their direct children are searched; deeper levels are not visited.
        /// </summary>
        private Infragistics.Win.UltraWinTree.TreeNodesCollection Items;
        private DataStore Store;
		
		public FindForm(System.Windows.Forms.ImageList Im,
            Infragistics.Win.UltraWinTree.TreeNodesCollection ItemsIn, 
            DataStore StoreIn)
		{
            CommonIm = Im;
            Items = ItemsIn;
            Store = StoreIn;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			Infragistics.Win.UltraWinTree.UltraTreeColumnSet ultraTreeColumnSet1 = new Infragistics.Win.UltraWinTree.UltraTreeColumnSet();
			Infragistics.Win.UltraWinTree.Override CustomOverride1 = new Infragistics.Win.UltraWinTree.Override();
			this.label1 = new System.Windows.Forms.Label();
			this.FindBox = new System.Windows.Forms.TextBox();
			this.MatchCase = new System.Windows.Forms.CheckBox();
			this.FindBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.NoteFind = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.Results = new Infragistics.Win.UltraWinTree.UltraTree();
			((System.ComponentModel.ISupportInitialize)(this.Results)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Find what:";
			// 
			// FindBox
			// 
			this.FindBox.Location = new System.Drawing.Point(16, 29);
			this.FindBox.MaxLength = 128;
			this.FindBox.Name = "FindBox";
			this.FindBox.Size = new System.Drawing.Size(261, 21);
			this.FindBox.TabIndex = 1;
			// 
			// MatchCase
			// 
			this.MatchCase.AutoSize = true;
			this.MatchCase.Location = new System.Drawing.Point(16, 56);
			this.MatchCase.Name = "MatchCase";
			this.MatchCase.Size = new System.Drawing.Size(80, 17);
			this.MatchCase.TabIndex = 2;
			this.MatchCase.Text = "Match &case";
			this.MatchCase.UseVisualStyleBackColor = true;
			// 
			// FindBtn
			// 
			this.FindBtn.Location = new System.Drawing.Point(283, 10);
			this.FindBtn.Name = "FindBtn";
			this.FindBtn.Size = new System.Drawing.Size(88, 24);
			this.FindBtn.TabIndex = 3;
			this.FindBtn.Text = "Find";
			this.FindBtn.UseVisualStyleBackColor = true;
			this.FindBtn.Click += new System.EventHandler(this.FindBtn_Click);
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
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// NoteFind
			// 
			this.NoteFind.AutoSize = true;
			this.NoteFind.Location = new System.Drawing.Point(103, 56);
			this.NoteFind.Name = "NoteFind";
			this.NoteFind.Size = new System.Drawing.Size(95, 17);
			this.NoteFind.TabIndex = 5;
			this.NoteFind.Text = "Search in &note";
			this.NoteFind.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(13, 93);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(79, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "&Search results:";
			// 
			// Results
			// 
			this.Results.ColumnSettings.RootColumnSet = ultraTreeColumnSet1;
			this.Results.Enabled = false;
			this.Results.FullRowSelect = true;
			this.Results.HideSelection = false;
			this.Results.Location = new System.Drawing.Point(16, 109);
			this.Results.Name = "Results";
			CustomOverride1.SelectionType = Infragistics.Win.UltraWinTree.SelectType.None;
			CustomOverride1.Sort = Infragistics.Win.UltraWinTree.SortType.None;
			this.Results.Override = CustomOverride1;
			this.Results.ShowLines = false;
			this.Results.ShowRootLines = false;
			this.Results.Size = new System.Drawing.Size(261, 197);
			this.Results.TabIndex = 7;
			// 
			// FindForm
			// 
			this.AcceptButton = this.FindBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(383, 88);
			this.Controls.Add(this.Results);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.NoteFind);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.FindBtn);
			this.Controls.Add(this.MatchCase);
			this.Controls.Add(this.FindBox);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Find...";
			this.Load += new System.EventHandler(this.FindForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.Results)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// An empty FindBox matches every node, because IndexOf returns 0 for an empty string. A
		/// child's caption is tested first, so its fields are decrypted only when the caption does
		/// not match. Each child's Tag must hold a DataItem.
		/// </summary>
		private void FindItems()
		{
			StringComparison dWhat = MatchCase.Checked ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

			foreach (Infragistics.Win.UltraWinTree.UltraTreeNode LNode in Items)
			{
				int p = LNode.Text.IndexOf(FindBox.Text, dWhat);
				if (p != -1)
				{
					Infragistics.Win.UltraWinTree.UltraTreeNode tmpNode = Results.Nodes.Add(LNode.Key, LNode.Text);
					tmpNode.Override.NodeAppearance.Image = LNode.Override.NodeAppearance.Image;
				}

				foreach (Infragistics.Win.UltraWinTree.UltraTreeNode CNode in LNode.Nodes)
				{
					p = CNode.Text.IndexOf(FindBox.Text, dWhat);
					if ((p == -1) && (!FindItem((DataItem)CNode.Tag)))
						continue;

					Infragistics.Win.UltraWinTree.UltraTreeNode tmpNode = Results.Nodes.Add(CNode.Key, CNode.Text);
					tmpNode.Override.NodeAppearance.Image = CNode.Override.NodeAppearance.Image;
				}
			}
		}

        /// <summary>
        /// Returns true at the first hit. Info1 to Info7 are decrypted with InfoLen, and the note,
        /// decrypted with NoteLen, is searched only when "Search in note" is checked.
        /// </summary>
        private bool FindItem(DataItem AItem)
        {
            StringComparison dWhat = MatchCase.Checked ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

            if (Store.DecryptString(AItem.Info1, DataItem.InfoLen).IndexOf(FindBox.Text, dWhat) != -1)
                return true;

            if (Store.DecryptString(AItem.Info2, DataItem.InfoLen).IndexOf(FindBox.Text, dWhat) != -1)
                return true;

            if (Store.DecryptString(AItem.Info3, DataItem.InfoLen).IndexOf(FindBox.Text, dWhat) != -1)
                return true;

            if (Store.DecryptString(AItem.Info4, DataItem.InfoLen).IndexOf(FindBox.Text, dWhat) != -1)
                return true;

            if (Store.DecryptString(AItem.Info5, DataItem.InfoLen).IndexOf(FindBox.Text, dWhat) != -1)
                return true;

            if (Store.DecryptString(AItem.Info6, DataItem.InfoLen).IndexOf(FindBox.Text, dWhat) != -1)
                return true;

            if (Store.DecryptString(AItem.Info7, DataItem.InfoLen).IndexOf(FindBox.Text, dWhat) != -1)
                return true;

            if (NoteFind.Checked)
                if (Store.DecryptString(AItem.InfoNote, DataItem.NoteLen).IndexOf(FindBox.Text, dWhat) != -1)
                    return true;

            return false;
        }

		private void FindBtn_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			// Cleared first so that repeated searches do not add to earlier results.
			Results.Nodes.Clear();
			FindItems();

			if (Results.Nodes.Count == 0)
			{
				AppRes ARes = new AppRes();
				System.Windows.Forms.MessageBox.Show(ARes.GetString("FindNotFound"), 
					System.Windows.Forms.Application.SafeTopLevelCaptionFormat, 
					System.Windows.Forms.MessageBoxButtons.OK, 
					System.Windows.Forms.MessageBoxIcon.Information);
			}
			else
			{
				Results.Enabled = true;

				// The form starts with a client height of 88, below which Results sits hidden; a
				// height of 350 brings it into view.
				this.Height = 350;
				System.Drawing.Rectangle WorkingArea = System.Windows.Forms.SystemInformation.WorkingArea;
				// Moves the grown form up so its bottom edge meets the working area's bottom: dif
				// is minus the height, so with a bottom of 1040 the new top is 690.
				if (this.Height + this.Top > WorkingArea.Bottom)
				{
					int dif = this.Top - this.Top - this.Height;
					System.Drawing.Rectangle LR = System.Windows.Forms.SystemInformation.WorkingArea;
					this.Location = new System.Drawing.Point(this.Left, LR.Bottom + dif);
				}

				Results.Focus();
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		private void FindForm_Load(object sender, System.EventArgs e)
		{
			// Results shares the source tree's image list, for the images copied from the source
			// nodes.
			Results.ImageList = CommonIm;
		}

		/// <summary>
		/// Closes with Cancel, leaving Results holding the last search.
		/// </summary>
		private void CancelBtn_Click(object sender, System.EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}
	}
}
