/*
 * Runs a bank login in an embedded browser so the user can pick an account, then hands back that
 * account's number. The licence-checked constructor starts a logger and builds a Navigation, which
 * drives the browser and timer. The choose button starts disabled and is switched through
 * EnableBtnChooseAccount. Pressing it copies Navigation's PrevStepElemValue into AccountNumber,
 * logs out and closes the form.
 */
using System;
using System.Windows.Forms;

namespace DorraLix
{
	/// <summary>
	/// The account dialog: the user logs in and picks the account on the bank's page, then
	/// presses the choose button, which takes that account and logs out.
	/// </summary>
	public class FormGetAccount : System.Windows.Forms.Form, FormsInterface
	{
		// Designer data
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.WebBrowser webBrowser;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Button btnChooseAccount;

		private Navigation _Navigation;
		private bool _Initialized;
		private int _NavigationStep;
		private Logger _Logger;

		/// <summary>
		/// Stays empty unless the choose button is pressed; as a plain field it is still readable
		/// after Close.
		/// </summary>
		public string AccountNumber = "";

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
			this.btnChooseAccount = new System.Windows.Forms.Button();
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
			// btnChooseAccount
			// 
			this.btnChooseAccount.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.btnChooseAccount.Enabled = false;
			this.btnChooseAccount.Font = new System.Drawing.Font("Arial", 12F);
			this.btnChooseAccount.Name = "btnChooseAccount";
			this.btnChooseAccount.Size = new System.Drawing.Size(784, 34);
			this.btnChooseAccount.Text = "בחר חשבון";
			this.btnChooseAccount.Click += new System.EventHandler(this.btnChooseAccount_Click);
			// 
			// FormGetAccount
			// 
			this.ClientSize = new System.Drawing.Size(784, 561);
			this.Controls.Add(this.webBrowser);
			this.Controls.Add(this.btnChooseAccount);
			this.Name = "FormGetAccount";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "בחירת חשבון";
			this.ResumeLayout(false);
		}
		#endregion

		// Constructors
		/// <summary>
		/// Only builds the form; nothing is opened.
		/// </summary>
		public FormGetAccount()
		{
			InitializeComponent();
		}

		public FormGetAccount(int pBankId, string pCurrencyCode)
			: this()
		{
			string error;
			InitializeLogger(Navigation.GetApplicationPath(out error));
			// A refused run leaves Initialized false.
			if (Navigation.IsLicenceValid(_Logger))
				Initialize(pBankId, pCurrencyCode);
		}

		internal bool InitializeLogger(string appPath)
		{
			_Logger = Navigation.CreateLogger(appPath);
			return _Logger != null;
		}

		/// <summary>
		/// Everything after the licence check: creates the run, which opens the login page.
		/// </summary>
		internal void Initialize(int pBankId, string pCurrencyCode)
		{
			// By FormWB's parameter order: no day offsets, no account, choose-account off, no card
			// identification, no save or print.
			_Navigation = new Navigation(this, webBrowser, timer, _Logger, pBankId, 0, 0, "", false, pCurrencyCode, "", false, false);
			// Set only after Navigation is built, so a throwing constructor leaves it false.
			_Initialized = true;
		}

		public bool EnableBtnChooseAccount
		{
			get { return btnChooseAccount.Enabled; }
			set { btnChooseAccount.Enabled = value; }
		}

		private void btnChooseAccount_Click(object sender, EventArgs e)
		{
			AccountNumber = _Navigation.PrevStepElemValue;
			_Navigation.Logout();
			Close();
		}

		public void SendLogToQuadaza(int skip)
		{
			// Before Initialize, or after a refused licence, _Navigation is null and nothing is
			// sent.
			if (_Navigation != null)
				_Navigation.SendLogToQuadaza(skip + 1);
		}

		public bool ShowWB
		{
			// Unlike FormWB, which returns false, the browser stays on show here so the user can
			// pick the account.
			get { return true; }
		}

		public bool HideWB()
		{
			webBrowser.Hide();
			return true;
		}

		public void InitializeProcess()
		{
			// The button stays disabled until EnableBtnChooseAccount turns it back on.
			btnChooseAccount.Enabled = false;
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
