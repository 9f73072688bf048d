/*
 * Lets the user edit the seven field captions for each of five item types. Custom captions are
 * kept in the caller's FieldDescs table, keyed by the type's list index as a string ("0" to "4").
 * Choosing a type first saves the captions of the type shown before and then loads the new one,
 * either from the table or from resource defaults. Two flags record whether the boxes hold
 * defaults or user edits, and SaveType uses them to clear, replace or keep the table entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PIFile
{
	internal class FieldNameForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox TypeBox;
		private System.Windows.Forms.TextBox NameBox1;
		private System.Windows.Forms.TextBox NameBox2;
		private System.Windows.Forms.TextBox NameBox3;
		private System.Windows.Forms.TextBox NameBox4;
		private System.Windows.Forms.TextBox NameBox5;
		private System.Windows.Forms.TextBox NameBox6;
		private System.Windows.Forms.TextBox NameBox7;
		private System.Windows.Forms.Button CloseBtn;
		private System.Windows.Forms.Button DefaultBtn;
		private System.ComponentModel.Container components;

        /// <summary>
        /// Never created here, so the caller must assign it before the form loads; each entry is a
        /// list of seven strings, or null for a type that uses its defaults.
        /// </summary>
        public Hashtable FieldDescs;
        /// <summary>
        /// Stays true until the Load handler's first selection has run, so that selection saves
        /// nothing.
        /// </summary>
        private bool bInitialLoad;
        private int iCurType;
        private bool bIsDefault;
        private bool bModified;
		
        public FieldNameForm()
		{
            bInitialLoad = true;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.TypeBox = new System.Windows.Forms.ListBox();
            this.NameBox1 = new System.Windows.Forms.TextBox();
            this.NameBox2 = new System.Windows.Forms.TextBox();
            this.NameBox3 = new System.Windows.Forms.TextBox();
            this.NameBox4 = new System.Windows.Forms.TextBox();
            this.NameBox5 = new System.Windows.Forms.TextBox();
            this.NameBox6 = new System.Windows.Forms.TextBox();
            this.NameBox7 = new System.Windows.Forms.TextBox();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.DefaultBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TypeBox
            // 
            this.TypeBox.FormattingEnabled = true;
            this.TypeBox.Items.AddRange(new object[] {
            "General Info",
            "Credit/Bank Card",
            "Personal Card",
            "Login Info",
            "Account Info"});
            this.TypeBox.Location = new System.Drawing.Point(13, 13);
            this.TypeBox.Name = "TypeBox";
            this.TypeBox.Size = new System.Drawing.Size(137, 186);
            this.TypeBox.TabIndex = 0;
            this.TypeBox.SelectedIndexChanged += new System.EventHandler(this.TypeBox_SelectedIndexChanged);
            // 
            // NameBox1
            // 
            this.NameBox1.Location = new System.Drawing.Point(156, 13);
            this.NameBox1.MaxLength = 32;
            this.NameBox1.Name = "NameBox1";
            this.NameBox1.Size = new System.Drawing.Size(192, 21);
            this.NameBox1.TabIndex = 1;
            this.NameBox1.TextChanged += new System.EventHandler(this.NameBox1_TextChanged);
            // 
            // NameBox2
            // 
            this.NameBox2.Location = new System.Drawing.Point(156, 40);
            this.NameBox2.MaxLength = 32;
            this.NameBox2.Name = "NameBox2";
            this.NameBox2.Size = new System.Drawing.Size(192, 21);
            this.NameBox2.TabIndex = 2;
            this.NameBox2.TextChanged += new System.EventHandler(this.NameBox1_TextChanged);
            // 
            // NameBox3
            // 
            this.NameBox3.Location = new System.Drawing.Point(156, 67);
            this.NameBox3.MaxLength = 32;
            this.NameBox3.Name = "NameBox3";
            this.NameBox3.Size = new System.Drawing.Size(192, 21);
            this.NameBox3.TabIndex = 3;
            this.NameBox3.TextChanged += new System.EventHandler(this.NameBox1_TextChanged);
            // 
            // NameBox4
            // 
            this.NameBox4.Location = new System.Drawing.Point(156, 94);
            this.NameBox4.MaxLength = 32;
            this.NameBox4.Name = "NameBox4";
            this.NameBox4.Size = new System.Drawing.Size(192, 21);
            this.NameBox4.TabIndex = 4;
            this.NameBox4.TextChanged += new System.EventHandler(this.NameBox1_TextChanged);
            // 
            // NameBox5
            // 
            this.NameBox5.Location = new System.Drawing.Point(156, 121);
            this.NameBox5.MaxLength = 32;
            this.NameBox5.Name = "NameBox5";
            this.NameBox5.Size = new System.Drawing.Size(192, 21);
            this.NameBox5.TabIndex = 5;
            this.NameBox5.TextChanged += new System.EventHandler(this.NameBox1_TextChanged);
            // 
            // NameBox6
            // 
            this.NameBox6.Location = new System.Drawing.Point(156, 148);
            this.NameBox6.MaxLength = 32;
            this.NameBox6.Name = "NameBox6";
            this.NameBox6.Size = new System.Drawing.Size(192, 21);
            this.NameBox6.TabIndex = 6;
            this.NameBox6.TextChanged += new System.EventHandler(this.NameBox1_TextChanged);
            // 
            // NameBox7
            // 
            this.NameBox7.Location = new System.Drawing.Point(156, 175);
            this.NameBox7.MaxLength = 32;
            this.NameBox7.Name = "NameBox7";
            this.NameBox7.Size = new System.Drawing.Size(192, 21);
            this.NameBox7.TabIndex = 7;
            this.NameBox7.TextChanged += new System.EventHandler(this.NameBox1_TextChanged);
            // 
            // CloseBtn
            // 
            this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CloseBtn.Location = new System.Drawing.Point(355, 13);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(88, 24);
            this.CloseBtn.TabIndex = 8;
            this.CloseBtn.Text = "Close";
            this.CloseBtn.UseVisualStyleBackColor = true;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // DefaultBtn
            // 
            this.DefaultBtn.Location = new System.Drawing.Point(355, 40);
            this.DefaultBtn.Name = "DefaultBtn";
            this.DefaultBtn.Size = new System.Drawing.Size(88, 24);
            this.DefaultBtn.TabIndex = 9;
            this.DefaultBtn.Text = "Use &Defaults";
            this.DefaultBtn.UseVisualStyleBackColor = true;
            this.DefaultBtn.Click += new System.EventHandler(this.DefaultBtn_Click);
            // 
            // FieldNameForm
            // 
            this.AcceptButton = this.CloseBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CloseBtn;
            this.ClientSize = new System.Drawing.Size(456, 216);
            this.Controls.Add(this.DefaultBtn);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.NameBox7);
            this.Controls.Add(this.NameBox6);
            this.Controls.Add(this.NameBox5);
            this.Controls.Add(this.NameBox4);
            this.Controls.Add(this.NameBox3);
            this.Controls.Add(this.NameBox2);
            this.Controls.Add(this.NameBox1);
            this.Controls.Add(this.TypeBox);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FieldNameForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Field Description...";
            this.Load += new System.EventHandler(this.FieldNameForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        /// <summary>
        /// Copies a stored list into the boxes in order, unless bDefault is set or no list exists.
        /// Otherwise it reads resource strings named by a type prefix plus the field number, e.g.
        /// index 1 gives "Credit1" to "Credit7". The prefix comes from TypeBox.SelectedIndex, not
        /// AType, so callers pass the selected index.
        /// </summary>
        private void LoadType(string AType, bool bDefault)
        {
            TextBox[] LabelArr = new TextBox[] { NameBox1, NameBox2, NameBox3, NameBox4, NameBox5, NameBox6, NameBox7 };
            String s = null;
            int i;
            List<String> Strings = (List<String>)FieldDescs[AType];

            if ((Strings != null) && (!bDefault))
            {
                i = 0;
                foreach (String LString in Strings)
                {
                    LabelArr[i++].Text = LString;
                }

                bIsDefault = false;
            }
            else
            {
                switch (TypeBox.SelectedIndex)
                {
                    case 0:
                        s = "Gen";
                        break;
                    case 1:
                        s = "Credit";
                        break;
                    case 2:
                        s = "Per";
                        break;
                    case 3:
                        s = "Login";
                        break;
                    case 4:
                        s = "Acct";
                        break;
                }

                AppRes ARes = new AppRes();

                for (i = 1; i < 8; i++)
                {
                    String s2 = s + (i).ToString();
                    LabelArr[i - 1].Text = ARes.GetString(s2);
                }

                bIsDefault = true;
            }

            // Set only after the boxes are filled, because each Text assignment raises
            // TextChanged, which sets bModified and clears bIsDefault; bIsDefault above is set
            // after filling for the same reason.
            bModified = false;
        }

        private void LoadType(String AType)
        {
            LoadType(AType, false);
        }

        private void SaveType(String AType)
        {
            TextBox[] LabelArr = new TextBox[] { NameBox1, NameBox2, NameBox3, NameBox4, NameBox5, NameBox6, NameBox7 };

            // Defaults are stored as null so no custom list stays. Unchanged custom captions leave
            // the existing entry as it is.
            if (bIsDefault)
            {
                FieldDescs[AType] = null;
            }
            else if (bModified)
            {
                List<String> Strings = new List<String>(DataStore.NumFields);
                foreach (TextBox LAry in LabelArr)
                {
                    Strings.Add(LAry.Text);
                }

                FieldDescs[AType] = Strings;
            }
        }

		/// <summary>
		/// Moving from Credit/Bank Card to Login Info saves the boxes under "1", then loads "3" and
		/// records 3 as current.
		/// </summary>
		private void TypeBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!bInitialLoad)
            {
                SaveType(iCurType.ToString());
            }

            LoadType(TypeBox.SelectedIndex.ToString());
            iCurType = TypeBox.SelectedIndex;
		}

		private void NameBox1_TextChanged(object sender, System.EventArgs e)
		{
			bModified = true;
            bIsDefault = false;
		}

		/// <summary>
		/// Saves the shown type before the OK result closes the dialog; without this the last type
		/// edited would not be saved.
		/// </summary>
		private void CloseBtn_Click(object sender, System.EventArgs e)
		{
            SaveType(TypeBox.SelectedIndex.ToString());
		}

		private void DefaultBtn_Click(object sender, System.EventArgs e)
		{
            LoadType(TypeBox.SelectedIndex.ToString(), true);
		}

        /// <summary>
        /// Selecting index 0 raises SelectedIndexChanged while bInitialLoad is still true, so the
        /// first type loads without a save.
        /// </summary>
        private void FieldNameForm_Load(object sender, EventArgs e)
        {
            TypeBox.SelectedIndex = 0;
            bInitialLoad = false;
        }
	}
}
