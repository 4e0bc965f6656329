/*
 * Walks a five-page wizard that finds inverters on the network, flashes firmware onto the chosen
 * ones, and then confirms which updated units answer again. Scanning runs on the UI thread through
 * the GalriRoApp helper, whose found-unit events add rows as results arrive. When the detect page
 * closes, the checked rows pick the entries of the update table. The Update button queues one
 * flash per row on the thread pool, and a final work item waits on all their events before
 * marshalling TestFlashResults back to the UI, which records successes and may start one retry
 * round. The results page then runs a background thread that polls the helper until every
 * successful address has been found again.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace QA_App
{
	public class UpgradeWizard : System.Windows.Forms.Form
	{
        /// <summary>
        /// Signature used to marshal a found inverter onto the UI thread with BeginInvoke.
        /// </summary>
        public delegate void InsertInverterCallback(InverterInfo objInverterInfo);
        /// <summary>
        /// Signature used to marshal a per-row flash progress report from a worker thread onto the
        /// UI thread.
        /// </summary>
        public delegate void UpdateFlashStatusCallback(string strIpAddress, string strVersion, int nProgress, string strStatus);
        /// <summary>
        /// Number of automatic retry rounds after the first flash pass; m_nRetries is never reset,
        /// so a wizard instance gets at most this many retries in total.
        /// </summary>
        private const int m_nMaxRetries = 1;
		/// <summary>
		/// Seconds counted down before a retry round; UpdateFlashStatus also divides progress by
		/// this value to size its text bar.
		/// </summary>
		private const int m_nWaitRetrySeconds = 10;
        /// <summary>
        /// Upper bound applied to the process-wide thread pool, for both worker and I/O threads.
        /// </summary>
        private const int m_nNumberFlashThreads = 5;

		private System.ComponentModel.IContainer components;
		private Gui.Wizard.Wizard wizard1;
		private Gui.Wizard.WizardPage DetectZALLATROPage;
		private System.Windows.Forms.ListView inverterListView;
		private System.Windows.Forms.ColumnHeader modelHeader;
		private System.Windows.Forms.ColumnHeader addressHeader;
		private System.Windows.Forms.ColumnHeader versionHeader;
		private Gui.Wizard.Header header1;
		private Gui.Wizard.WizardPage FlashZALLATROPage;
		private Gui.Wizard.Header header2;
		private Gui.Wizard.WizardPage ResultsPage;
		private Gui.Wizard.WizardPage IntroPage;
		private Gui.Wizard.InfoPage infoPage1;
		private Gui.Wizard.WizardPage FinishPage;
		private System.Windows.Forms.ColumnHeader serialHeader;
		private System.Windows.Forms.ListView updateView;
		private System.Windows.Forms.ColumnHeader updateAddrHeader;
		private System.Windows.Forms.ColumnHeader oldFwVersion;
		private System.Windows.Forms.ColumnHeader newFwVersion;
		private System.Windows.Forms.ColumnHeader progressHeader;
		private System.Windows.Forms.ColumnHeader statusHeader;
        private Button btnUpdate;
        private Label lblInverterCount;
        private Label lblRetryStatus;
        private Label lblFlashResults;
        private Gui.Wizard.Header header3;
        private Gui.Wizard.Header header4;
        private ListView successView;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Label lblSummarySuccess;
        private Gui.Wizard.Header header5;
        private ColumnHeader columnHeader4;
        private Label label2;
        private Label label1;
        private Label lblTechSupport;
        private Label label3;
        private LinkLabel linkSupport;
        private LinkLabel refreshLabel;
        private ProgressBar progressBarScanning;
        private LinkLabel reScanLabel;
        /// <summary>
        /// Helper that scans, flashes and finds units; its status event is subscribed once in the
        /// constructor, and its found event only while Scan runs.
        /// </summary>
        private GalriRoApp m_objGalriRoHelper;
        /// <summary>
        /// Inverters from the last scan, replaced by the table the helper returns; the checked-row
        /// filter removes entries by the IP column text, so keys are expected to be IP strings.
        /// </summary>
        private Hashtable m_tblFoundInverterList;
        /// <summary>
        /// Shallow copy of the found table minus unchecked rows; it is only set when the detect
        /// page closes forward, so the flash page depends on that order.
        /// </summary>
        private Hashtable m_tblUpdateInverterList;
        /// <summary>
        /// IP addresses that reported "Flash Successful", each stored with a null value; only the
        /// keys are read, and they survive across retry rounds and refreshes.
        /// </summary>
        private Hashtable m_tblSuccessfulUpdateList;
        /// <summary>
        /// Retry rounds already started; compared with m_nMaxRetries in TestFlashResults.
        /// </summary>
        private int m_nRetries;
        private Assembly m_Assembly;
        private Label resultsSearchingLabel;
        private ProgressBar resultsProgressBar;
        /// <summary>
        /// One event per updateView row, indexed by ListViewItem.Index, so the array must be
        /// rebuilt whenever the row count changes.
        /// </summary>
        private ManualResetEvent[] m_doneEvents;
        private LinkLabel linkAbout;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only components created by the designer container are released here.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeWizard));
            this.wizard1 = new Gui.Wizard.Wizard();
            this.IntroPage = new Gui.Wizard.WizardPage();
            this.infoPage1 = new Gui.Wizard.InfoPage();
            this.linkAbout = new System.Windows.Forms.LinkLabel();
            this.DetectZALLATROPage = new Gui.Wizard.WizardPage();
            this.reScanLabel = new System.Windows.Forms.LinkLabel();
            this.progressBarScanning = new System.Windows.Forms.ProgressBar();
            this.lblInverterCount = new System.Windows.Forms.Label();
            this.inverterListView = new System.Windows.Forms.ListView();
            this.modelHeader = new System.Windows.Forms.ColumnHeader();
            this.serialHeader = new System.Windows.Forms.ColumnHeader();
            this.addressHeader = new System.Windows.Forms.ColumnHeader();
            this.versionHeader = new System.Windows.Forms.ColumnHeader();
            this.header1 = new Gui.Wizard.Header();
            this.FinishPage = new Gui.Wizard.WizardPage();
            this.label3 = new System.Windows.Forms.Label();
            this.linkSupport = new System.Windows.Forms.LinkLabel();
            this.header5 = new Gui.Wizard.Header();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblTechSupport = new System.Windows.Forms.Label();
            this.ResultsPage = new Gui.Wizard.WizardPage();
            this.resultsSearchingLabel = new System.Windows.Forms.Label();
            this.resultsProgressBar = new System.Windows.Forms.ProgressBar();
            this.refreshLabel = new System.Windows.Forms.LinkLabel();
            this.successView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.lblSummarySuccess = new System.Windows.Forms.Label();
            this.header4 = new Gui.Wizard.Header();
            this.FlashZALLATROPage = new Gui.Wizard.WizardPage();
            this.lblRetryStatus = new System.Windows.Forms.Label();
            this.lblFlashResults = new System.Windows.Forms.Label();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.updateView = new System.Windows.Forms.ListView();
            this.updateAddrHeader = new System.Windows.Forms.ColumnHeader();
            this.oldFwVersion = new System.Windows.Forms.ColumnHeader();
            this.newFwVersion = new System.Windows.Forms.ColumnHeader();
            this.progressHeader = new System.Windows.Forms.ColumnHeader();
            this.statusHeader = new System.Windows.Forms.ColumnHeader();
            this.header2 = new Gui.Wizard.Header();
            this.header3 = new Gui.Wizard.Header();
            this.wizard1.SuspendLayout();
            this.IntroPage.SuspendLayout();
            this.DetectZALLATROPage.SuspendLayout();
            this.FinishPage.SuspendLayout();
            this.ResultsPage.SuspendLayout();
            this.FlashZALLATROPage.SuspendLayout();
            this.header2.SuspendLayout();
            this.SuspendLayout();
            // 
            // wizard1
            // 
            this.wizard1.Controls.Add(this.DetectZALLATROPage);
            this.wizard1.Controls.Add(this.IntroPage);
            this.wizard1.Controls.Add(this.FinishPage);
            this.wizard1.Controls.Add(this.ResultsPage);
            this.wizard1.Controls.Add(this.FlashZALLATROPage);
            this.wizard1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizard1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wizard1.Location = new System.Drawing.Point(0, 0);
            this.wizard1.Name = "wizard1";
            this.wizard1.Pages.AddRange(new Gui.Wizard.WizardPage[] {
            this.IntroPage,
            this.DetectZALLATROPage,
            this.FlashZALLATROPage,
            this.ResultsPage,
            this.FinishPage});
            this.wizard1.Size = new System.Drawing.Size(505, 288);
            this.wizard1.TabIndex = 0;
            // 
            // IntroPage
            // 
            this.IntroPage.Controls.Add(this.infoPage1);
            this.IntroPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IntroPage.IsFinishPage = false;
            this.IntroPage.Location = new System.Drawing.Point(0, 0);
            this.IntroPage.Name = "IntroPage";
            this.IntroPage.Size = new System.Drawing.Size(505, 240);
            this.IntroPage.TabIndex = 1;
            this.IntroPage.ShowFromNext += new System.EventHandler(this.IntroPage_ShowFromNext);
            // 
            // infoPage1
            // 
            this.infoPage1.BackColor = System.Drawing.Color.White;
            this.infoPage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.infoPage1.Image = ((System.Drawing.Image)(resources.GetObject("infoPage1.Image")));
            this.infoPage1.Location = new System.Drawing.Point(0, 0);
            this.infoPage1.Name = "infoPage1";
            this.infoPage1.PageText = "This wizard enables you to update the firmware on one or more of your DraraVo " +
                "inverter products.";
            this.infoPage1.PageTitle = "Welcome to the DraraVo, Inc. Firmware Update Wizard";
            this.infoPage1.Size = new System.Drawing.Size(505, 240);
            this.infoPage1.TabIndex = 0;
            // 
            // linkAbout
            // 
            this.linkAbout.AutoSize = true;
            this.linkAbout.BackColor = System.Drawing.Color.Transparent;
            this.linkAbout.Location = new System.Drawing.Point(454, 70);
            this.linkAbout.Name = "linkAbout";
            this.linkAbout.Size = new System.Drawing.Size(48, 13);
            this.linkAbout.TabIndex = 9;
            this.linkAbout.TabStop = true;
            this.linkAbout.Text = "About...";
            this.linkAbout.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkAbout_LinkClicked);
            // 
            // DetectZALLATROPage
            // 
            this.DetectZALLATROPage.Controls.Add(this.reScanLabel);
            this.DetectZALLATROPage.Controls.Add(this.progressBarScanning);
            this.DetectZALLATROPage.Controls.Add(this.lblInverterCount);
            this.DetectZALLATROPage.Controls.Add(this.linkAbout);
            this.DetectZALLATROPage.Controls.Add(this.inverterListView);
            this.DetectZALLATROPage.Controls.Add(this.header1);
            this.DetectZALLATROPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DetectZALLATROPage.IsFinishPage = false;
            this.DetectZALLATROPage.Location = new System.Drawing.Point(0, 0);
            this.DetectZALLATROPage.Name = "DetectZALLATROPage";
            this.DetectZALLATROPage.Size = new System.Drawing.Size(505, 240);
            this.DetectZALLATROPage.TabIndex = 2;
            this.DetectZALLATROPage.CloseFromBack += new Gui.Wizard.PageEventHandler(this.DetectZALLATROPage_CloseFromBack);
            this.DetectZALLATROPage.CloseFromNext += new Gui.Wizard.PageEventHandler(this.DetectZALLATROPage_CloseFromNext);
            this.DetectZALLATROPage.ShowFromNext += new System.EventHandler(this.DetectZALLATROPage_ShowFromNext);
            // 
            // reScanLabel
            // 
            this.reScanLabel.AutoSize = true;
            this.reScanLabel.Location = new System.Drawing.Point(454, 186);
            this.reScanLabel.Name = "reScanLabel";
            this.reScanLabel.Size = new System.Drawing.Size(45, 13);
            this.reScanLabel.TabIndex = 5;
            this.reScanLabel.TabStop = true;
            this.reScanLabel.Text = "Refresh";
            this.reScanLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.reScanLabel_LinkClicked);
            // 
            // progressBarScanning
            // 
            this.progressBarScanning.Location = new System.Drawing.Point(12, 221);
            this.progressBarScanning.Name = "progressBarScanning";
            this.progressBarScanning.Size = new System.Drawing.Size(132, 15);
            this.progressBarScanning.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBarScanning.TabIndex = 4;
            // 
            // lblInverterCount
            // 
            this.lblInverterCount.AutoSize = true;
            this.lblInverterCount.Location = new System.Drawing.Point(12, 205);
            this.lblInverterCount.Name = "lblInverterCount";
            this.lblInverterCount.Size = new System.Drawing.Size(208, 13);
            this.lblInverterCount.TabIndex = 3;
            this.lblInverterCount.Text = "Click the search button to locate inverters";
            // 
            // inverterListView
            // 
            this.inverterListView.CheckBoxes = true;
            this.inverterListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.modelHeader,
            this.serialHeader,
            this.addressHeader,
            this.versionHeader});
            this.inverterListView.Location = new System.Drawing.Point(12, 70);
            this.inverterListView.Name = "inverterListView";
            this.inverterListView.Size = new System.Drawing.Size(435, 130);
            this.inverterListView.TabIndex = 1;
            this.inverterListView.UseCompatibleStateImageBehavior = false;
            this.inverterListView.View = System.Windows.Forms.View.Details;
            // 
            // modelHeader
            // 
            this.modelHeader.Text = "Model";
            this.modelHeader.Width = 73;
            // 
            // serialHeader
            // 
            this.serialHeader.Text = "Serial";
            this.serialHeader.Width = 139;
            // 
            // addressHeader
            // 
            this.addressHeader.Text = "IP Address";
            this.addressHeader.Width = 106;
            // 
            // versionHeader
            // 
            this.versionHeader.Text = "Firmware Version";
            this.versionHeader.Width = 101;
            // 
            // header1
            // 
            this.header1.BackColor = System.Drawing.SystemColors.Control;
            this.header1.CausesValidation = false;
            this.header1.Description = "The application will now scan your local network and locate DraraVo inverters " +
                "that may be updated.  Checked inverters will be updated in the next step of the " +
                "wizard.";
            this.header1.Dock = System.Windows.Forms.DockStyle.Top;
            this.header1.Image = ((System.Drawing.Image)(resources.GetObject("header1.Image")));
            this.header1.Location = new System.Drawing.Point(0, 0);
            this.header1.Name = "header1";
            this.header1.Size = new System.Drawing.Size(505, 64);
            this.header1.TabIndex = 0;
            this.header1.Title = "Locate inverters on the network";
            // 
            // FinishPage
            // 
            this.FinishPage.Controls.Add(this.label3);
            this.FinishPage.Controls.Add(this.linkSupport);
            this.FinishPage.Controls.Add(this.header5);
            this.FinishPage.Controls.Add(this.label2);
            this.FinishPage.Controls.Add(this.label1);
            this.FinishPage.Controls.Add(this.lblTechSupport);
            this.FinishPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FinishPage.IsFinishPage = true;
            this.FinishPage.Location = new System.Drawing.Point(0, 0);
            this.FinishPage.Name = "FinishPage";
            this.FinishPage.Size = new System.Drawing.Size(505, 240);
            this.FinishPage.TabIndex = 5;
            this.FinishPage.ShowFromNext += new System.EventHandler(this.FinishPage_ShowFromNext);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(19, 75);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(293, 13);
            this.label3.TabIndex = 19;
            this.label3.Text = "Thank you for helping DraraVo make solar more reliable.";
            // 
            // linkSupport
            // 
            this.linkSupport.AutoSize = true;
            this.linkSupport.Location = new System.Drawing.Point(194, 126);
            this.linkSupport.Name = "linkSupport";
            this.linkSupport.Size = new System.Drawing.Size(105, 13);
            this.linkSupport.TabIndex = 18;
            this.linkSupport.TabStop = true;
            this.linkSupport.Text = "DraraVo Support";
            this.linkSupport.MouseClick += new System.Windows.Forms.MouseEventHandler(this.linkSupport_MouseClick);
            // 
            // header5
            // 
            this.header5.BackColor = System.Drawing.SystemColors.Control;
            this.header5.CausesValidation = false;
            this.header5.Description = "Below is a summary of the updates attempted.";
            this.header5.Dock = System.Windows.Forms.DockStyle.Top;
            this.header5.Image = ((System.Drawing.Image)(resources.GetObject("header5.Image")));
            this.header5.Location = new System.Drawing.Point(0, 0);
            this.header5.Name = "header5";
            this.header5.Size = new System.Drawing.Size(505, 64);
            this.header5.TabIndex = 17;
            this.header5.Title = "Summary";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(19, 126);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(172, 13);
            this.label2.TabIndex = 16;
            this.label2.Text = "at 1-800-555-0100. Or, click here:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(19, 109);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(297, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Service and Support at support@vendor.example or toll free";
            // 
            // lblTechSupport
            // 
            this.lblTechSupport.AutoSize = true;
            this.lblTechSupport.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTechSupport.Location = new System.Drawing.Point(19, 92);
            this.lblTechSupport.Name = "lblTechSupport";
            this.lblTechSupport.Size = new System.Drawing.Size(281, 13);
            this.lblTechSupport.TabIndex = 14;
            this.lblTechSupport.Text = "If you have problems or further questions please contact";
            // 
            // ResultsPage
            // 
            this.ResultsPage.Controls.Add(this.resultsSearchingLabel);
            this.ResultsPage.Controls.Add(this.resultsProgressBar);
            this.ResultsPage.Controls.Add(this.refreshLabel);
            this.ResultsPage.Controls.Add(this.successView);
            this.ResultsPage.Controls.Add(this.lblSummarySuccess);
            this.ResultsPage.Controls.Add(this.header4);
            this.ResultsPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ResultsPage.IsFinishPage = false;
            this.ResultsPage.Location = new System.Drawing.Point(0, 0);
            this.ResultsPage.Name = "ResultsPage";
            this.ResultsPage.Size = new System.Drawing.Size(505, 240);
            this.ResultsPage.TabIndex = 4;
            this.ResultsPage.ShowFromNext += new System.EventHandler(this.ResultsPage_ShowFromNext);
            // 
            // resultsSearchingLabel
            // 
            this.resultsSearchingLabel.AutoSize = true;
            this.resultsSearchingLabel.Location = new System.Drawing.Point(13, 212);
            this.resultsSearchingLabel.Name = "resultsSearchingLabel";
            this.resultsSearchingLabel.Size = new System.Drawing.Size(159, 13);
            this.resultsSearchingLabel.TabIndex = 18;
            this.resultsSearchingLabel.Text = "Waiting for inverters to initialize";
            // 
            // resultsProgressBar
            // 
            this.resultsProgressBar.Location = new System.Drawing.Point(178, 212);
            this.resultsProgressBar.Name = "resultsProgressBar";
            this.resultsProgressBar.Size = new System.Drawing.Size(145, 14);
            this.resultsProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.resultsProgressBar.TabIndex = 17;
            // 
            // refreshLabel
            // 
            this.refreshLabel.AutoSize = true;
            this.refreshLabel.Location = new System.Drawing.Point(450, 192);
            this.refreshLabel.Name = "refreshLabel";
            this.refreshLabel.Size = new System.Drawing.Size(45, 13);
            this.refreshLabel.TabIndex = 16;
            this.refreshLabel.TabStop = true;
            this.refreshLabel.Text = "Refresh";
            this.refreshLabel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.refreshLabel_MouseClick);
            // 
            // successView
            // 
            this.successView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            this.successView.Location = new System.Drawing.Point(9, 83);
            this.successView.Name = "successView";
            this.successView.Size = new System.Drawing.Size(435, 122);
            this.successView.TabIndex = 15;
            this.successView.UseCompatibleStateImageBehavior = false;
            this.successView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Model";
            this.columnHeader1.Width = 97;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Serial";
            this.columnHeader2.Width = 107;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "IP Address";
            this.columnHeader3.Width = 106;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Updated Version";
            this.columnHeader4.Width = 120;
            // 
            // lblSummarySuccess
            // 
            this.lblSummarySuccess.AutoSize = true;
            this.lblSummarySuccess.Location = new System.Drawing.Point(9, 66);
            this.lblSummarySuccess.Name = "lblSummarySuccess";
            this.lblSummarySuccess.Size = new System.Drawing.Size(367, 13);
            this.lblSummarySuccess.TabIndex = 14;
            this.lblSummarySuccess.Text = "0 inverters successfully have been updated to the latest firmware revision.";
            // 
            // header4
            // 
            this.header4.BackColor = System.Drawing.SystemColors.Control;
            this.header4.CausesValidation = false;
            this.header4.Description = "Below is a summary of the updates performed.  If the model appears as \"Unknown\" " +
                "try clicking the \'Refresh\' link.";
            this.header4.Dock = System.Windows.Forms.DockStyle.Top;
            this.header4.Image = ((System.Drawing.Image)(resources.GetObject("header4.Image")));
            this.header4.Location = new System.Drawing.Point(0, 0);
            this.header4.Name = "header4";
            this.header4.Size = new System.Drawing.Size(505, 64);
            this.header4.TabIndex = 10;
            this.header4.Title = "Summary";
            // 
            // FlashZALLATROPage
            // 
            this.FlashZALLATROPage.Controls.Add(this.lblRetryStatus);
            this.FlashZALLATROPage.Controls.Add(this.lblFlashResults);
            this.FlashZALLATROPage.Controls.Add(this.btnUpdate);
            this.FlashZALLATROPage.Controls.Add(this.updateView);
            this.FlashZALLATROPage.Controls.Add(this.header2);
            this.FlashZALLATROPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FlashZALLATROPage.IsFinishPage = false;
            this.FlashZALLATROPage.Location = new System.Drawing.Point(0, 0);
            this.FlashZALLATROPage.Name = "FlashZALLATROPage";
            this.FlashZALLATROPage.Size = new System.Drawing.Size(505, 240);
            this.FlashZALLATROPage.TabIndex = 3;
            this.FlashZALLATROPage.ShowFromNext += new System.EventHandler(this.FlashZALLATROPage_ShowFromNext);
            // 
            // lblRetryStatus
            // 
            this.lblRetryStatus.AutoSize = true;
            this.lblRetryStatus.Location = new System.Drawing.Point(16, 224);
            this.lblRetryStatus.Name = "lblRetryStatus";
            this.lblRetryStatus.Size = new System.Drawing.Size(0, 13);
            this.lblRetryStatus.TabIndex = 4;
            // 
            // lblFlashResults
            // 
            this.lblFlashResults.AutoSize = true;
            this.lblFlashResults.Location = new System.Drawing.Point(13, 203);
            this.lblFlashResults.Name = "lblFlashResults";
            this.lblFlashResults.Size = new System.Drawing.Size(112, 13);
            this.lblFlashResults.TabIndex = 3;
            this.lblFlashResults.Text = "Click \'Update\' to begin";
            // 
            // btnUpdate
            // 
            this.btnUpdate.BackColor = System.Drawing.Color.PaleGreen;
            this.btnUpdate.Location = new System.Drawing.Point(380, 205);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(113, 23);
            this.btnUpdate.TabIndex = 2;
            this.btnUpdate.Text = "Begin Update";
            this.btnUpdate.UseVisualStyleBackColor = false;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // updateView
            // 
            this.updateView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.updateAddrHeader,
            this.oldFwVersion,
            this.newFwVersion,
            this.progressHeader,
            this.statusHeader});
            this.updateView.Location = new System.Drawing.Point(12, 70);
            this.updateView.Name = "updateView";
            this.updateView.Size = new System.Drawing.Size(481, 129);
            this.updateView.TabIndex = 1;
            this.updateView.UseCompatibleStateImageBehavior = false;
            this.updateView.View = System.Windows.Forms.View.Details;
            // 
            // updateAddrHeader
            // 
            this.updateAddrHeader.Text = "IP Address";
            this.updateAddrHeader.Width = 76;
            // 
            // oldFwVersion
            // 
            this.oldFwVersion.Text = "Previous Version";
            this.oldFwVersion.Width = 96;
            // 
            // newFwVersion
            // 
            this.newFwVersion.Text = "New Version";
            this.newFwVersion.Width = 75;
            // 
            // progressHeader
            // 
            this.progressHeader.Text = "Progress";
            this.progressHeader.Width = 98;
            // 
            // statusHeader
            // 
            this.statusHeader.Text = "Status";
            this.statusHeader.Width = 126;
            // 
            // header2
            // 
            this.header2.BackColor = System.Drawing.SystemColors.Control;
            this.header2.CausesValidation = false;
            this.header2.Controls.Add(this.header3);
            this.header2.Description = "Each inverter selected in the previous step will be updated.";
            this.header2.Dock = System.Windows.Forms.DockStyle.Top;
            this.header2.Image = ((System.Drawing.Image)(resources.GetObject("header2.Image")));
            this.header2.Location = new System.Drawing.Point(0, 0);
            this.header2.Name = "header2";
            this.header2.Size = new System.Drawing.Size(505, 64);
            this.header2.TabIndex = 0;
            this.header2.Title = "Update Firmware";
            // 
            // header3
            // 
            this.header3.BackColor = System.Drawing.SystemColors.Control;
            this.header3.CausesValidation = false;
            this.header3.Description = "Each inverter selected in the previous step will be updated. Click the \'Update\' b" +
                "utton to begin.";
            this.header3.Dock = System.Windows.Forms.DockStyle.Top;
            this.header3.Image = ((System.Drawing.Image)(resources.GetObject("header3.Image")));
            this.header3.Location = new System.Drawing.Point(0, 0);
            this.header3.Name = "header3";
            this.header3.Size = new System.Drawing.Size(505, 64);
            this.header3.TabIndex = 9;
            this.header3.Title = "Update Firmware";
            // 
            // UpgradeWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 288);
            this.Controls.Add(this.wizard1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "UpgradeWizard";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "DraraVo Firmware Update Wizard";
            this.wizard1.ResumeLayout(false);
            this.IntroPage.ResumeLayout(false);
            this.DetectZALLATROPage.ResumeLayout(false);
            this.DetectZALLATROPage.PerformLayout();
            this.FinishPage.ResumeLayout(false);
            this.FinishPage.PerformLayout();
            this.ResultsPage.ResumeLayout(false);
            this.ResultsPage.PerformLayout();
            this.FlashZALLATROPage.ResumeLayout(false);
            this.FlashZALLATROPage.PerformLayout();
            this.header2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public UpgradeWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			Application.EnableVisualStyles();
			InitializeComponent();
            // The helper is created after InitializeComponent so its status handler can reach
            // updateView as soon as it fires.
            m_objGalriRoHelper = new GalriRoApp();
            m_tblFoundInverterList = new Hashtable();
            m_tblSuccessfulUpdateList = new Hashtable();
            m_Assembly = Assembly.GetExecutingAssembly();
            // This limit applies to the whole process; the call returns false and leaves the limit
            // as it was if the value is below the processor count.
            ThreadPool.SetMaxThreads(m_nNumberFlashThreads, m_nNumberFlashThreads);
            // Subscribed for the form's lifetime, so flash status from any worker reaches
            // OnUpdateFlashStatus.
            m_objGalriRoHelper.RaiseUpdateFlashStatus += OnUpdateFlashStatus;
		}

        private void Scan()
        {
            // Kept in a local so the same delegate instance can be unsubscribed at the end.
            GalriRoApp.delInverterFoundData inverterFoundHandler = OnInsertInverterFound;
            m_objGalriRoHelper.RaiseInverterFound += inverterFoundHandler;

            progressBarScanning.Visible = true;
            progressBarScanning.MarqueeAnimationSpeed = 100;

            inverterListView.Items.Clear();
            inverterListView.Refresh();
            
            // Rescan, Back and Next stay disabled while the synchronous search blocks the UI
            // thread, so no second scan or page change can begin mid-search.
            reScanLabel.Enabled = false;
            wizard1.BackEnabled = false;
            wizard1.NextEnabled = false;
            
            lblInverterCount.Text = "Searching network, be patient...";
            // Forces a repaint before the search starts.
            this.Refresh();
            
            // Blocks until the helper finishes the whole network scan, then the list is rebuilt
            // from the returned table so the rows match exactly what the table holds.
            SearchNetwork();
            PopulateInverterListFromTable();

            reScanLabel.Enabled = true;
            wizard1.NextEnabled = true;
            wizard1.BackEnabled = true;

            progressBarScanning.MarqueeAnimationSpeed = 0;
            progressBarScanning.Value = 0;
            progressBarScanning.Visible = false;

            // Unsubscribing keeps found events from later helper calls out of the detect list.
            m_objGalriRoHelper.RaiseInverterFound -= inverterFoundHandler;
        }

        private Hashtable SearchNetwork()
        {
            // Clears the old table before the field is pointed at the helper's new table, so the
            // previous results are emptied too.
            m_tblFoundInverterList.Clear();
            m_tblFoundInverterList = m_objGalriRoHelper.ScanEntireNetwork();
            return m_tblFoundInverterList;
        }

        private void PopulateInverterListFromTable()
        {
            inverterListView.Items.Clear();

            // Hashtable enumeration has no set order, so rows may appear in a different order than
            // they were found.
            foreach (DictionaryEntry DE in m_tblFoundInverterList)
            {
                InverterInfo inverterInfo = DE.Value as InverterInfo;
                ListViewItem lvi = new ListViewItem(new string[] { inverterInfo.Model, inverterInfo.SerialNumber, inverterInfo.IpAddress, inverterInfo.FwVersion });
                // Every found inverter starts checked, so by default all of them are updated.
                lvi.Checked = true;
                inverterListView.Items.Add(lvi);
            }

            // The count comes from the table, replacing the running count that InsertInverterFound
            // showed during the search.
            lblInverterCount.Text = String.Format("Found {0:D} inverters on this network", m_tblFoundInverterList.Count);
        }

        private void OnInsertInverterFound(InverterInfo objInverter)
        {
            // BeginInvoke posts the insert and returns. ScanEntireNetwork runs the posted inserts
            // while it waits, before Scan rebuilds the list from the table, so no row is added twice.
            BeginInvoke(new InsertInverterCallback(InsertInverterFound), new object[] { objInverter });
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke; the label counts list rows, so it shows a
        /// running total while the search is still going.
        /// </summary>
        private void InsertInverterFound(InverterInfo objInverter)
        {
            ListViewItem lvi = new ListViewItem(new string[] { objInverter.Model, objInverter.SerialNumber, objInverter.IpAddress, objInverter.FwVersion });
            lvi.Checked = true;
            inverterListView.Items.Add(lvi);

            lblInverterCount.Text = String.Format("Found {0:D} inverters on this network", inverterListView.Items.Count);
            this.Refresh();
        }

        /// <summary>
        /// Same as InsertInverterFound except that the new row starts unchecked.
        /// </summary>
        private void InsertUpdatedInverter(InverterInfo objInverter)
        {
            ListViewItem lvi = new ListViewItem(new string[] { objInverter.Model, objInverter.SerialNumber, objInverter.IpAddress, objInverter.FwVersion });
            lvi.Checked = false;
            inverterListView.Items.Add(lvi);

            lblInverterCount.Text = String.Format("Found {0:D} inverters on this network", inverterListView.Items.Count);
            this.Refresh();
        }

        /// <summary>
        /// Builds one row per inverter to update, with columns IP address, previous version, new
        /// version, progress and status; the later code reads them by index 0 to 4, so this column
        /// order must be kept.
        /// </summary>
        private void PopulateUpdateList()
        {
            updateView.Items.Clear();

            foreach (DictionaryEntry DE in m_tblUpdateInverterList)
            {
                InverterInfo inverterInfo = DE.Value as InverterInfo;
                // New version and progress start blank and are filled in by UpdateFlashStatus;
                // "Pending" differs from "Flash Successful", so the row counts as not done.
                ListViewItem lvi = new ListViewItem(new string[] { inverterInfo.IpAddress, inverterInfo.FwVersion, "", "", "Pending" });    
                updateView.Items.Add(lvi);
            }
        }

        private void UpdateInvertersInList()
        {
            UpdateInvertersInList(false);
        }

        /// <summary>
        /// Queues one flash job per row and then one job that waits on all of them; with
        /// bOnlyFailed set, rows whose status is already "Flash Successful" are skipped.
        /// </summary>
        private void UpdateInvertersInList(bool bOnlyFailed)
        {
            // Both limits are process-wide and reset on each pass, because other code may have
            // changed them since the constructor.
            ThreadPool.SetMinThreads(1, 1);
            ThreadPool.SetMaxThreads(m_nNumberFlashThreads, m_nNumberFlashThreads);
            // Navigation and the Update button stay off until TestFlashResults finishes the last
            // round.
            wizard1.NextEnabled = false;
            wizard1.BackEnabled = false;
            btnUpdate.Enabled = false;
            int nTotalUpdates = updateView.Items.Count;
            // The array is sized to the whole list rather than to the rows being flashed, because
            // each row's event sits at that row's index.
            m_doneEvents = new ManualResetEvent[nTotalUpdates];

            foreach (ListViewItem lvi in updateView.Items)
            {
                if (bOnlyFailed && lvi.SubItems[4].Text.Equals("Flash Successful"))
                {
                    // Already did succeed and this is only a retry round.
                    m_doneEvents[lvi.Index] = new ManualResetEvent(true);
                    // The event is created already signalled, so WaitAll in OnAllUpdatesComplete
                    // does not wait for rows that are not flashed again.
                    continue;
                }

                // Each job gets its own parameter object, so workers share no data other than the
                // helper.
                FlashFirmwareParams flashParams = new FlashFirmwareParams();
                flashParams.IPAddress = lvi.SubItems[0].Text;
                String strFwVersion = lvi.SubItems[1].Text;
                // Keeps only the major version before the first '.', so "3.12" becomes "3". A
                // version string without a '.' is kept whole, and matches no image below.
                strFwVersion = strFwVersion.Split('.')[0];
                m_doneEvents[lvi.Index] = new ManualResetEvent(false);
                flashParams.DoneEvent = m_doneEvents[lvi.Index];

                // Major version 1 takes the PVMV1x image and majors 2, 3 and 4 take the PVMV4x
                // image; for any other major, FWStream is left as it was when the parameter object
                // was created.
                if (strFwVersion.Equals("1"))
                {
                    flashParams.FWStream = m_Assembly.GetManifestResourceStream("GalriRo.FirmwareImages.PVMV1x.bin");
                }
                else if (strFwVersion.Equals("2"))
                {
                    flashParams.FWStream = m_Assembly.GetManifestResourceStream("GalriRo.FirmwareImages.PVMV4x.bin");
                }
                else if (strFwVersion.Equals("3"))
                {
                    flashParams.FWStream = m_Assembly.GetManifestResourceStream("GalriRo.FirmwareImages.PVMV4x.bin");
                }
                else if (strFwVersion.Equals("4"))
                {
                    flashParams.FWStream = m_Assembly.GetManifestResourceStream("GalriRo.FirmwareImages.PVMV4x.bin");
                }

                // The pool runs at most m_nNumberFlashThreads jobs at once; the rest wait in the
                // queue.
                ThreadPool.QueueUserWorkItem(new WaitCallback(m_objGalriRoHelper.UpdateFlash), flashParams);
            }

            // Queued after every flash job, so it is the last item taken from the queue; it holds
            // one pool thread while it waits.
            ThreadPool.QueueUserWorkItem(new WaitCallback(OnAllUpdatesComplete), m_doneEvents);
        }

        /// <summary>
        /// Runs on the UI thread through OnAllUpdatesComplete's Invoke. It counts rows whose status
        /// reads exactly "Flash Successful" and records their addresses. If any failed and retries
        /// remain, it starts a retry pass; otherwise it re-enables navigation.
        /// </summary>
        private void TestFlashResults()
        {
            int nSuccessful = 0;
            int nFailed = 0;

            foreach (ListViewItem lvi in updateView.Items)
            {
                if (lvi.SubItems[4].Text.Equals("Flash Successful"))
                {
                    nSuccessful++;
                    // Add successfully updated inverters to the success table.
                    if (!m_tblSuccessfulUpdateList.ContainsKey(lvi.SubItems[0].Text))
                    {
                        // Checking first keeps a retry pass from adding an address twice, which
                        // Hashtable.Add does not allow.
                        m_tblSuccessfulUpdateList.Add(lvi.SubItems[0].Text, null);
                    }
                }
            }

            // Every row that is not "Flash Successful" counts as failed, "Pending" included; with
            // 3 rows and 2 successes this shows "2 Successful, 1 Failed".
            nFailed = updateView.Items.Count - nSuccessful;
            lblFlashResults.Text = String.Format("Flashing complete. {0:D} Successful, {1:D} Failed", nSuccessful, nFailed);

            /*
             * If there were failures, retry the failures until we reach a max number
             * of retries.
             */
            if (nFailed > 0 && m_nRetries < m_nMaxRetries)
            {
                // Give the boards a rest between updates.
                m_nRetries++;
                // With m_nWaitRetrySeconds at 10, the label counts down 9 to 0, one second per
                // step, which blocks the UI thread for about ten seconds; Refresh forces each step
                // to paint despite the block.
                for (int nWait = 1; nWait <= m_nWaitRetrySeconds; nWait++)
                {
                    int nTime = m_nWaitRetrySeconds - nWait;
                    lblRetryStatus.Text = String.Format("Failures detected. Retrying in {0:D} seconds", nTime);
                    lblRetryStatus.Refresh();
                    Thread.Sleep(1000);
                }

                lblRetryStatus.Text = "";
                // The retry pass ends with its own OnAllUpdatesComplete, which calls this method
                // again; by then m_nRetries equals m_nMaxRetries, so the second call finishes the
                // flow.
                UpdateInvertersInList(true);
                return;
            }

			lblRetryStatus.Text = "";

			// This method already runs on the UI thread, and there Invoke just runs the delegate
			// right away.
			this.Invoke((MethodInvoker)delegate {
				wizard1.NextEnabled = true; // runs on UI thread
			});

			this.Invoke((MethodInvoker)delegate {
				wizard1.BackEnabled = true; // runs on UI thread
			});

			this.Invoke((MethodInvoker)delegate {
				// The button stays off after the final result, so flashing cannot be started again
				// from this page.
				btnUpdate.Enabled = false; // runs on UI thread
			});
		}

        /// <summary>
        /// Runs on a pool thread, so it can block until all flash jobs signal without freezing the
        /// UI.
        /// </summary>
        private void OnAllUpdatesComplete(object waitHandles)
        {
            // Wait for all updates to complete. WaitAll throws on an empty array, so it is skipped
            // when no row was chosen.
            if (((WaitHandle[])waitHandles).Length > 0)
            {
                WaitHandle.WaitAll((WaitHandle[])waitHandles);
            }
            
            // All updates are done, test the results.
            this.Invoke((MethodInvoker)delegate {
                // Invoke makes the pool thread wait until TestFlashResults returns, including the
                // retry countdown and the queuing of any retry pass.
                TestFlashResults();
            });
        }

        /// <summary>
        /// Raised on worker threads; the synchronous Invoke holds the reporting worker until its
        /// row is updated.
        /// </summary>
        private void OnUpdateFlashStatus(string strIpAddress, string strFwVersion, int nProgress, string strStatus)
        {
            Invoke(new UpdateFlashStatusCallback(UpdateFlashStatus), new object[] { strIpAddress, strFwVersion, nProgress, strStatus });
        }

        /// <summary>
        /// Finds the first updateView row whose IP column matches the reported address and writes
        /// the status, new version and a text bar into it; a report for an address not in the list
        /// changes nothing.
        /// </summary>
        private void UpdateFlashStatus(String strIpAddress, String strFwVersion, int nProgress, string strStatus)
        {
            int nIndex = -1;
            String strProgBar = "";

            foreach (ListViewItem lvi in updateView.Items)
            {
                if (strIpAddress.Equals(lvi.SubItems[0].Text))
                {
                    nIndex = lvi.Index;
                    break;
                }
            }

            if (nIndex >= 0)
            {
                updateView.Items[nIndex].SubItems[4].Text = strStatus;
                // One "||" pair per full 10 units of progress: 45 gives 4 pairs, eight bars in
                // all, and any value under 10 gives an empty bar.
                for (int n = nProgress / m_nWaitRetrySeconds; n > 0; n--)
                {
                    strProgBar += "||";
                }

                updateView.Items[nIndex].SubItems[2].Text = strFwVersion;
                updateView.Items[nIndex].SubItems[3].Text = strProgBar;
                updateView.Refresh();
            }
        }

        /*
         * This is for when the user does a refresh or goes back to the successful
         * update page manually within the same instance of the application.  This is
         * not an indication that the user is going to wait for all the successful inverters
         * to come back online to see them in this list.  Rather, it should be considered
         * a 'live' list and will only show those inverters that have already come online.
         */
        private void StartResultsUpdateThread()
        {
            // A background thread, so closing the wizard ends the process even while DisplayResults
            // still waits for a unit. Each call starts a new one.
            Thread thrResults = new Thread(new ThreadStart(DisplayResults));
            // Each call starts another thread; nothing here stops one started earlier, so repeated
            // refreshes can leave more than one running.
            thrResults.IsBackground = true;
            thrResults.Start();
        }

        /// <summary>
        /// Polls until every address in the success table has been found again, rebuilding
        /// successView after each pass from the table that the find jobs fill.
        /// </summary>
        private void DisplayResults()
        {
            Hashtable tblDisplayResults;
            ManualResetEvent[] doneEvents;
            int nHandles;
            bool bAllUpdatesSeen;
            FindInverterParams findParams;

            tblDisplayResults = new Hashtable();
            // Sized once from the success table; this assumes the table does not grow while this
            // thread runs.
            doneEvents = new ManualResetEvent[m_tblSuccessfulUpdateList.Count];
            nHandles = 0;
            bAllUpdatesSeen = false;

            this.Invoke((MethodInvoker)delegate {
                successView.Items.Clear(); // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                refreshLabel.Enabled = false; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                wizard1.NextEnabled = false; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                resultsSearchingLabel.Visible = true; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                resultsProgressBar.Visible = true; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                resultsProgressBar.MarqueeAnimationSpeed = 100; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                lblSummarySuccess.Text = "Searching for updated inverters."; // runs on UI thread
            });

            // Each pass starts a new find for every address right after the last pass ends, with
            // no pause between passes.
            while (!bAllUpdatesSeen)
            {
                nHandles = 0;
                foreach (DictionaryEntry DE in m_tblSuccessfulUpdateList)
                {
                    findParams = new FindInverterParams();
                    findParams.IPAddress = DE.Key.ToString();
                    // Every find job shares this one table, and what they add decides when the
                    // loop can stop.
                    findParams.InverterTable = tblDisplayResults;
                    doneEvents[nHandles] = new ManualResetEvent(false);
                    findParams.DoneEvent = doneEvents[nHandles];
                    ThreadPool.QueueUserWorkItem(new WaitCallback(m_objGalriRoHelper.FindInverter), findParams);
                    nHandles++;
                }

                if (nHandles > 0)
                {
                    // Waits for this pass's finds, then closes their events; the next pass creates
                    // new ones.
                    WaitHandle.WaitAll(doneEvents);
                    foreach (ManualResetEvent doneEvent in doneEvents)
                    {
                        doneEvent.Close();
                    }
                }

                // Invoke throws InvalidOperationException once the form's handle is gone, for
                // example while the wizard closes, and these handlers let the loop carry on in
                // that case.
                try
                {
                    this.Invoke((MethodInvoker)delegate
                    {
                        successView.Items.Clear();
                    });
                }
                catch (System.InvalidOperationException)
                { 
                }
                foreach (DictionaryEntry DE in tblDisplayResults)
                {
                    InverterInfo inverterInfo = DE.Value as InverterInfo;
                    ListViewItem lvi = new ListViewItem(new string[] { inverterInfo.Model, inverterInfo.SerialNumber, inverterInfo.IpAddress, inverterInfo.FwVersion });
                    try
                    {
                        this.Invoke((MethodInvoker)delegate {
                            successView.Items.Add(lvi);
                        });
                    }
                    catch (System.InvalidOperationException)
                    {
                    }
                }
                try
                {
                    this.Invoke((MethodInvoker)delegate {
                        successView.Refresh();
                    });

                    this.Invoke((MethodInvoker)delegate {
                        lblSummarySuccess.Text = String.Format("{0:D} inverters successfully have been updated to the latest firmware revision.", successView.Items.Count);
                    });
                }
                catch (System.InvalidOperationException)
                { 
                }
                // Once all the updated inverters are found, quit.
                if (tblDisplayResults.Count == nHandles)
                {
                    bAllUpdatesSeen = true;
                }
            }

            // Refresh and Next are re-enabled only after every updated unit has been found again.
            this.Invoke((MethodInvoker)delegate {
                refreshLabel.Enabled = true; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                wizard1.NextEnabled = true; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                resultsSearchingLabel.Visible = false; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                resultsProgressBar.Visible = false; // runs on UI thread
            });

            this.Invoke((MethodInvoker)delegate {
                resultsProgressBar.MarqueeAnimationSpeed = 0; // runs on UI thread
            });
        }

        private void linkSupport_MouseClick(object sender, MouseEventArgs e)
        {
            // Opens the support page with the system's default handler for the address.
            Process.Start("http://www.vendor.example/support1/");
        }

        private void refreshLabel_MouseClick(object sender, MouseEventArgs e)
        {
            // Starts a fresh poll, which clears and rebuilds the success view from scratch.
            StartResultsUpdateThread();
        }

        private void FinishPage_ShowFromNext(object sender, EventArgs e)
        {
            // Back is disabled on the finish page, so the wizard cannot go back from there.
            wizard1.BackEnabled = false;
        }

        private void DetectZALLATROPage_CloseFromBack(object sender, EventArgs e)
        {
        }

        private void DetectZALLATROPage_ShowFromNext(object sender, EventArgs e)
        {
            // Next stays off until Scan re-enables it; each time the page is shown through Next, a
            // new full scan runs.
            wizard1.NextEnabled = false;
            Scan();
        }

        private void FlashZALLATROPage_ShowFromNext(object sender, EventArgs e)
        {
            wizard1.NextEnabled = false;
            // Builds the flash list from m_tblUpdateInverterList, which the detect page's close
            // handler has just filled.
            PopulateUpdateList();
        }

        private void DetectZALLATROPage_CloseFromNext(object sender, EventArgs e)
        {
            // Clone gives a separate shallow table, so removing entries here leaves the found
            // table and its InverterInfo objects untouched.
            m_tblUpdateInverterList = m_tblFoundInverterList.Clone() as Hashtable;

            // We dont want to update unchecked inverters.
            foreach (ListViewItem lvi in inverterListView.Items)
            {
                if (!lvi.Checked)
                {
                    // Entries are removed by the row's IP column; a key that is not in the table
                    // is ignored.
                    m_tblUpdateInverterList.Remove(lvi.SubItems[2].Text);
                }
            }
        }

        private void IntroPage_ShowFromNext(object sender, EventArgs e)
        {
            // Moves the About link to the top of its parent's z-order, so it stays visible and
            // clickable over the other controls there.
            linkAbout.BringToFront();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            UpdateInvertersInList();
        }

        private void ResultsPage_ShowFromNext(object sender, EventArgs e)
        {
            // Back is disabled so the wizard cannot return to the flash page once results are
            // shown.
            wizard1.BackEnabled = false;
            StartResultsUpdateThread();
        }

        private void reScanLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Runs the same synchronous scan as entering the page, replacing the list and the
            // found table.
            Scan();
        }

        private void linkAbout_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AboutWizard aboutWizard = new AboutWizard();
            // Shown modally with this form as owner, so the wizard waits until the About box
            // closes.
            aboutWizard.ShowDialog(this);
        }
    }
}
