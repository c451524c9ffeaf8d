/*
 * Provides a side panel for the VideoOS Smart Client that edits plugin settings and per-view
 * properties, and builds fixed view layouts. The constructor reads the saved port and test flag
 * from the plugin's options XML and fills every combo box from the view groups and hard-coded
 * lists. Init then subscribes to selected-view changes; each change stores the new view in
 * m_currentView and reloads the controls through UpdateIndexes. The two Apply buttons write back
 * either the view's property dictionary or the options XML, save it, and post a
 * PropertyChangeEvent message. Close must run after Init, because it unregisters the receiver that
 * Init created, and the walk feature keeps its state in static fields shared by every panel
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using System.Xml;
using CaltaTor.Background;

namespace CaltaTor.Client
{
    /// <summary>
    /// The client constructs the panel, then calls Init when it loads and Close when it closes; the
    /// fields below hold what those calls and the button handlers share.
    /// </summary>
    public class LandanixSidePanelControl : SidePanelUserControl
    {
        /// <summary>
        /// Designer container: InitializeComponent adds nothing to it, so it stays null and Dispose
        /// skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Standard WinForms disposal: the container is released only on an explicit dispose, and
        /// the base class always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three group boxes: General (port, test flag and their own Apply), Selected View
        /// Setup (mode, pane id, preset flag, alarm filter panel and Apply) and Create special
        /// layout (group, type, Create and Walk). The alarm panel starts hidden and disabled;
        /// OnComboClassName_SelectedIndexChanged toggles it.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCreate = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.comboViewGroup = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.listBoxType = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.checkEnablePresets = new System.Windows.Forms.CheckBox();
            this.panelAlarm = new System.Windows.Forms.Panel();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.comboAlarmFilter2To = new System.Windows.Forms.ComboBox();
            this.comboAlarmFilter1To = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboAlarmFilter2From = new System.Windows.Forms.ComboBox();
            this.comboAlarmFilter1From = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxLayoutName = new System.Windows.Forms.TextBox();
            this.comboPaneAdd = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboClassName = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.butApplyPort = new System.Windows.Forms.Button();
            this.GroupBoxGeneral = new System.Windows.Forms.GroupBox();
            this.textBoxPort = new System.Windows.Forms.MaskedTextBox();
            this.checkBoxTest = new System.Windows.Forms.CheckBox();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.panelAlarm.SuspendLayout();
            this.GroupBoxGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCreate
            // 
            this.buttonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCreate.Location = new System.Drawing.Point(53, 105);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(197, 23);
            this.buttonCreate.TabIndex = 0;
            this.buttonCreate.Text = "Create";
            this.buttonCreate.UseVisualStyleBackColor = true;
            this.buttonCreate.Click += new System.EventHandler(this.OnCreateClick);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.comboViewGroup);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.listBoxType);
            this.groupBox2.Controls.Add(this.buttonCreate);
            this.groupBox2.Location = new System.Drawing.Point(0, 468);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(256, 137);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Create special layout";
            // 
            // button2
            // 
            this.button2.Font = new System.Drawing.Font("Arial", 7.25F);
            this.button2.Location = new System.Drawing.Point(0, 105);
            this.button2.Margin = new System.Windows.Forms.Padding(0);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(40, 23);
            this.button2.TabIndex = 17;
            this.button2.Text = "Walk";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.OnWalk);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 36);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 16);
            this.label3.TabIndex = 11;
            this.label3.Text = "Group:";
            // 
            // comboViewGroup
            // 
            this.comboViewGroup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboViewGroup.FormattingEnabled = true;
            this.comboViewGroup.Location = new System.Drawing.Point(56, 33);
            this.comboViewGroup.Name = "comboViewGroup";
            this.comboViewGroup.Size = new System.Drawing.Size(191, 23);
            this.comboViewGroup.TabIndex = 10;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 72);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "Type:";
            // 
            // listBoxType
            // 
            this.listBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listBoxType.FormattingEnabled = true;
            this.listBoxType.ItemHeight = 15;
            this.listBoxType.Items.AddRange(new object[] {
            "Quad vertical \t( 2 x 2 )"});
            this.listBoxType.Location = new System.Drawing.Point(56, 69);
            this.listBoxType.Name = "listBoxType";
            this.listBoxType.Size = new System.Drawing.Size(191, 23);
            this.listBoxType.TabIndex = 1;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.checkEnablePresets);
            this.groupBox3.Controls.Add(this.panelAlarm);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.textBoxLayoutName);
            this.groupBox3.Controls.Add(this.comboPaneAdd);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.comboClassName);
            this.groupBox3.Controls.Add(this.button1);
            this.groupBox3.Location = new System.Drawing.Point(3, 97);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(253, 348);
            this.groupBox3.TabIndex = 12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Selected View Setup";
            // 
            // checkEnablePresets
            // 
            this.checkEnablePresets.AutoSize = true;
            this.checkEnablePresets.Location = new System.Drawing.Point(9, 154);
            this.checkEnablePresets.Name = "checkEnablePresets";
            this.checkEnablePresets.Size = new System.Drawing.Size(168, 20);
            this.checkEnablePresets.TabIndex = 18;
            this.checkEnablePresets.Text = "Enable cameras presets";
            this.checkEnablePresets.UseVisualStyleBackColor = true;
            // 
            // panelAlarm
            // 
            this.panelAlarm.Controls.Add(this.label11);
            this.panelAlarm.Controls.Add(this.label10);
            this.panelAlarm.Controls.Add(this.label9);
            this.panelAlarm.Controls.Add(this.label8);
            this.panelAlarm.Controls.Add(this.comboAlarmFilter2To);
            this.panelAlarm.Controls.Add(this.comboAlarmFilter1To);
            this.panelAlarm.Controls.Add(this.label7);
            this.panelAlarm.Controls.Add(this.label6);
            this.panelAlarm.Controls.Add(this.comboAlarmFilter2From);
            this.panelAlarm.Controls.Add(this.comboAlarmFilter1From);
            this.panelAlarm.Enabled = false;
            this.panelAlarm.Location = new System.Drawing.Point(1, 190);
            this.panelAlarm.Name = "panelAlarm";
            this.panelAlarm.Size = new System.Drawing.Size(244, 98);
            this.panelAlarm.TabIndex = 14;
            this.panelAlarm.Visible = false;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(67, 72);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(49, 16);
            this.label11.TabIndex = 9;
            this.label11.Text = "Priority";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(67, 27);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(49, 16);
            this.label10.TabIndex = 8;
            this.label10.Text = "Priority";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(159, 72);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(19, 16);
            this.label9.TabIndex = 7;
            this.label9.Text = "to";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(159, 27);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(19, 16);
            this.label8.TabIndex = 6;
            this.label8.Text = "to";
            // 
            // comboAlarmFilter2To
            // 
            this.comboAlarmFilter2To.FormattingEnabled = true;
            this.comboAlarmFilter2To.Location = new System.Drawing.Point(188, 69);
            this.comboAlarmFilter2To.Name = "comboAlarmFilter2To";
            this.comboAlarmFilter2To.Size = new System.Drawing.Size(31, 23);
            this.comboAlarmFilter2To.TabIndex = 5;
            // 
            // comboAlarmFilter1To
            // 
            this.comboAlarmFilter1To.FormattingEnabled = true;
            this.comboAlarmFilter1To.Location = new System.Drawing.Point(188, 24);
            this.comboAlarmFilter1To.Name = "comboAlarmFilter1To";
            this.comboAlarmFilter1To.Size = new System.Drawing.Size(31, 23);
            this.comboAlarmFilter1To.TabIndex = 4;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 50);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(155, 16);
            this.label7.TabIndex = 3;
            this.label7.Text = "Filter for selected alarms:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 5);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(139, 16);
            this.label6.TabIndex = 2;
            this.label6.Text = "Filter for active alarms:";
            // 
            // comboAlarmFilter2From
            // 
            this.comboAlarmFilter2From.FormattingEnabled = true;
            this.comboAlarmFilter2From.Location = new System.Drawing.Point(122, 69);
            this.comboAlarmFilter2From.Name = "comboAlarmFilter2From";
            this.comboAlarmFilter2From.Size = new System.Drawing.Size(31, 23);
            this.comboAlarmFilter2From.TabIndex = 1;
            // 
            // comboAlarmFilter1From
            // 
            this.comboAlarmFilter1From.FormattingEnabled = true;
            this.comboAlarmFilter1From.Location = new System.Drawing.Point(122, 24);
            this.comboAlarmFilter1From.Name = "comboAlarmFilter1From";
            this.comboAlarmFilter1From.Size = new System.Drawing.Size(31, 23);
            this.comboAlarmFilter1From.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 16);
            this.label1.TabIndex = 12;
            this.label1.Text = "View:";
            // 
            // textBoxLayoutName
            // 
            this.textBoxLayoutName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLayoutName.Location = new System.Drawing.Point(53, 26);
            this.textBoxLayoutName.Name = "textBoxLayoutName";
            this.textBoxLayoutName.ReadOnly = true;
            this.textBoxLayoutName.Size = new System.Drawing.Size(194, 22);
            this.textBoxLayoutName.TabIndex = 13;
            // 
            // comboPaneAdd
            // 
            this.comboPaneAdd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPaneAdd.FormattingEnabled = true;
            this.comboPaneAdd.ItemHeight = 15;
            this.comboPaneAdd.Location = new System.Drawing.Point(56, 115);
            this.comboPaneAdd.Name = "comboPaneAdd";
            this.comboPaneAdd.Size = new System.Drawing.Size(191, 23);
            this.comboPaneAdd.TabIndex = 11;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(120, 16);
            this.label4.TabIndex = 10;
            this.label4.Text = "DBM6000 Address:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 66);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(44, 16);
            this.label5.TabIndex = 9;
            this.label5.Text = "Mode:";
            // 
            // comboClassName
            // 
            this.comboClassName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboClassName.FormattingEnabled = true;
            this.comboClassName.ItemHeight = 15;
            this.comboClassName.Location = new System.Drawing.Point(56, 62);
            this.comboClassName.Name = "comboClassName";
            this.comboClassName.Size = new System.Drawing.Size(191, 23);
            this.comboClassName.TabIndex = 1;
            this.comboClassName.SelectedIndexChanged += new System.EventHandler(this.OnComboClassName_SelectedIndexChanged);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(165, 314);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(80, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Apply";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.OnDefineClick);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 24);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(36, 16);
            this.label12.TabIndex = 13;
            this.label12.Text = "Port:";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(51, 41);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(153, 14);
            this.label13.TabIndex = 15;
            this.label13.Text = "Restart client to apply change";
            // 
            // butApplyPort
            // 
            this.butApplyPort.Location = new System.Drawing.Point(165, 58);
            this.butApplyPort.Name = "butApplyPort";
            this.butApplyPort.Size = new System.Drawing.Size(80, 24);
            this.butApplyPort.TabIndex = 16;
            this.butApplyPort.Text = "Apply";
            this.butApplyPort.UseVisualStyleBackColor = true;
            this.butApplyPort.Click += new System.EventHandler(this.butApplyPort_Click);
            // 
            // GroupBoxGeneral
            // 
            this.GroupBoxGeneral.Controls.Add(this.textBoxPort);
            this.GroupBoxGeneral.Controls.Add(this.checkBoxTest);
            this.GroupBoxGeneral.Controls.Add(this.label13);
            this.GroupBoxGeneral.Controls.Add(this.butApplyPort);
            this.GroupBoxGeneral.Controls.Add(this.label12);
            this.GroupBoxGeneral.Location = new System.Drawing.Point(3, 2);
            this.GroupBoxGeneral.Name = "GroupBoxGeneral";
            this.GroupBoxGeneral.Size = new System.Drawing.Size(253, 89);
            this.GroupBoxGeneral.TabIndex = 17;
            this.GroupBoxGeneral.TabStop = false;
            this.GroupBoxGeneral.Text = "General";
            // 
            // textBoxPort
            // 
            this.textBoxPort.HidePromptOnLeave = true;
            this.textBoxPort.Location = new System.Drawing.Point(54, 18);
            this.textBoxPort.Mask = "99999";
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(100, 22);
            this.textBoxPort.TabIndex = 18;
            this.textBoxPort.ValidatingType = typeof(int);
            // 
            // checkBoxTest
            // 
            this.checkBoxTest.AutoSize = true;
            this.checkBoxTest.Location = new System.Drawing.Point(9, 58);
            this.checkBoxTest.Name = "checkBoxTest";
            this.checkBoxTest.Size = new System.Drawing.Size(139, 20);
            this.checkBoxTest.TabIndex = 17;
            this.checkBoxTest.Text = "Image with test info";
            this.checkBoxTest.UseVisualStyleBackColor = true;
            // 
            // LandanixSidePanelControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.GroupBoxGeneral);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Font = new System.Drawing.Font("Arial", 9.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "LandanixSidePanelControl";
            this.Size = new System.Drawing.Size(256, 451);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.panelAlarm.ResumeLayout(false);
            this.panelAlarm.PerformLayout();
            this.GroupBoxGeneral.ResumeLayout(false);
            this.GroupBoxGeneral.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Token returned by RegisterReceiver in Init; Close hands it back to UnRegisterReceiver,
        /// so it must not be replaced between the two calls.
        /// </summary>
        object m_notifyViewChanged;    // We register this object as a receiver to the messages. Actually you can just as well implement the receiver-code direct in the
        // UserControl, and have it inherit from MessageReceiver, but as most plugin-controls are inheriting from other types, they can not also inherit from
        // MessageReceiver. This system allows for a better control of the receiver object, as you can destroy it when the plugin-control closes etc.
        private Button buttonCreate;
        private GroupBox groupBox2;
        private Label label2;
        private ComboBox listBoxType;
        private GroupBox groupBox3;
        private ComboBox comboPaneAdd;
        private Label label4;
        private Label label5;
        private ComboBox comboClassName;
        private Button button1;
        private Label label3;
        private ComboBox comboViewGroup;
        private Label label1;
        private TextBox textBoxLayoutName;
        /// <summary>
        /// View whose properties the setup group edits. It is null before Init, or after a change
        /// message whose data is not a ViewAndLayoutItem, so each handler that edits a view checks
        /// it first.
        /// </summary>
        private ViewAndLayoutItem m_currentView;		// Updated when the view changes	
        private Panel panelAlarm;
        private Label label7;
        private Label label6;
        private ComboBox comboAlarmFilter2From;
        private ComboBox comboAlarmFilter1From;
        private Label label9;
        private Label label8;
        private ComboBox comboAlarmFilter2To;
        private ComboBox comboAlarmFilter1To;
        private Label label11;
        private Label label10;
        private Label label12;
        private Label label13;
        private Button butApplyPort;
        private Button button2;
        private GroupBox GroupBoxGeneral;
        private CheckBox checkBoxTest;
        private MaskedTextBox textBoxPort;
        private CheckBox checkEnablePresets;
        /// <summary>
        /// Pane index of the running walk, or -1 when no walk runs; it is static, so every panel
        /// instance and the shared timer callback see the same value.
        /// </summary>
        static private int indexWalking = -1;

        /// <summary>
        /// Entry of comboViewGroup; it holds only the two names, which OnCreateClick matches again
        /// against a fresh item list.
        /// </summary>
        private class GroupAndView
        {
            public string sGroup;
            public string sView;

            override public string ToString()
            {
                // Display text in the combo: group "Main" and view "Lobby" show as "Main - Lobby".
                return sGroup + " - " + sView;
            }
        }
        /// <summary>
        /// Entry of comboClassName: sText is shown, while sId is stored in the view's
        /// LandanixClassName property and matched in UpdateIndexes.
        /// </summary>
        private class StringAndId
        {
            public string sText;
            public string sId;

            override public string ToString() { return sText; }
        }
        public LandanixSidePanelControl()
        {
            InitializeComponent();
            // Used when the options XML is missing or has no port node.
            int iPort = CaltaTorDefinition.nDefaultPort;
            // Reads the same options scope that butApplyPort_Click saves to, so the values shown
            // here are the ones written there.
            XmlNode xmlLandanix = Configuration.Instance.GetOptionsConfiguration(CaltaTorDefinition.CaltaTorId, true);
            if (xmlLandanix != null)
            {
                foreach (XmlNode nodeOption in xmlLandanix.ChildNodes)
                {
                    if (nodeOption.Name.Equals("port"))
                    { 
                        // int.Parse and bool.Parse throw on malformed text, which aborts
                        // construction of the panel; if a node repeats, the last one wins.
                        iPort = int.Parse(nodeOption.InnerText);
                    }
                    else if (nodeOption.Name.Equals("TestInfo"))
                    {
                        checkBoxTest.Checked = bool.Parse(nodeOption.InnerText);
                    }
                }
            }
            textBoxPort.Text = iPort.ToString();

            List<Item> items = ClientControl.Instance.GetViewGroupItems();
            if (items.Count < 1)
            {
                // An empty group list aborts construction with an MIPException.
                throw new MIPException("You do not have access to any groups?");
            }
            foreach (ConfigItem op in items)
            {
                // Only groups whose FQID kind is View are listed; each of their child views
                // becomes one entry.
                if (op.FQID.Kind == Kind.View)
                {                  
                    int nViews = 0;
                    foreach (ConfigItem oc in op.GetChildren())
                    {
                        GroupAndView gOAv = new GroupAndView();
                        gOAv.sGroup = op.Name;
                        gOAv.sView = oc.Name;

                        comboViewGroup.Items.Add(gOAv);
                        nViews++;
                    }
                    // A group without views still gets one entry under the fixed view name, unless
                    // its ReadOnly property is "True" in any letter case. OnCreateClick creates
                    // that view when the entry is chosen.
                    if (nViews == 0)
                    {
                        bool bTotalAccessToGroup = true;
                        string st;
                        if (op.Properties.TryGetValue("ReadOnly", out st) && st.Equals("True", StringComparison.OrdinalIgnoreCase))
                        {
                            bTotalAccessToGroup = false;
                        }
                        if (bTotalAccessToGroup)
                        {
                            GroupAndView gOAv = new GroupAndView();
                            gOAv.sGroup = op.Name;
                            gOAv.sView = "DBM6000";

                            comboViewGroup.Items.Add(gOAv);
                        }
                    }
                }
            }
            // Preselects the first entry so Create works without a manual pick; with no entries,
            // the selection stays empty and Create does nothing.
            if (comboViewGroup.Items.Count > 0)
            {
                comboViewGroup.SelectedIndex = 0;
            }

            // Adds nine strings, "10" through "90" in steps of 10. UpdateIndexes selects by exact
            // string, so a stored value outside this set leaves no selection.
            for (int i = 10; i < 100; i += 10)
            {
                comboPaneAdd.Items.Add(i.ToString());      
            }

            // The order here affects only display, because selection and storage go through sId,
            // not through the list index.
            StringAndId o1 = new StringAndId();
            o1.sText = "Shift auto";
            o1.sId = "StandardShift1";
            comboClassName.Items.Add(o1);

            StringAndId o2 = new StringAndId();
            o2.sText = "Shift by 2";
            o2.sId = "FixedShift2";
            comboClassName.Items.Add(o2);

            StringAndId o3 = new StringAndId();
            o3.sText = "Just activate preset";
            o3.sId = ViewJustPreset.ClassName;
            comboClassName.Items.Add(o3);

            StringAndId o4 = new StringAndId();
            o4.sText = "Alarme 3,1,1,1 ";
            o4.sId = AlarmeIxmerix.ClassName;
            comboClassName.Items.Add(o4);

            StringAndId o5 = new StringAndId();
            o5.sText = "Alternate zoom on tiles 1 and 2";
            o5.sId = "AltZoom";
            comboClassName.Items.Add(o5);

            // Each alarm filter combo gets the shorts 1 to 9, so an item's index equals its value
            // minus one. OnComboClassName_SelectedIndexChanged relies on this when it restores a
            // saved value.
            for (short s = 1; s <= 9; s++)
            {
                comboAlarmFilter1From.Items.Add(s);
                comboAlarmFilter1To.Items.Add(s);
                comboAlarmFilter2From.Items.Add(s);
                comboAlarmFilter2To.Items.Add(s);
            }
        }

        // called when this user control is loading: otherwise the constructor
        public override void Init()
        {
            // Only SelectedViewChangedIndication messages reach ViewChangedHandler.
            m_notifyViewChanged = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(ViewChangedHandler), new MessageIdFilter(MessageId.SmartClient.SelectedViewChangedIndication));

            // Fills the controls with the view selected at load time, rather than waiting for the
            // next change message.
            m_currentView = BackgroundTask.GetCurrentView();
            UpdateIndexes();
        }

        // This function will be called when the panel is closing, we cleanup the message receiver.
        // Implementing the 'Close' function is optional
        public override void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(m_notifyViewChanged);
        }

        /// <summary>
        /// Runs on each selected-view change. If the message data is not a ViewAndLayoutItem,
        /// m_currentView becomes null and UpdateIndexes leaves the controls showing the previous
        /// view; returning null sends no reply.
        /// </summary>
        private object ViewChangedHandler(VideoOS.Platform.Messaging.Message message, FQID s, FQID r)
        {
            m_currentView = message.Data as ViewAndLayoutItem;
            UpdateIndexes();
            return null;
        }

        /// <summary>
        /// Linear, case-sensitive search that returns the first item with the given name, or null;
        /// OnCreateClick uses it to avoid creating duplicate view names.
        /// </summary>
        public static Item FindName(string name, List<Item> items)
        {
            foreach (Item item in items)
                if (item.Name == name)
                {
                    return item;
                }
            return null;
        }
        /// <summary>
        /// Copies the current view's stored properties into the setup controls; a null view changes
        /// nothing.
        /// </summary>
        private void UpdateIndexes()
        {
            if (m_currentView != null)
            {
                // Clearing first ensures that a view without LandanixPaneId shows no selection
                // instead of the previous view's value.
                comboPaneAdd.SelectedItem = null;
                string st;
                if (m_currentView.Properties.TryGetValue("LandanixPaneId", out st))
                {
                    comboPaneAdd.SelectedItem = st;
                }
                comboClassName.SelectedItem = null;
                // When the index changes, setting SelectedItem raises
                // OnComboClassName_SelectedIndexChanged, which shows or hides the alarm panel and
                // loads this view's filter values.
                if (m_currentView.Properties.TryGetValue("LandanixClassName", out st))
                {
                    foreach (StringAndId si in comboClassName.Items)
                    {
                        if (si.sId == st)
                        {
                            comboClassName.SelectedItem = si;
                            break;
                        }
                    }
                }
                // A missing EnablePreset counts as enabled. When the property is present, only the
                // exact text "True", as bool.ToString writes it in OnDefineClick, gives a checked
                // box, so "true" in lower case leaves it unchecked.
                if (!m_currentView.Properties.TryGetValue("EnablePreset", out st) || st.Equals("True"))
                {
                    checkEnablePresets.Checked = true;
                }
                else
                {
                    checkEnablePresets.Checked = false;
                }
                textBoxLayoutName.Text = m_currentView.Name;
            }
        }
        /// <summary>
        /// Captured when a walk starts, so a view change during the walk does not alter which
        /// layout bounds it.
        /// </summary>
        static ViewAndLayoutItem walkingView;
        static System.Windows.Forms.Timer walkingTimer;
        /// <summary>
        /// One walk step: it selects pane indexWalking, or deselects once the index reaches the
        /// layout length, then advances. With 4 panes, ticks select 0, 1, 2 and 3; the fifth tick
        /// deselects, the index becomes 5, which is above 4, so the timer stays off and
        /// indexWalking returns to -1.
        /// </summary>
        static void OnTimerWalk(Object myObject, EventArgs myEventArgs)
        {
            walkingTimer.Stop();
            if (indexWalking >= 0 && walkingView != null && indexWalking < walkingView.Layout.Length)
            {
                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.SetSelectedViewItemCommand, new SetSelectedViewItemData() { LayoutIndex = indexWalking, MoveCommand = "Index" }));
            }
            else
            {
                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.SetSelectedViewItemCommand, new SetSelectedViewItemData() { LayoutIndex = 0, MoveCommand = "Deselect" }));
            }
            // A null walkingView also ends the walk, right after the deselect message.
            if (walkingView == null || ++indexWalking > walkingView.Layout.Length)
            {
                walkingTimer.Enabled = false;
                indexWalking = -1;
            }
            else
            {
                walkingTimer.Enabled = true;
            }
        }
        /// <summary>
        /// Toggles walking: a click while idle starts from pane 0 of the current view, and a click
        /// while walking stops the timer and resets the index. The timer is created once, with a
        /// 333 ms interval, and reused by later walks and other instances.
        /// </summary>
        private void OnWalk(object sender, EventArgs e)
        {
            if (indexWalking < 0)
            {
                walkingView = m_currentView;
                if (walkingTimer == null)
                {
                    walkingTimer = new System.Windows.Forms.Timer();
                    walkingTimer.Tick += new EventHandler(OnTimerWalk);
                    walkingTimer.Interval = 333;
                }
                indexWalking = 0;
                // The first tick fires only after one interval, so pane 0 is selected 333 ms after
                // the click.
                walkingTimer.Start();
            }
            else
            {
                if (walkingTimer != null)
                {
                    walkingTimer.Stop();
                    indexWalking = -1;
                }
            }
        }

        /// <summary>
        /// Writes each child's current camera back into the view as a camera item at the child's
        /// Index, then saves. Children without a parseable Index or CurrentCameraId are skipped.
        /// </summary>
        private void OnSaveCameras(object sender, EventArgs e)
        {
            if (m_currentView != null)
            {
                List<Item> children = m_currentView.GetChildren();
                Guid gId = Guid.Empty;
                int ind = 0;
                string st;
                foreach (Item iChild in children)
                {
                    if (iChild.Properties.TryGetValue("Index", out st) && int.TryParse(st, out ind) && iChild.Properties.TryGetValue("CurrentCameraId", out st) && Guid.TryParse(st, out gId))
                    {
                        Dictionary<string, string> properties = new Dictionary<string, string>();
                        properties.Add("CameraId", gId.ToString());

                        m_currentView.InsertBuiltinViewItem(ind, ViewAndLayoutItem.CameraBuiltinId, properties);
                    }
                }
                m_currentView.Save();
            }
        }
        /// <summary>
        /// Depth-first search that returns the object id of the first camera item that is not a
        /// folder, descending into servers, camera folders and folders; other kinds are skipped,
        /// and an empty string means no camera was found.
        /// </summary>
        private string JustGetAnyCamera(List<Item> items)
        {
            foreach (Item iChild in items)
            {
                if (iChild.FQID.Kind == Kind.Camera && iChild.FQID.FolderType == FolderType.No)
                {
                    return iChild.FQID.ObjectId.ToString();
                }
                else if (iChild.FQID.Kind == Kind.Server || iChild.FQID.Kind == Kind.Camera || iChild.FQID.Kind == Kind.Folder)
                {
                    string sChild = JustGetAnyCamera(iChild.GetChildren());
                    if (sChild != "")
                    {
                        return sChild;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Creates a predefined layout view inside the chosen group, saves it, and asks the client
        /// to show it in a window; both the type and the group must be selected.
        /// </summary>
        private void OnCreateClick(object sender, EventArgs e)
        {
            if (this.listBoxType.SelectedItem != null && this.comboViewGroup.SelectedItem != null)
            {
                ConfigItem vi = null;
                ConfigItem oOwner = null;

                // Finds the group and view by name; if the constructor's fixed-name entry has no
                // view yet, it is created here as a user-defined child of the group.
                List<Item> viewGroups = ClientControl.Instance.GetViewGroupItems();
                foreach (ConfigItem op in viewGroups)
                {
                    if (op.Name == ((GroupAndView)(comboViewGroup.SelectedItem)).sGroup)
                    {
                        oOwner = op;
                        foreach (ConfigItem oc in op.GetChildren())
                        {
                            if (oc.Name == ((GroupAndView)(comboViewGroup.SelectedItem)).sView)
                            {
                                vi = oc;
                                break;
                            }
                        }
                        if (vi == null && ((GroupAndView)(comboViewGroup.SelectedItem)).sView == "DBM6000")
                        {
                            vi = op.AddChild("DBM6000", Kind.View, FolderType.UserDefined);
                            break;
                        }
                    }
                }
                // If no view matches, nothing is changed.
                if (vi == null)
                {
                    return;
                }
                List<Item> children = vi.GetChildren();
                switch (this.listBoxType.SelectedIndex)
                {
                    case -1:
                        {
                            if (FindName("Alarmes", children) != null)
                            {
                                break;
                            }
                            // Six tiles on a 3 by 3 grid of 333 units: tile 0 is a 666 square at
                            // the top left, tiles 1 and 2 stack at x 666, and tiles 3 to 5 fill
                            // the bottom row at y 666.
                            int iGeometry = 333;
                            Rectangle[] rRec = new Rectangle[6];
                            rRec[0] = new Rectangle(0, 0, iGeometry * 2, iGeometry * 2);
                            rRec[1] = new Rectangle(iGeometry * 2, 0, iGeometry, iGeometry);
                            rRec[2] = new Rectangle(iGeometry * 2, iGeometry, iGeometry, iGeometry);
                            rRec[3] = new Rectangle(0, iGeometry * 2, iGeometry, iGeometry);
                            rRec[4] = new Rectangle(iGeometry, iGeometry * 2, iGeometry, iGeometry);
                            rRec[5] = new Rectangle(iGeometry * 2, iGeometry * 2, iGeometry, iGeometry);
                            ViewAndLayoutItem oRecent = (ViewAndLayoutItem)vi.AddChild("Alarmes", Kind.View, FolderType.No);
                            oRecent.Layout = rRec;
                            oRecent.Properties["Created"] = DateTime.Now.ToLongDateString();
                            oRecent.Properties["LandanixLayout"] = "xy111323313233";
                            oRecent.Properties["LandanixViewType"] = "Alarm1+2+3";
                            oRecent.Save();
                            // Marks the owning group as changed after the new view has been saved.
                            oOwner.PropertiesModified();

                            List<Item> ilWindows = Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Window);
                            // Targets the first known window; if there is none, a constructed FQID
                            // with an empty guid is sent instead.
                            FQID fWindow = new FQID(new ServerId("SC", "", 0, Guid.Empty));
                            if (ilWindows.Count > 0)
                            {
                                fWindow = ilWindows[0].FQID;
                            }
                            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("SmartClient.MultiWindowCommand", new MultiWindowCommandData() { MultiWindowCommand = "SetViewInWindow", View = oRecent.FQID, Window = fWindow }));
                            break;
                        }
                    case -2:
                        {
                            // Picks the first free suffix: if "Speed gates-0" and "Speed gates-1"
                            // exist, the new view is named "Speed gates-2".
                            int icoord = 0;
                            while (FindName("Speed gates-" + icoord.ToString(), children) != null)
                            {
                                icoord++;
                            }
                            // Ten tiles: two 499 squares across the top, then eight 249 squares in
                            // two rows of four at y 499 and y 749.
                            Rectangle[] rRec = new Rectangle[10];
                            rRec[0] = new Rectangle(0, 0, 499, 499);
                            rRec[1] = new Rectangle(499, 0, 499, 499);
                            rRec[2] = new Rectangle(0, 499, 249, 249);
                            rRec[3] = new Rectangle(249, 499, 249, 249);
                            rRec[4] = new Rectangle(499, 499, 249, 249);
                            rRec[5] = new Rectangle(749, 499, 249, 249);
                            rRec[6] = new Rectangle(0, 749, 249, 249);
                            rRec[7] = new Rectangle(249, 749, 249, 249);
                            rRec[8] = new Rectangle(499, 749, 249, 249);
                            rRec[9] = new Rectangle(749, 749, 249, 249);

                            ViewAndLayoutItem oViewMine = (ViewAndLayoutItem)vi.AddChild("Speed gates-" + icoord.ToString(), Kind.View, FolderType.No);
                            oViewMine.Layout = rRec;
                            oViewMine.Properties["Created"] = DateTime.Now.ToLongDateString();
                            oViewMine.Properties["LandanixLayout"] = "xy11132122232431323334";
                            oViewMine.Save();
                            oOwner.PropertiesModified();

                            List<Item> ilWindows = Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Window);
                            FQID fWindow = new FQID(new ServerId("SC", "", 0, Guid.Empty));
                            if (ilWindows.Count > 0)
                            {
                                fWindow = ilWindows[0].FQID;
                            }
                            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("SmartClient.MultiWindowCommand", new MultiWindowCommandData() { MultiWindowCommand = "SetViewInWindow", View = oViewMine.FQID, Window = fWindow }));
                            break;
                        }
                    case 0: // Quad
                        {
                            // An existing child with this name stops creation, so repeated clicks
                            // do not duplicate the view.
                            if (FindName("DBM2X2", children) != null)
                            {
                                break;
                            }
                            // Four 499 squares listed column by column: (0,0), (0,499), (499,0),
                            // (499,499), so tile 1 sits below tile 0, not beside it.
                            int iGeometry = 499;
                            Rectangle[] rRec = new Rectangle[4];
                            rRec[0] = new Rectangle(0, 0, iGeometry, iGeometry);
                            rRec[1] = new Rectangle(0, iGeometry, iGeometry, iGeometry);
                            rRec[2] = new Rectangle(iGeometry, 0, iGeometry, iGeometry);
                            rRec[3] = new Rectangle(iGeometry, iGeometry, iGeometry, iGeometry);
                            ViewAndLayoutItem oViewMine = (ViewAndLayoutItem)vi.AddChild("DBM2X2", Kind.View, FolderType.No);
                            oViewMine.Layout = rRec;
                            oViewMine.Properties["Created"] = DateTime.Now.ToLongDateString();
                            oViewMine.Properties["LandanixLayout"] = "xy11211222";
                            oViewMine.Save();
                            oOwner.PropertiesModified();
                            List<Item> ilWindows = Configuration.Instance.GetItemsByKind(VideoOS.Platform.Kind.Window);
                            FQID fWindow = new FQID(new ServerId("SC", "", 0, Guid.Empty));
                            if (ilWindows.Count > 0)
                            {
                                fWindow = ilWindows[0].FQID;
                            }
                            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message("SmartClient.MultiWindowCommand", new MultiWindowCommandData() { MultiWindowCommand = "SetViewInWindow", View = oViewMine.FQID, Window = fWindow }));
                            break;
                        }
                }
            }
            return;
        }
        /// <summary>
        /// Stores the panel's choices as properties of the current view and saves it; this needs
        /// both a view and a selected mode.
        /// </summary>
        private void OnDefineClick(object sender, EventArgs e)
        {
            if (m_currentView != null && comboClassName.SelectedItem != null)
            {
                string sClassName = ((StringAndId)(comboClassName.SelectedItem)).sId;
                // Removing first lets Add succeed when the key already exists.
                m_currentView.Properties.Remove("LandanixClassName");
                m_currentView.Properties.Add("LandanixClassName", sClassName);
                // The pane id, alarm filters and preset flag are written only when a pane id is
                // selected; without one, only the mode changes and the old values stay.
                if (comboPaneAdd.SelectedItem != null)
                {
                    m_currentView.Properties.Remove("LandanixPaneId");
                    m_currentView.Properties.Add("LandanixPaneId", comboPaneAdd.SelectedItem.ToString());
                    if (sClassName.Equals(AlarmeIxmerix.ClassName))
                    {
                        // Same control order as in OnComboClassName_SelectedIndexChanged, so
                        // AlarmeIxmerix.keys[i] maps to the same combo in both places; an empty
                        // combo removes its key.
                        ComboBox[] comBoxs = { comboAlarmFilter1From, comboAlarmFilter1To, comboAlarmFilter2From, comboAlarmFilter2To };
                        for (int i = 0; i < comBoxs.Length; i++)
                        {
                            if (comBoxs[i].SelectedItem != null)
                            {

                                m_currentView.Properties[AlarmeIxmerix.keys[i]] = comBoxs[i].SelectedItem.ToString();
                            }
                            else
                            {
                                m_currentView.Properties.Remove(AlarmeIxmerix.keys[i]);
                            }
                        }
                    }
                    m_currentView.Properties["EnablePreset"] = checkEnablePresets.Checked.ToString();
                }
                m_currentView.Save();
                // Posted after Save, so receivers that read the view see the new values; the
                // message carries the chosen mode id.
                EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message(PropertyChangeEvent.CMD, new PropertyChangeEvent() { sLandanixProperty = sClassName }));
            }
        }

        /// <summary>
        /// Shows the alarm filter panel, with each saved filter restored, only for the
        /// AlarmeIxmerix mode, and hides the preset box only for ViewJustPreset.
        /// </summary>
        private void OnComboClassName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboClassName.SelectedItem != null && ((StringAndId)(comboClassName.SelectedItem)).sId == AlarmeIxmerix.ClassName)
            {
                ComboBox[] comBoxs = { comboAlarmFilter1From, comboAlarmFilter1To, comboAlarmFilter2From, comboAlarmFilter2To };

                for (int i = 0; i < comBoxs.Length; i++)
                {
                    string sProperty;
                    int iItem;
                    if (m_currentView != null && m_currentView.Properties.TryGetValue(AlarmeIxmerix.keys[i], out sProperty) && sProperty != null
                        && int.TryParse(sProperty, out iItem))
                    {
                        // A stored value v selects index v - 1, so "3" selects item 3. Missing or
                        // unparseable values leave the combo as it was; a stored 0 clears the
                        // selection, and values above 9 give an index outside the nine items,
                        // which the combo rejects with an exception.
                        comBoxs[i].SelectedIndex = iItem - 1;
                    }
                }
                panelAlarm.Visible = true;
                panelAlarm.Enabled = true;
            }
            else
            {
                panelAlarm.Visible = false;
                panelAlarm.Enabled = false;
            }
            if (comboClassName.SelectedItem != null && ((StringAndId)(comboClassName.SelectedItem)).sId == ViewJustPreset.ClassName)
            {
                checkEnablePresets.Visible = false;
            }
            else
            {
                checkEnablePresets.Visible = true;
            }
        }

        /// <summary>
        /// Sets the text of the first child named nodeName, or appends a new element with that name
        /// when none exists, so repeated saves do not duplicate nodes.
        /// </summary>
        private void SetXmlElement(XmlNode xmlLandanix, string nodeName, string nodeInnerText)
        {
            foreach (XmlNode nodeOption in xmlLandanix.ChildNodes)
            {
                if (nodeOption.Name.Equals(nodeName))
                {
                    nodeOption.InnerText = nodeInnerText;
                    return;
                }
            }
            XmlElement xOption = xmlLandanix.OwnerDocument.CreateElement(nodeName);
            xOption.InnerText = nodeInnerText;
            xmlLandanix.AppendChild(xOption);
        }

        /// <summary>
        /// Writes the port and test flag into the options XML and saves it. The port is written
        /// only when the text parses as an int, so an empty box keeps the previous port, while
        /// TestInfo is always written. The panel's label asks for a client restart before the port
        /// takes effect.
        /// </summary>
        private void butApplyPort_Click(object sender, EventArgs e)
        {
            XmlNode xmlLandanix = Configuration.Instance.GetOptionsConfiguration(CaltaTorDefinition.CaltaTorId, true);

            int iPort;
            if (int.TryParse(textBoxPort.Text, out iPort))
            {
                SetXmlElement(xmlLandanix, "port", textBoxPort.Text);
            }
            SetXmlElement(xmlLandanix, "TestInfo", checkBoxTest.Checked.ToString());

            Configuration.Instance.SaveOptionsConfiguration(CaltaTorDefinition.CaltaTorId, true, xmlLandanix);
            EnvironmentManager.Instance.PostMessage(new VideoOS.Platform.Messaging.Message(PropertyChangeEvent.CMD, new PropertyChangeEvent() { sLandanixProperty = "xmlLandanix" }));
        }
    }
}
