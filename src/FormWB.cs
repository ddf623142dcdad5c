using System;
using System.Windows.Forms;

namespace DorraLix
{
	/// <summary>
	/// The fetch dialog: hosts the bank's site while Navigation waits for the login, runs the
	/// bank's steps and reads the transaction pages. The result stays readable after it closes.
	/// </summary>
	public class FormWB : System.Windows.Forms.Form, FormsInterface
	{
		// Designer data
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.WebBrowser webBrowser;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Label lblWait;
		private System.Windows.Forms.Button btnContinue;

		private Navigation _Navigation;
		private bool _Initialized;
		private int _NavigationStep;

		public string bankPagesResult;
		public decimal balance;
		public Logger logger;
		public bool InitializeLoggerCalled;
		public bool ShowLblWaitDuringProcess;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.lblWait = new System.Windows.Forms.Label();
			this.btnContinue = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.Name = "webBrowser";
			// 
			// timer
			// 
			this.timer.Interval = 100;
			// 
			// lblWait
			// 
			this.lblWait.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblWait.Font = new System.Drawing.Font("Arial", 12F);
			this.lblWait.Name = "lblWait";
			this.lblWait.Size = new System.Drawing.Size(784, 30);
			this.lblWait.Text = "נא להמתין, דפי הבנק נקלטים";
			this.lblWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblWait.Visible = false;
			// 
			// btnContinue
			// 
			this.btnContinue.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.btnContinue.Font = new System.Drawing.Font("Arial", 12F);
			this.btnContinue.Name = "btnContinue";
			this.btnContinue.Size = new System.Drawing.Size(784, 34);
			this.btnContinue.Text = "המשך";
			this.btnContinue.Visible = false;
			this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
			// 
			// FormWB
			// 
			this.ClientSize = new System.Drawing.Size(784, 561);
			this.Controls.Add(this.webBrowser);
			this.Controls.Add(this.lblWait);
			this.Controls.Add(this.btnContinue);
			this.Name = "FormWB";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "שליפת דפי בנק";
			this.ResumeLayout(false);
		}
		#endregion

		// Constructors
		/// <summary>
		/// Only builds the form; nothing is opened.
		/// </summary>
		public FormWB()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The run's parameters, as FormWBCOM passes them. The day offsets count from today,
		/// negative meaning days back; a card identification makes it a credit-card run. The
		/// result is read from bankPagesResult and balance after the dialog closes.
		/// </summary>
		public FormWB(bool pComCall, int pBankId, int pStartDate, int pEndDate, string pAccountNumber, bool pEnableChooseAccount,
			string pCurrencyCode, ref string bankPages, ref decimal balance, string pCCIdentification, bool pSaveAs, bool pPrint)
			: this()
		{
			string error;
			InitializeLogger(Navigation.GetApplicationPath(out error));
			if (!Navigation.IsLicenceValid(logger))
				throw new Exception("SilentCTORFailure");
			Initialize(pBankId, pStartDate, pEndDate, pAccountNumber, pEnableChooseAccount, pCurrencyCode, pCCIdentification, pSaveAs, pPrint);
		}

		/// <summary>
		/// Everything after the licence check: creates the run, which opens the login page.
		/// </summary>
		internal void Initialize(int pBankId, int pStartDate, int pEndDate, string pAccountNumber, bool pEnableChooseAccount,
			string pCurrencyCode, string pCCIdentification, bool pSaveAs, bool pPrint)
		{
			_Navigation = new Navigation(this, webBrowser, timer, logger, pBankId, pStartDate, pEndDate, pAccountNumber,
				pEnableChooseAccount, pCurrencyCode, pCCIdentification, pSaveAs, pPrint);
			_Initialized = true;
		}

		/// <summary>
		/// Makes appPath the working folder, where the logs and DorraLix.ini are, and starts the
		/// log. Tried once: InitializeLoggerCalled is set whatever the outcome.
		/// </summary>
		public bool InitializeLogger(string appPath)
		{
			InitializeLoggerCalled = true;
			logger = Navigation.CreateLogger(appPath);
			return logger != null;
		}

		public void SendLogToQuadaza(int skip)
		{
			if (_Navigation != null)
				_Navigation.SendLogToQuadaza(skip + 1);
		}

		public void SetLabelWaitText(string text)
		{
			lblWait.Text = text;
		}

		internal void ShowLblWait(bool waiting)
		{
			lblWait.Visible = waiting || ShowLblWaitDuringProcess;
		}

		/// <summary>
		/// Holds the run on the shown page (to save or print it) until Continue is pressed.
		/// </summary>
		public void ShowBtnContinue()
		{
			webBrowser.Show();
			btnContinue.Show();
		}

		private void btnContinue_Click(object sender, EventArgs e)
		{
			btnContinue.Hide();
			_Navigation.ExecuteNavigateBatchSteps(true);
			_Navigation.EndRunIfOver();
		}

		public bool ShowWB
		{
			get { return false; }
		}

		public bool HideWB()
		{
			webBrowser.Hide();
			return true;
		}

		public void InitializeProcess()
		{
			btnContinue.Hide();
			lblWait.Visible = ShowLblWaitDuringProcess;
		}

		public int NavigationStep
		{
			get { return _NavigationStep; }
			set { _NavigationStep = value; }
		}

		public bool Initialized
		{
			get { return _Initialized; }
		}
	}
}
