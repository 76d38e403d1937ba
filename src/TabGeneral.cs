/*
 * Provides the "General" tab of a filter editor plug-in, with a filter name box and an ordered
 * list of query conditions. Each condition has a query name, a condition, a value, an AND/OR
 * operator linking it to the previous condition, and a per-scan flag. LoadData fills the list from
 * a reporterCRMI.Filter and stores the host plug-in object. The Add and Edit handlers and
 * ValidateData read that stored object, so LoadData must run before them. The UI handlers change
 * m_arrayConditions and listConditions together, so index i in both refers to the same condition,
 * and they raise OnChange. SaveData writes the conditions back as the filter's tabGeneral queries,
 * and GetDataParam builds a WHERE-clause fragment from those saved queries using SQL templates
 * read from queries.xml.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using GfiLogging;

namespace LNSSPlugIn
{
    /// <summary>
    /// Summary description for TabGeneral.
    /// </summary>
    public class TabGeneral : System.Windows.Forms.UserControl, AppPlugin.IEntityPlugin
    {
        /// <summary>
        /// Raised after every edit of the name, the conditions, an operator or the per-scan flag.
        /// The handlers call it directly, so the host is expected to subscribe before the user
        /// edits anything.
        /// </summary>
        public event AppPlugin.OnChangeEvent OnChange;
        public event AppPlugin.OnNotifyTabEvent OnNotifyTab;

        private System.Windows.Forms.TextBox textFilterName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton radioOr;
        private System.Windows.Forms.RadioButton radioAnd;
        private System.Windows.Forms.Button buttonRemoveAll;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.ListView listConditions;
        private System.Windows.Forms.ColumnHeader columnQueries;
        private System.Windows.Forms.Label labelAndOrCond;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Supplies the list icons. Newly added conditions get image 0, loaded or reselected
        /// conditions that are not per scan get image 1, and per-scan conditions get image 2.
        /// </summary>
        private System.Windows.Forms.ImageList imageListQueries;

        // public data members
        public string m_strFilterId;

        // private class implementation
        private ArrayList m_arrayConditions;
        /// <summary>
        /// Shows and edits the per-scan flag of the selected condition; it is enabled only while a
        /// condition is selected.
        /// </summary>
        private System.Windows.Forms.CheckBox checkPerScan;
        /// <summary>
        /// Host plug-in state, holding the templates path, item id and current filter name. It
        /// stays null until LoadData or GetDataParam assigns it.
        /// </summary>
        private AppPlugin.AppPlugIn m_appPlugin=null;
        System.Windows.Forms.UserControl AppPlugin.IEntityPlugin.PluginControl
        {
            // The tab hands itself to the host as the control to display.
            get { return this; }
        }


        /// <summary>
        /// Builds the list text by joining the parts with single spaces. An empty operator still
        /// leaves a leading space, so the first condition "" with "Name", "is", "x" shows as " Name
        /// is x".
        /// </summary>
        private string GetDisplayString(string strOp, string strProp, string strCond, string strVal)
        {
            return (strOp + " " + strProp + " " + strCond + " " + strVal);
        }

        /// <summary>
        /// Builds the designer controls first, then an empty condition list that LoadData and the
        /// Add button fill.
        /// </summary>
        public TabGeneral()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            m_arrayConditions = new ArrayList();
        }

        /// <summary>
        /// Returns the caption the host uses for this tab.
        /// </summary>
        public string GetLabel()
        {
            return "General";
        }

        /// <summary>
        /// Builds one parenthesised SQL fragment for a saved query, or returns null if queries.xml
        /// has no such query or condition.
        /// </summary>
        private string FormatQueryString(bool p_bPerScan, 
                                        string p_strQuery,
                                        string p_strCondition,
                                        string p_strValue,
                                        string p_strOperator,
                                        reporterCRMI.FilterQuery p_filterQuery)
        {
            // Positions the shared FilterQuery cursor on the query, then on its condition, before
            // any property is read; the order matters because the condition is looked up within
            // the current query.
            if(!p_filterQuery.MoveToQuery(p_strQuery))
                return null;

            if(!p_filterQuery.MoveToCondition(p_strCondition))
                return null;
            
            string strQueryString = null;
            // Per-scan conditions prefer the TestScanSQL template and fall back to TestSQL when it
            // is missing or empty. All other conditions use TestSQL directly.
            if(p_bPerScan)
                strQueryString = p_filterQuery.GetConditionProperty("TestScanSQL");

            if((!p_bPerScan) || (strQueryString==null) ||
                (strQueryString.Length==0))
            {
                GFILog.LogEntry(GFILogType.Detail, "Getting TestSQL for query <{0}> with condition <{1}> on value <{2}>...",
                    p_strQuery,p_strCondition,p_strValue);
                strQueryString = p_filterQuery.GetConditionProperty("TestSQL");
            }
        
            // A non-empty operator is placed before the opening parenthesis. For example, "AND"
            // with template "X = '$value'" becomes "AND (X = '$value'" at this point.
            if(p_strOperator!=null && p_strOperator.Length>0)
                strQueryString = p_strOperator + " "  + "(" + strQueryString;
            else
                strQueryString = "(" + strQueryString;

            // The "[" characters are first turned into the temporary marker "[[*", which contains
            // no "]". This lets the next step bracket only the original "]" characters before the
            // marker becomes "[[]". Trace: a[b] becomes a[[*b], then a[[*b[]], then a[[]b[]].
            p_strValue = p_strValue.Replace("[", "[[*");
            p_strValue = p_strValue.Replace("]", "[]]");
            p_strValue = p_strValue.Replace("[[*", "[[]");
            // Single quotes are doubled, and *, % and # are wrapped as [*], [%] and [#]. Because
            // this runs after the bracket steps, the brackets added here are not escaped again.
            // For example, 50%'s becomes 50[%]''s.
            p_strValue = p_strValue.Replace("'", "''");
            p_strValue = p_strValue.Replace("*", "[*]");
            p_strValue = p_strValue.Replace("%", "[%]");
            p_strValue = p_strValue.Replace("#", "[#]");
            // Every "$value" placeholder in the template receives the escaped value before the
            // closing parenthesis is appended.
            strQueryString = strQueryString.Replace("$value", p_strValue);
            strQueryString += ")";

            return strQueryString;
        }

        /// <summary>
        /// This tab contributes no report parameters and always returns null.
        /// </summary>
        public string[,] GetParametersValues(AppPlugin.AppPlugIn p_appPlugIn, reporterCRMI.Filter p_filter)
        {
            return null;
        }

        /// <summary>
        /// Combines all saved tabGeneral queries into one WHERE-clause fragment, or returns "" when
        /// none produce SQL. It also stores the host plug-in for later use.
        /// </summary>
        public string GetDataParam(AppPlugin.AppPlugIn p_appPlugIn, reporterCRMI.Filter p_filter)
        {
            m_appPlugin = p_appPlugIn;

            // This function must build and return the WHERE clause to be added to the filter query in the report.
            string strFilter = "";

            // Switches the filter to its tabGeneral node so the query cursor below walks this
            // tab's queries.
            p_filter.SelectTab("tabGeneral"); 

            reporterCRMI.Framework f = new reporterCRMI.Framework();

            // The SQL templates come from queries.xml in the host's templates folder, not from the
            // filter file.
            f.SetXMLFileName(m_appPlugin.m_strTemplatesPath + @"\queries.xml");
            
            reporterCRMI.FilterQuery filterQuery = f.LNSSFilterQuery;

            int nCount = 0;
            // nCount counts only queries that produced SQL. The first query that produces SQL
            // therefore gets no operator even if an operator is saved for it, and every later one
            // gets its saved operator.
            for(bool b=p_filter.MoveFirstQuery();b;b=p_filter.MoveNextQuery())
            {
                bool bPerScan = false;
                //need to check the existence of this property
                try 
                {
                    // A missing or unparsable perscan property leaves bPerScan false, and the
                    // exception is swallowed.
                    bPerScan = Convert.ToBoolean(p_filter.GetQueryProperty("perscan"));
                } 
                catch
                {}

                string strQueryString = FormatQueryString(bPerScan, p_filter.GetQueryProperty("name"),
                                                            p_filter.GetQueryProperty("stringcondition"),
                                                            p_filter.GetQueryProperty(null),
                                                            nCount > 0 ? p_filter.GetQueryProperty("operator") : null,
                                                            filterQuery);

                if(strQueryString!=null && strQueryString.Length>0)
                {
                    strFilter += strQueryString;
                    nCount++;
                }
            }

            // Several fragments are wrapped once more. For example, "(A)" and "AND (B)" give
            // "((A)AND (B))", while a single fragment is returned unchanged.
            if(nCount>1)
                strFilter = "(" + strFilter + ")";

            return strFilter;
        }

        /// <summary>
        /// Writes the name, optionally the id, and the full condition list into the filter.
        /// Existing tabGeneral queries are dropped first, so the saved list always matches
        /// m_arrayConditions in order.
        /// </summary>
        public void SaveData(reporterCRMI.Filter p_filter)
        {
            // update the Name Property
            p_filter.SetProperty("name", false, textFilterName.Text);		
            // Select the "tabGeneral" node/tab so we are sure that all the operations are done on it.
            p_filter.SelectTab("tabGeneral");

            // update the id property
            if(m_strFilterId.StartsWith("filterPlugIn") && !m_strFilterId.Equals("filterPlugIn"))
                p_filter.SetProperty("id", false, m_appPlugin.m_strItemId);	

            // Each condition becomes one new query element. Its properties are written right after
            // AddQuery, so they land on that element.
            p_filter.RemoveAllQueries();
            for(int i=0;i<m_arrayConditions.Count;i++)
            {
                FilterCondition fCond = (FilterCondition)m_arrayConditions[i];
                // add a new Query element
                p_filter.AddQuery();
                // update its properties
                p_filter.SetQueryProperty("perscan", fCond.bPerScan.ToString());
                // Both the display text ("stringcondition") and the combo index ("condition") are
                // stored; LoadData reads both back and the Edit dialog uses the index.
                p_filter.SetQueryProperty("name", fCond.strName);
                p_filter.SetQueryProperty("condition", fCond.nCondition.ToString());
                p_filter.SetQueryProperty("stringcondition", fCond.strCondition);
                p_filter.SetQueryProperty("operator", fCond.strOperator);
                // The value is stored under the null property key, which is the same key
                // GetDataParam and LoadData read the value from.
                p_filter.SetQueryProperty(null, fCond.strValue);
            }			
        }

        /// <summary>
        /// Returns false when the name is a duplicate or blank, focusing the name box and showing a
        /// message unless Silent is set. When the name box is disabled, no checks run and the
        /// result is true.
        /// </summary>
        public bool ValidateData(bool Silent)
        {
            bool retval = true;

            // Verify that the name is empty and/or already exists
            if (textFilterName.Enabled == true)
            {
                // The duplicate check loads the host's filter XML, moves to the current tool, and
                // asks NodeExists about this name together with the current filter id.
                reporterCRMI.Framework f = new reporterCRMI.Framework();
                f.SetXMLFileName(m_appPlugin.m_strTemplatesPath + m_appPlugin.m_strXMLFilter);
                reporterCRMI.FilterFramework fw = f.LNSSData;
                fw.MoveToTool(m_appPlugin.m_strItemId);
                if (fw.NodeExists(textFilterName.Text,m_strFilterId, m_appPlugin.m_strItemId))
                {
                    if (!Silent)
                        System.Windows.Forms.MessageBox.Show(null, "The filter name already exists", "LANDETROReporter", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    textFilterName.Focus();
                    retval = false;
                }
                else
                    m_appPlugin.m_strFiltername = textFilterName.Text;
                // The blank check runs only if the duplicate check passed, so at most one message
                // is shown.
                if (retval==true && textFilterName.Text.Trim().Length == 0)
                {
                    if (!Silent)
                        System.Windows.Forms.MessageBox.Show(null, "The filter name cannot be empty", "LANDETROReporter", System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                    textFilterName.Focus();
                    retval = false;
                }				
            }
            return retval;
        }

        /// <summary>
        /// Resets the list and state, then either sets up a new filter (p_filter null) or loads an
        /// existing one. It also stores the host plug-in that the buttons and ValidateData depend
        /// on.
        /// </summary>
        public void LoadData(AppPlugin.AppPlugIn p_appPlugIn, reporterCRMI.Filter p_filter)
        {
            m_appPlugin = p_appPlugIn;

            listConditions.Items.Clear();
            if(m_arrayConditions!=null)
                m_arrayConditions.Clear();

            // For a new filter, a name already held by the host is reused as both the text and the
            // id. Otherwise the name defaults to "New filter" with the id "filterPlugIn".
            if (p_filter==null)
            {
                if (p_appPlugIn.m_strFiltername!=null && p_appPlugIn.m_strFiltername.Length>0)
                {
                    textFilterName.Text = p_appPlugIn.m_strFiltername;
                    m_strFilterId = p_appPlugIn.m_strFiltername;
                }
                else
                {
                    p_appPlugIn.m_strFiltername = "New filter";
                    textFilterName.Text = "New filter";
                    m_strFilterId = "filterPlugIn";
                }
            }
            else
            {
                // read in the filter itself and load it into the UI
                // In this case, the name cannot be modified
                if(p_appPlugIn.m_strItemId.StartsWith("repPlugIn"))
                    textFilterName.Enabled = false;

                textFilterName.Text = p_filter.GetProperty("name", false);
                p_appPlugIn.m_strFiltername = textFilterName.Text;

                p_filter.SelectTab("tabGeneral"); 
                // Each saved query adds one list row and one FilterCondition in the same order,
                // keeping list index and array index aligned.
                for(bool b=p_filter.MoveFirstQuery();b;b=p_filter.MoveNextQuery())
                {
                    FilterCondition fCond = new FilterCondition();
                    try
                    {
                        // Filters saved without a perscan property load as not per scan.
                        fCond.bPerScan = Convert.ToBoolean(p_filter.GetQueryProperty("perscan"));
                    } 
                    catch
                    {
                        //for old filter types which don't have this tag or is NULL
                        fCond.bPerScan = false;
                    }
                    // Rows load with image 1 or image 2 depending on the per-scan flag, unlike
                    // newly added rows, which start with image 0.
                    if (!fCond.bPerScan)
                        listConditions.Items.Add(GetDisplayString(
                                       p_filter.GetQueryProperty("operator"),
                                       p_filter.GetQueryProperty("name"),
                                       p_filter.GetQueryProperty("stringcondition"),
                                       p_filter.GetQueryProperty(null)),
                                       1);//not per scan
                    else
                        listConditions.Items.Add(GetDisplayString(
                                       p_filter.GetQueryProperty("operator"),
                                       p_filter.GetQueryProperty("name"),
                                       p_filter.GetQueryProperty("stringcondition"),
                                       p_filter.GetQueryProperty(null)),
                                       2);//per scan

                    fCond.strName = p_filter.GetQueryProperty("name");
                    fCond.strOperator = p_filter.GetQueryProperty("operator");
                    fCond.strValue = p_filter.GetQueryProperty(null);
                    fCond.strCondition = p_filter.GetQueryProperty("stringcondition");
                    // The condition index must parse as an integer. Convert.ToInt32 returns 0 for
                    // a null property and throws for non-numeric text.
                    fCond.nCondition = Convert.ToInt32(p_filter.GetQueryProperty("condition"));
                    m_arrayConditions.Add(fCond);
                    buttonRemoveAll.Enabled = true;
                }
                // The id read here decides, in SaveData, whether the host item id is written back.
                m_strFilterId = p_filter.GetProperty("id", false);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes designer-owned components such as the image list only on explicit disposal,
            // not during finalization.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TabGeneral));
            this.textFilterName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.radioOr = new System.Windows.Forms.RadioButton();
            this.radioAnd = new System.Windows.Forms.RadioButton();
            this.buttonRemoveAll = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.listConditions = new System.Windows.Forms.ListView();
            this.columnQueries = new System.Windows.Forms.ColumnHeader();
            this.labelAndOrCond = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.imageListQueries = new System.Windows.Forms.ImageList(this.components);
            this.checkPerScan = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // textFilterName
            // 
            this.textFilterName.Location = new System.Drawing.Point(8, 72);
            this.textFilterName.Name = "textFilterName";
            this.textFilterName.Size = new System.Drawing.Size(288, 20);
            this.textFilterName.TabIndex = 29;
            this.textFilterName.Text = "";
            this.textFilterName.TextChanged += new System.EventHandler(this.textFilterName_TextChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 16);
            this.label3.TabIndex = 28;
            this.label3.Text = "&Filter name:";
            // 
            // radioOr
            // 
            this.radioOr.Enabled = false;
            this.radioOr.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioOr.Location = new System.Drawing.Point(248, 336);
            this.radioOr.Name = "radioOr";
            this.radioOr.Size = new System.Drawing.Size(40, 16);
            this.radioOr.TabIndex = 27;
            this.radioOr.Text = "Or";
            this.radioOr.CheckedChanged += new System.EventHandler(this.radioOr_CheckedChanged);
            // 
            // radioAnd
            // 
            this.radioAnd.Enabled = false;
            this.radioAnd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.radioAnd.Location = new System.Drawing.Point(192, 336);
            this.radioAnd.Name = "radioAnd";
            this.radioAnd.Size = new System.Drawing.Size(48, 16);
            this.radioAnd.TabIndex = 26;
            this.radioAnd.Text = "And";
            this.radioAnd.CheckedChanged += new System.EventHandler(this.radioAnd_CheckedChanged);
            // 
            // buttonRemoveAll
            // 
            this.buttonRemoveAll.Enabled = false;
            this.buttonRemoveAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRemoveAll.Location = new System.Drawing.Point(304, 216);
            this.buttonRemoveAll.Name = "buttonRemoveAll";
            this.buttonRemoveAll.TabIndex = 25;
            this.buttonRemoveAll.Text = "Re&move all";
            this.buttonRemoveAll.Click += new System.EventHandler(this.buttonRemoveAll_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Enabled = false;
            this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRemove.Location = new System.Drawing.Point(304, 184);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.TabIndex = 24;
            this.buttonRemove.Text = "&Remove";
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonEdit
            // 
            this.buttonEdit.Enabled = false;
            this.buttonEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonEdit.Location = new System.Drawing.Point(304, 152);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.TabIndex = 23;
            this.buttonEdit.Text = "&Edit...";
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAdd.Location = new System.Drawing.Point(304, 120);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TabIndex = 22;
            this.buttonAdd.Text = "A&dd...";
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // listConditions
            // 
            this.listConditions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                              this.columnQueries});
            this.listConditions.FullRowSelect = true;
            this.listConditions.HideSelection = false;
            this.listConditions.Location = new System.Drawing.Point(8, 120);
            this.listConditions.MultiSelect = false;
            this.listConditions.Name = "listConditions";
            this.listConditions.Size = new System.Drawing.Size(288, 176);
            this.listConditions.TabIndex = 21;
            this.listConditions.View = System.Windows.Forms.View.Details;
            this.listConditions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listConditions_KeyDown);
            this.listConditions.DoubleClick += new System.EventHandler(this.listConditions_DoubleClick);
            this.listConditions.SelectedIndexChanged += new System.EventHandler(this.listConditions_SelectedIndexChanged);
            // 
            // columnQueries
            // 
            this.columnQueries.Text = "Queries";
            this.columnQueries.Width = 284;
            // 
            // labelAndOrCond
            // 
            this.labelAndOrCond.Enabled = false;
            this.labelAndOrCond.Location = new System.Drawing.Point(8, 336);
            this.labelAndOrCond.Name = "labelAndOrCond";
            this.labelAndOrCond.Size = new System.Drawing.Size(192, 16);
            this.labelAndOrCond.TabIndex = 20;
            this.labelAndOrCond.Text = "Filter Property condition when added";
            this.labelAndOrCond.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 104);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 16);
            this.label4.TabIndex = 19;
            this.label4.Text = "Filter conditions:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(48, 8);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 32);
            this.label2.TabIndex = 18;
            this.label2.Text = "Filter properties";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(8, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 17;
            this.pictureBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(0, 48);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(384, 2);
            this.label1.TabIndex = 16;
            this.label1.Text = "label1";
            // 
            // imageListQueries
            // 
            this.imageListQueries.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListQueries.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListQueries.ImageStream")));
            this.imageListQueries.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // checkPerScan
            // 
            this.checkPerScan.Enabled = false;
            this.checkPerScan.Location = new System.Drawing.Point(8, 304);
            this.checkPerScan.Name = "checkPerScan";
            this.checkPerScan.Size = new System.Drawing.Size(280, 24);
            this.checkPerScan.TabIndex = 30;
            this.checkPerScan.Text = "Use Condition &Per Scan";
            this.checkPerScan.CheckedChanged += new System.EventHandler(this.checkPerScan_CheckedChanged);
            // 
            // TabGeneral
            // 
            this.Controls.Add(this.checkPerScan);
            this.Controls.Add(this.textFilterName);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.radioOr);
            this.Controls.Add(this.radioAnd);
            this.Controls.Add(this.buttonRemoveAll);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.listConditions);
            this.Controls.Add(this.labelAndOrCond);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Name = "TabGeneral";
            this.Size = new System.Drawing.Size(384, 360);
            this.Load += new System.EventHandler(this.TabGeneral_Load);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// The Enabled state is set before the Checked state. When radios are being cleared, their
        /// CheckedChanged handlers therefore see them disabled and leave the stored operator alone.
        /// </summary>
        private void EnableRadioConditions(bool p_bEnabled, bool p_bAndChecked, bool p_bOrChecked)
        {
            labelAndOrCond.Enabled = p_bEnabled;
            radioAnd.Enabled = p_bEnabled;
            radioOr.Enabled = p_bEnabled;
            radioAnd.Checked = p_bAndChecked;
            radioOr.Checked = p_bOrChecked;
        }

        /// <summary>
        /// Opens the query dialog empty. On OK, it appends the new condition using the operator
        /// currently chosen by the radios, or "" if neither is checked, and selects the new row.
        /// </summary>
        private void buttonAdd_Click(object sender, System.EventArgs e)
        {
            // Invoke the Query form to add a query condition
            LNSSFilterQuery fq = new LNSSFilterQuery(null, 0, null, m_appPlugin.m_strTemplatesPath);
            if (fq.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string strOperator="";

                if (radioAnd.Checked)
                    strOperator = "AND";			
                else if (radioOr.Checked)
                    strOperator = "OR";

                // Add the query to the list of queries in the UI and in the Filter itself
                FilterCondition fCond = new FilterCondition();

                fCond.strName = fq.labelCondition.Text;
                fCond.strOperator = strOperator;
                fCond.strValue = fq.textValue.Text;
                fCond.strCondition = fq.comboCondition.Text;
                fCond.nCondition = fq.comboCondition.SelectedIndex;
                m_arrayConditions.Add(fCond);
                listConditions.Items.Add(GetDisplayString(strOperator,
                                            fq.labelCondition.Text,
                                            fq.comboCondition.Text,
                                            fq.textValue.Text),
                                            0);
                // Selecting the new row makes the selection handler load this condition's state
                // into the check box and radios.
                listConditions.Items[listConditions.Items.Count-1].Selected = true;

                buttonRemove.Enabled = true;
                buttonRemoveAll.Enabled = true;

                OnChange(); //fire the event to tell that the filter changed
           
                // Once there are two or more rows, the radios are enabled with And checked.
                // Checking And can raise radioAnd_CheckedChanged, which stores AND on the selected
                // condition.
                if (listConditions.Items.Count>1)
                    // Enable the radio options for the conditions if there are two or more queries
                    EnableRadioConditions(true, true, false); // And by default
            }			
        }

        /// <summary>
        /// Loads the selected condition into the per-scan box and radios and enables Edit and
        /// Remove. With no selection, these controls are disabled and cleared.
        /// </summary>
        private void listConditions_SelectedIndexChanged(object sender, System.EventArgs e)
        {		
            if(listConditions.SelectedIndices.Count>0)
            {
                FilterCondition fCond = (FilterCondition)m_arrayConditions[listConditions.SelectedIndices[0]];
                checkPerScan.Enabled = true;
                // Setting Checked raises checkPerScan_CheckedChanged only when the value differs,
                // and that handler writes the same flag back and calls OnChange.
                checkPerScan.Checked = fCond.bPerScan;

                int index = listConditions.SelectedIndices[0];
                if(!fCond.bPerScan)
                    listConditions.Items[index].ImageIndex = 1;
                else 
                    listConditions.Items[index].ImageIndex = 2;

                bool bAnd=false, bOr=false;

                // Operators other than "AND" or "OR", including "", leave both radios unchecked.
                if(fCond.strOperator.Equals("AND"))
                    bAnd = true;
                if(fCond.strOperator.Equals("OR"))
                    bOr = true;

                // The first row never carries an operator, so the radios are disabled for it.
                if(listConditions.SelectedIndices[0]==0)
                    // Disable the radio options for the conditions because a condition is selected
                    // and it is the first one. The condition cannot logically have an operator
                    EnableRadioConditions(false, false, false);
                else
                    // Enable the radio options for the conditions
                    EnableRadioConditions(true, bAnd, bOr);
                buttonEdit.Enabled = true;
                buttonRemove.Enabled = true;			
            }
            else
            {
                checkPerScan.Enabled = false;
                checkPerScan.Checked = false;
                buttonEdit.Enabled = false;
                buttonRemove.Enabled = false;			
                // Disable the radio options for the conditions because no condition is selected
                EnableRadioConditions(false, false, false);
            }
        }

        /// <summary>
        /// Reads the first selected index, so it requires a selection. The button is enabled only
        /// with a selection, and the double-click and Enter paths check for exactly one selected
        /// row.
        /// </summary>
        private void buttonEdit_Click(object sender, System.EventArgs e)
        {
            int nSel = listConditions.SelectedIndices[0];
            FilterCondition fCond = (FilterCondition)m_arrayConditions[nSel];			

            // The dialog is seeded with the stored name, condition index and value. The operator
            // and per-scan flag are kept as they are.
            LNSSFilterQuery fq = new LNSSFilterQuery(fCond.strName, fCond.nCondition, fCond.strValue, m_appPlugin.m_strTemplatesPath);
            if (fq.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fCond.strName = fq.labelCondition.Text;
                fCond.strCondition = fq.comboCondition.Text;
                fCond.nCondition = fq.comboCondition.SelectedIndex;
                fCond.strValue = fq.textValue.Text;
                // The updated condition is stored back at the same index, and the row text is
                // rebuilt from the dialog values.
                m_arrayConditions[nSel] = fCond;
                listConditions.Items[nSel].Text = GetDisplayString(fCond.strOperator,
                                                                    fq.labelCondition.Text, 
                                                                    fq.comboCondition.Text, 
                                                                    fq.textValue.Text);
                OnChange();
            }			
        }

        private void buttonRemove_Click(object sender, System.EventArgs e)
        {
            // remove the condtion from the filter
            m_arrayConditions.RemoveAt(listConditions.SelectedIndices[0]);
 
            // SelectedIndices still reflects the list view at this point, because only the array
            // entry has been removed so far.
            int nSel = listConditions.SelectedIndices[0];
            // remove the query from all lists
            listConditions.Items.Remove(listConditions.SelectedItems[0]);

            // check if the first element has an operator and remvoe it
            if (nSel==0 && m_arrayConditions.Count>0)
            {
                FilterCondition fCond = (FilterCondition)m_arrayConditions[0];
                fCond.strOperator = "";
                m_arrayConditions[0] = fCond;
                listConditions.Items[0].Text = GetDisplayString(fCond.strOperator,
                                                fCond.strName, 
                                                fCond.strCondition, fCond.strValue);
            }

            OnChange();
            if (listConditions.Items.Count==0)
                buttonRemoveAll.Enabled = false;
            // Remove stays enabled here; it is disabled again by the selection handler when the
            // selection empties.
            listConditions.Refresh();	
        }

        /// <summary>
        /// Empties both the array and the list. It also clears and disables the per-scan box and
        /// disables the buttons that need conditions.
        /// </summary>
        private void buttonRemoveAll_Click(object sender, System.EventArgs e)
        {
            // Remove all conditions from the filter and the lists in the UI
            m_arrayConditions.Clear();
            listConditions.Items.Clear();
 
            checkPerScan.Checked = false;
            checkPerScan.Enabled = false;

            OnChange();
            buttonRemove.Enabled = false;
            buttonRemoveAll.Enabled = false;
            buttonEdit.Enabled = false;
        }

        /// <summary>
        /// Stores AND on the selected condition. The Enabled check ignores the Checked changes that
        /// EnableRadioConditions makes while the radios are disabled.
        /// </summary>
        private void radioAnd_CheckedChanged(object sender, System.EventArgs e)
        {
            // do not do anything when the event was caught on startup
            if (radioAnd.Enabled && listConditions.SelectedIndices.Count>0)
            {
                int nSel = listConditions.SelectedIndices[0];
                // Get the current condition from the filter
                FilterCondition fCond = (FilterCondition)m_arrayConditions[nSel];			
                // Set the "AND" operator for it
                fCond.strOperator = "AND";
                m_arrayConditions[nSel] = fCond;
                // Update in the UI
                listConditions.Items[nSel].Text = GetDisplayString(fCond.strOperator,
                    fCond.strName, fCond.strCondition, fCond.strValue);
                OnChange();	
            }
        }

        /// <summary>
        /// Mirrors radioAnd_CheckedChanged, storing OR on the selected condition.
        /// </summary>
        private void radioOr_CheckedChanged(object sender, System.EventArgs e)
        {
            // do not do anything when the event was caught on startup
            if (radioOr.Enabled && listConditions.SelectedIndices.Count>0)
            {
                int nSel = listConditions.SelectedIndices[0];
                // Get the current condition from the filter
                FilterCondition fCond = (FilterCondition)m_arrayConditions[nSel];			
                // Set the "OR" operator for it
                fCond.strOperator = "OR";
                m_arrayConditions[nSel] = fCond;
                // Update in the UI
                listConditions.Items[nSel].Text = GetDisplayString(fCond.strOperator,
                    fCond.strName, 
                    fCond.strCondition, fCond.strValue);	
                OnChange();
            }
        }

        /// <summary>
        /// Any edit of the name marks the filter as changed.
        /// </summary>
        private void textFilterName_TextChanged(object sender, System.EventArgs e)
        {
            OnChange();		
        }

        private void TabGeneral_Load(object sender, System.EventArgs e)
        {
            // The image list is attached when the control loads, before rows with image indexes
            // are shown.
            listConditions.SmallImageList = imageListQueries;		
        }

        /// <summary>
        /// Reuses the Edit handler, which requires exactly one selected row.
        /// </summary>
        private void listConditions_DoubleClick(object sender, System.EventArgs e)
        {
            // edit a condition on double-click if only one condition is selected
            if(listConditions.SelectedItems.Count==1)
                buttonEdit_Click(sender, null);
        }

        /// <summary>
        /// Delete removes the selected condition and Enter edits it, each only when exactly one row
        /// is selected. Both reuse the button handlers.
        /// </summary>
        private void listConditions_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // remove a condition if "Del" is pressed and only one condition is selected
            if(e.KeyCode==Keys.Delete && listConditions.SelectedItems.Count==1)
            {
                buttonRemove_Click(sender, null);
            }

            if(e.KeyCode==Keys.Enter && listConditions.SelectedItems.Count==1)
            {
                // edit a condition if "Enter" is pressed and only one condition is selected
                buttonEdit_Click(sender, null);
            }
        }

        /// <summary>
        /// Has no body, so messages the host sends to this tab have no effect.
        /// </summary>
        public void ProcessMessage(string p_strMessage, params object[] list)
        {
        }


        /// <summary>
        /// Copies the check box state into the selected condition and switches its icon between
        /// image 1 and image 2. OnChange is raised even when no row is selected.
        /// </summary>
        private void checkPerScan_CheckedChanged(object sender, System.EventArgs e)
        {
            if(listConditions.SelectedIndices.Count>0)
            {
                int nSel = listConditions.SelectedIndices[0];
                // Get the current condition from the filter
                FilterCondition fCond = (FilterCondition)m_arrayConditions[nSel];			
                // Set the flag for it
                fCond.bPerScan = checkPerScan.Checked;

                if(!fCond.bPerScan)
                    listConditions.Items[nSel].ImageIndex = 1;
                else 
                    listConditions.Items[nSel].ImageIndex = 2;

                // The changed condition is stored back at the same index.
                m_arrayConditions[nSel] = fCond;
            }

            OnChange();	
        }
    }
}
