/*
 * Runs a two-step dialog for adding a filter restriction: the first panel lists filter properties
 * read from queries.xml through a FilterQuery object, and the second shows the chosen property's
 * conditions, a value box and a summary. The constructor fills the list and decides which panel
 * opens. m_nLastCondition (the selected list row) and m_nLastConditionIndex (the selected
 * condition in the combo) carry the choice between the panels. Painting the second panel reloads
 * its conditions, each change of condition or value rebuilds the summary, and Add checks the value
 * by rules keyed on the selected row before closing with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using reporterCRMI;

namespace LNSSPlugIn
{
	/// <summary>
	/// Summary description for LNSSFilterQuery.
	/// </summary>
	public class LNSSFilterQuery : System.Windows.Forms.Form
	{
		/// <summary>
		/// Native beep, sounded when the value box would pass 128 characters.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern void MessageBeep(int value);

		#region Form Controls
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelSummary;
		public System.Windows.Forms.ComboBox comboCondition;
		public System.Windows.Forms.TextBox textValue;
		/// <summary> Required designer variable.</summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel panelSecond;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonBack;
		private System.Windows.Forms.Panel panelFirst;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ColumnHeader columnConditions;
		private System.Windows.Forms.Button buttonCancelSecond;
		private System.Windows.Forms.Button buttonCancelFirst;
		private System.Windows.Forms.Button buttonNext;
		private System.Windows.Forms.ListView listFilterConditions;
		public System.Windows.Forms.Label labelCondition;
		private System.Windows.Forms.ImageList imageListConditions;
		#endregion

		#region Object to represent the filter query
		/// <summary>
		/// Cursor-like source of queries and conditions: MoveToQuery and MoveToCondition reposition
		/// it, and the GetFirst/GetNext pairs walk it, so each call depends on the position left by
		/// the previous one.
		/// </summary>
		private FilterQuery m_filterQuery;
		#endregion

		/// <summary> Last condition selected by the user.</summary>
		private int m_nLastConditionIndex;

		#region Query follow-up details
		/// <summary> If set we need to use scan to order the items.</summary>
		protected bool[] m_bListUseScan;
		#endregion

		/// <summary> Stores details about the current selection made</summary>
		protected int m_nLastCondition;
		#region Conditions information
		/// <summary>
		/// After Items.Clear the selection is -1, so setting p_nCondition changes it and raises
		/// comboCondition_SelectedIndexChanged, which loads the summary; if the query is not found,
		/// the old items stay.
		/// </summary>
		private void LoadConditions(int p_nCondition)
		{
			if (m_filterQuery.MoveToQuery(labelCondition.Text) == true)
			{
				comboCondition.Items.Clear();
				for (string strCondition = m_filterQuery.GetFirstCondition(); strCondition != null; strCondition = m_filterQuery.GetNextCondition())
					comboCondition.Items.Add(strCondition);
				comboCondition.SelectedIndex = p_nCondition;
			}
			comboCondition.Enabled = true;
		}
		/// <summary>
		/// Builds the summary from the condition's Description, e.g. "Port equals [Value]" with
		/// value 80 gives "Port equals [80]"; the value box is enabled only when the placeholder
		/// exists, and an empty description leaves both unchanged.
		/// </summary>
		private void LoadConditionDescription()
		{
			if (m_filterQuery.MoveToCondition(comboCondition.Text) == true)
			{
				string strDescription = m_filterQuery.GetConditionProperty("Description");
				if (strDescription != null && strDescription.Length > 0)
				{
					if (strDescription.IndexOf("[Value]") == -1)
						textValue.Enabled = false;
					else
						textValue.Enabled = true;
					if (textValue.Text != null && textValue.Text.Length > 0)
						strDescription = strDescription.Replace("[Value]", "[" + textValue.Text + "]");
					labelSummary.Text = strDescription;
				}
			}
		}
		#endregion

		#region Class Constructors
		/// <summary>
		/// A null p_strName opens on the property list; a name opens straight on the second panel
		/// with that property's row preselected, falling back to row 0 when no row matches.
		/// </summary>
		public LNSSFilterQuery (string p_strName, int p_nCondition, string p_strValue, string p_strTemplatesPath)
		{
			InitializeComponent();

			// Replaces the buttonCancelFirst set in InitializeComponent, so Escape goes to the
			// second panel's Cancel.
			this.CancelButton = this.buttonCancelSecond;

			Framework fw = new Framework();
			fw.SetXMLFileName(p_strTemplatesPath + @"\queries.xml");
			m_filterQuery = fw.LNSSFilterQuery;

			string strName = m_filterQuery.GetFirstQuery();
			int nDefaultItem = 0;
			int nIndex = 0;
			m_bListUseScan = new bool[m_filterQuery.ChildQueriesCount];
			while (strName != null)
			{
				// The query's ImageIndex property picks its icon from imageListConditions.
				int nImageIndex = Convert.ToInt32(m_filterQuery.GetQueryProperty("ImageIndex"));
				listFilterConditions.Items.Add(strName, nImageIndex);
				// If several queries share the name, the last match is selected.
				if (strName.Equals(p_strName))
					nDefaultItem = nIndex;
				strName = m_filterQuery.GetNextQuery();
				nIndex++;
			}
			listFilterConditions.Items[nDefaultItem].Selected = true;
			listFilterConditions.Items[nDefaultItem].EnsureVisible();
			// The row index stays here and the condition index is applied later, when the second
			// panel paints and calls LoadConditions.
			m_nLastCondition = nDefaultItem;
			textValue.Text = p_strValue;
			m_nLastConditionIndex = p_nCondition;

			panelFirst.Visible = (p_strName == null);
			// Stays disabled until LoadConditions runs for the selected property.
			comboCondition.Enabled = false;
			panelSecond.Visible = (p_strName != null);
		}
		#endregion

		/// <summary> Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer Code
		/// <summary>
		/// Row positions in listFilterConditions that ValidateUserInput checks; 40 and 41 are in
		/// both the numeric and the port sets, so both checks run for them.
		/// </summary>
		protected int[] m_setNumeric = new int[]{7, 40, 41};
		protected int[] m_setCharsNotAllowed = new int[]{2, 3, 4};
		protected int[] m_setPorts = new int[]{40, 41};

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LNSSFilterQuery));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.comboCondition = new System.Windows.Forms.ComboBox();
			this.textValue = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelCondition = new System.Windows.Forms.Label();
			this.labelSummary = new System.Windows.Forms.Label();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonCancelSecond = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label6 = new System.Windows.Forms.Label();
			this.panelSecond = new System.Windows.Forms.Panel();
			this.buttonBack = new System.Windows.Forms.Button();
			this.panelFirst = new System.Windows.Forms.Panel();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonCancelFirst = new System.Windows.Forms.Button();
			this.listFilterConditions = new System.Windows.Forms.ListView();
			this.columnConditions = new System.Windows.Forms.ColumnHeader();
			this.imageListConditions = new System.Windows.Forms.ImageList(this.components);
			this.label7 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.panelSecond.SuspendLayout();
			this.panelFirst.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 21);
			this.label1.TabIndex = 0;
			this.label1.Text = "Property:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 56);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 21);
			this.label2.TabIndex = 2;
			this.label2.Text = "&Conditions:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(64, 20);
			this.label3.TabIndex = 4;
			this.label3.Text = "&Value";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboCondition
			// 
			this.comboCondition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboCondition.Location = new System.Drawing.Point(88, 56);
			this.comboCondition.Name = "comboCondition";
			this.comboCondition.Size = new System.Drawing.Size(200, 21);
			this.comboCondition.TabIndex = 3;
			this.comboCondition.SelectedIndexChanged += new System.EventHandler(this.comboCondition_SelectedIndexChanged);
			// 
			// textValue
			// 
			this.textValue.AcceptsReturn = true;
			this.textValue.Location = new System.Drawing.Point(88, 88);
			this.textValue.Name = "textValue";
			this.textValue.Size = new System.Drawing.Size(200, 20);
			this.textValue.TabIndex = 5;
			this.textValue.Text = "";
			this.textValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textValue_KeyPress);
			this.textValue.TextChanged += new System.EventHandler(this.textValue_TextChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 120);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(56, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Summary:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.labelCondition,
																					 this.labelSummary,
																					 this.label1,
																					 this.label2,
																					 this.textValue,
																					 this.label4,
																					 this.label3,
																					 this.comboCondition});
			this.groupBox1.Location = new System.Drawing.Point(8, 56);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(304, 208);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Filter Property Information";
			// 
			// labelCondition
			// 
			this.labelCondition.Location = new System.Drawing.Point(88, 24);
			this.labelCondition.Name = "labelCondition";
			this.labelCondition.Size = new System.Drawing.Size(200, 21);
			this.labelCondition.TabIndex = 1;
			this.labelCondition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelSummary
			// 
			this.labelSummary.Location = new System.Drawing.Point(8, 144);
			this.labelSummary.Name = "labelSummary";
			this.labelSummary.Size = new System.Drawing.Size(288, 48);
			this.labelSummary.TabIndex = 7;
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(155, 272);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TabIndex = 5;
			this.buttonAdd.Text = "&Add";
			this.buttonAdd.Click += new System.EventHandler(this.buttonApply_Click);
			// 
			// buttonCancelSecond
			// 
			this.buttonCancelSecond.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancelSecond.Location = new System.Drawing.Point(237, 272);
			this.buttonCancelSecond.Name = "buttonCancelSecond";
			this.buttonCancelSecond.TabIndex = 6;
			this.buttonCancelSecond.Text = "Cancel";
			this.buttonCancelSecond.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(48, 8);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 32);
			this.label5.TabIndex = 1;
			this.label5.Text = "Filter properties";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(8, 8);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(32, 32);
			this.pictureBox2.TabIndex = 11;
			this.pictureBox2.TabStop = false;
			// 
			// label6
			// 
			this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label6.Location = new System.Drawing.Point(0, 48);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(320, 3);
			this.label6.TabIndex = 2;
			this.label6.Text = "label6";
			// 
			// panelSecond
			// 
			this.panelSecond.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.buttonBack,
																					   this.label6,
																					   this.pictureBox2,
																					   this.label5,
																					   this.buttonAdd,
																					   this.buttonCancelSecond,
																					   this.groupBox1});
			this.panelSecond.Location = new System.Drawing.Point(8, 8);
			this.panelSecond.Name = "panelSecond";
			this.panelSecond.Size = new System.Drawing.Size(320, 296);
			this.panelSecond.TabIndex = 0;
			this.panelSecond.Paint += new System.Windows.Forms.PaintEventHandler(this.panelSecond_Paint);
			// 
			// buttonBack
			// 
			this.buttonBack.Location = new System.Drawing.Point(73, 272);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.TabIndex = 4;
			this.buttonBack.Text = "&Back";
			this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
			// 
			// panelFirst
			// 
			this.panelFirst.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.buttonNext,
																					  this.buttonCancelFirst,
																					  this.listFilterConditions,
																					  this.label7});
			this.panelFirst.Location = new System.Drawing.Point(8, 8);
			this.panelFirst.Name = "panelFirst";
			this.panelFirst.Size = new System.Drawing.Size(320, 296);
			this.panelFirst.TabIndex = 1;
			this.panelFirst.Paint += new System.Windows.Forms.PaintEventHandler(this.panelFirst_Paint);
			// 
			// buttonNext
			// 
			this.buttonNext.Location = new System.Drawing.Point(155, 272);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.TabIndex = 2;
			this.buttonNext.Text = "&Next";
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonCancelFirst
			// 
			this.buttonCancelFirst.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancelFirst.Location = new System.Drawing.Point(237, 272);
			this.buttonCancelFirst.Name = "buttonCancelFirst";
			this.buttonCancelFirst.TabIndex = 3;
			this.buttonCancelFirst.Text = "Cancel";
			this.buttonCancelFirst.Click += new System.EventHandler(this.buttonCancelFirst_Click);
			// 
			// listFilterConditions
			// 
			this.listFilterConditions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									this.columnConditions});
			this.listFilterConditions.FullRowSelect = true;
			this.listFilterConditions.HideSelection = false;
			this.listFilterConditions.Location = new System.Drawing.Point(8, 32);
			this.listFilterConditions.MultiSelect = false;
			this.listFilterConditions.Name = "listFilterConditions";
			this.listFilterConditions.Size = new System.Drawing.Size(304, 232);
			this.listFilterConditions.SmallImageList = this.imageListConditions;
			this.listFilterConditions.TabIndex = 1;
			this.listFilterConditions.View = System.Windows.Forms.View.Details;
			this.listFilterConditions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listFilterConditions_KeyDown);
			this.listFilterConditions.DoubleClick += new System.EventHandler(this.listFilterConditions_DoubleClick);
			this.listFilterConditions.SelectedIndexChanged += new System.EventHandler(this.listFilterConditions_SelectedIndexChanged);
			// 
			// columnConditions
			// 
			this.columnConditions.Text = "Filter Conditions";
			this.columnConditions.Width = 299;
			// 
			// imageListConditions
			// 
			this.imageListConditions.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageListConditions.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListConditions.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListConditions.ImageStream")));
			this.imageListConditions.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(0, 8);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(328, 16);
			this.label7.TabIndex = 0;
			this.label7.Text = "Select the filter property on which you want to make a restriction:";
			// 
			// LNSSFilterQuery
			// 
			this.AcceptButton = this.buttonAdd;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancelFirst;
			this.ClientSize = new System.Drawing.Size(338, 311);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelFirst,
																		  this.panelSecond});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LNSSFilterQuery";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Add Filter Property ...";
			this.groupBox1.ResumeLayout(false);
			this.panelSecond.ResumeLayout(false);
			this.panelFirst.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Control events
		private void comboProperty_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_filterQuery.MoveToQuery(labelCondition.Text);
			LoadConditions(0);
		}
		/// <summary>
		/// A cleared selection (-1) is put back to the remembered index, which raises this handler
		/// again with a valid one.
		/// </summary>
		private void comboCondition_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (comboCondition.SelectedIndex >= 0)
				m_nLastConditionIndex = comboCondition.SelectedIndex;
			else
				comboCondition.SelectedIndex = m_nLastConditionIndex;
			LoadConditionDescription();
		}
		/// <summary>
		/// KeyPress only blocks typed keys, so pasted text is cut to 128 here; setting Text raises
		/// this handler again, and that second pass is within the limit.
		/// </summary>
		private void textValue_TextChanged(object sender, System.EventArgs e)
		{
			if (textValue.Text.Length > 128)
			{
				MessageBeep(0x7FFFFFFF);
				textValue.Text = textValue.Text.Substring(0, 128);
			}
			LoadConditionDescription();
		}
		#endregion

		#region Default form buttons
		/// <summary>
		/// Linear membership test; an empty set returns false.
		/// </summary>
		private bool InSet(int nValue, int[] p_nSet)
		{
			for (int i = 0; i < p_nSet.Length; i++)
				if (nValue == p_nSet[i])
					return true;
			return false;
		}
		/// <summary>
		/// Returns true at once when the value box is disabled. The text is trimmed first (" 12 "
		/// becomes "12"), and the checks run in order, each failure warning and returning false:
		/// for row 40, "8080" passes, "8a" fails the numeric check and "70000" fails the port
		/// range.
		/// </summary>
		private bool ValidateUserInput()
		{
			if (!textValue.Enabled)
				return true;	// nothing to check.
			string strUserInput = textValue.Text;
			strUserInput = strUserInput.Trim();

			if (strUserInput.Length == 0)
			{
				MessageBox.Show(null, "The condition value cannot be empty", 
								"Northwind Console", MessageBoxButtons.OK, 
								MessageBoxIcon.Warning);
				return false;
			}

			int nCondition = m_nLastCondition;

			// check #1: see if we need to check for all characters to be numeric
			if (InSet(nCondition, m_setNumeric))
			{
				// Only the plain digits 0 to 9 pass; other numeric characters are refused.
				for (int i = 0; i < strUserInput.Length; i++)
					if (strUserInput[i] < '0' || strUserInput[i] > '9')
					{
						MessageBox.Show(null, "Value is not a valid number", 
										"Northwind Console", MessageBoxButtons.OK, 
										MessageBoxIcon.Warning);
						return false;
					}
			}

			// check #2: see if we need to make sure a special character is not entered
			if (InSet(nCondition, m_setCharsNotAllowed))
			{
				string strSpecialChars = @"[!@#$%^&*~<>?/:.{}+=']";
				for (int i = 0; i < strUserInput.Length; i++)
					if (strSpecialChars.IndexOf(strUserInput[i]) >= 0)
					{
						MessageBox.Show(null, "Value contains an invalid character", 
										"Northwind Console", MessageBoxButtons.OK, 
										MessageBoxIcon.Warning);
						return false;
					}
			}

			// check #3: if we're dealing with a port, make sure it's a valid port :)
			if (InSet(nCondition, m_setPorts))
			{
				int nPort;
				// TryParse also refuses digit strings too large for int, e.g. "99999999999".
				if (!int.TryParse(strUserInput, out nPort) || nPort < 1 || nPort > 65535)
				{
					MessageBox.Show(null, "Value must be greater than 0 and smaller that 65536", 
						"Northwind Console", MessageBoxButtons.OK, 
						MessageBoxIcon.Warning);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Closes with OK only once validation passes; a failure keeps the dialog open.
		/// </summary>
		private void buttonApply_Click(object sender, System.EventArgs e)
		{
			if (ValidateUserInput())
			{
				this.DialogResult = DialogResult.OK;
				Close();
			}
		}
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}
		#endregion

		private void buttonBack_Click(object sender, System.EventArgs e)
		{
			panelFirst.Visible = true;
			panelFirst.Focus();
			panelSecond.Visible = false;
		}

		/// <summary>
		/// Showing the second panel makes it paint, which loads the selected property's conditions.
		/// </summary>
		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			panelFirst.Visible = false;
			panelSecond.Visible = true;
			panelSecond.Focus();
		}

		private void buttonCancelFirst_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Runs on every repaint, refilling the combo each time, so m_nLastConditionIndex is what
		/// keeps the user's chosen condition from being lost.
		/// </summary>
		private void panelSecond_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			labelCondition.Text = listFilterConditions.Items[m_nLastCondition].Text;
			LoadConditions(m_nLastConditionIndex);
		}

		/// <summary>
		/// Picking a different row resets the condition to the first one, while reselecting the
		/// same row keeps it; Next stays disabled while no row is selected.
		/// </summary>
		private void listFilterConditions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (listFilterConditions.SelectedItems.Count == 1 &&
				listFilterConditions.SelectedIndices[0] != m_nLastCondition)
			{
				m_nLastConditionIndex = 0;
				m_nLastCondition = listFilterConditions.SelectedIndices[0];
			}
			if (listFilterConditions.SelectedIndices.Count <= 0)
				buttonNext.Enabled = false;
			else
				buttonNext.Enabled = true;
		}

		/// <summary>
		/// Double-clicking a row acts like Next.
		/// </summary>
		private void listFilterConditions_DoubleClick(object sender, System.EventArgs e)
		{
			if (listFilterConditions.SelectedIndices.Count > 0)
				buttonNext_Click(sender, e);
		}

		private void textValue_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Blocks typing once 128 characters are reached; control keys such as Backspace still
			// pass.
			if (textValue.Text.Length >= 128 && !char.IsControl(e.KeyChar))
			{
				MessageBeep(0x7FFFFFFF);
				e.Handled = true;
			}
		}

		private void listFilterConditions_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter acts like Next only when exactly one item is selected.
			if (e.KeyCode == Keys.Enter && listFilterConditions.SelectedItems.Count == 1)
				buttonNext_Click(sender, null);
		}

		/// <summary>
		/// Keeps the selected row scrolled into view when the list panel shows again, e.g. after
		/// Back.
		/// </summary>
		private void panelFirst_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (listFilterConditions.SelectedItems.Count > 0)
				listFilterConditions.SelectedItems[0].EnsureVisible();
		}
	}
}
