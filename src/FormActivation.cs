/*
 * A modal dialog that reports license or trial status and, if the user chooses to renew, shows a
 * code to read to support. The constructor picks the caption and message from the status, the days
 * left and the customer id, and decides whether activation is mandatory. Clicking renew shows
 * panelToken, and its VisibleChanged handler fills and lays out the code area. Trial users get a
 * numeric token from the web service, and customers see the description passed in. The outcome is
 * kept in _DialogResult and copied to DialogResult only when the form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DorraLix.QuadazaBankPagesWebService;


namespace DorraLix
{
	public class FormActivation : System.Windows.Forms.Form
	{
		// Designer data
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Panel panelToken;
		private System.Windows.Forms.TextBox txtToken;
		private System.Windows.Forms.Label labelPanelToken;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnRenew;
		private System.Windows.Forms.Label labelActivation;
		private System.Windows.Forms.Label labelToken;

		// GUID data
		Guid							_GUID = Guid.Empty;
		/// <summary>
		/// Starts as Abort. Only btnCancel_Click can change it, so closing through OK or the window
		/// frame ends as Abort.
		/// </summary>
		DialogResult					_DialogResult = DialogResult.Abort;

		// Operational data
		static Random					_RandomGenerator = new Random();
		/// <summary>
		/// Zero selects the trial texts and the token path. Above zero selects the customer texts,
		/// the wider layout and the description path.
		/// </summary>
		int								_CustomerId;
		bool							_ActivationIsMandatory;

		Logger							_Logger;

		// Web service
		QuadazaBankPagesWebService.BankPagesService _Service;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormActivation));
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnRenew = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.labelActivation = new System.Windows.Forms.Label();
			this.panelToken = new System.Windows.Forms.Panel();
			this.labelToken = new System.Windows.Forms.Label();
			this.txtToken = new System.Windows.Forms.TextBox();
			this.labelPanelToken = new System.Windows.Forms.Label();
			this.labelTitle = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.panelToken.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnRenew);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Controls.Add(this.labelActivation);
			this.panel1.Controls.Add(this.panelToken);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(505, 271);
			this.panel1.TabIndex = 0;
			// 
			// btnRenew
			// 
			this.btnRenew.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
			this.btnRenew.Location = new System.Drawing.Point(347, 211);
			this.btnRenew.Name = "btnRenew";
			this.btnRenew.Size = new System.Drawing.Size(90, 34);
			this.btnRenew.TabIndex = 4;
			this.btnRenew.Text = "כן";
			this.btnRenew.UseVisualStyleBackColor = true;
			this.btnRenew.Click += new System.EventHandler(this.btnRenew_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
			this.btnCancel.Location = new System.Drawing.Point(67, 211);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(90, 34);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "לא";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
			this.btnOK.Location = new System.Drawing.Point(207, 211);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(90, 34);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "אישור";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Visible = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// labelActivation
			// 
			this.labelActivation.AutoSize = true;
			this.labelActivation.Font = new System.Drawing.Font("Arial", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
			this.labelActivation.Location = new System.Drawing.Point(30, 113);
			this.labelActivation.Name = "labelActivation";
			this.labelActivation.Size = new System.Drawing.Size(429, 22);
			this.labelActivation.TabIndex = 6;
			this.labelActivation.Text = "לחידוש נא להתקשר למוקד התמיכה בטלפון 03-5550100";
			this.labelActivation.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.labelActivation.Visible = false;
			// 
			// panelToken
			// 
			this.panelToken.Controls.Add(this.labelToken);
			this.panelToken.Controls.Add(this.txtToken);
			this.panelToken.Controls.Add(this.labelPanelToken);
			this.panelToken.Location = new System.Drawing.Point(8, 101);
			this.panelToken.Name = "panelToken";
			this.panelToken.Size = new System.Drawing.Size(488, 102);
			this.panelToken.TabIndex = 1;
			this.panelToken.Visible = false;
			this.panelToken.VisibleChanged += new System.EventHandler(this.panelToken_VisibleChanged);
			// 
			// labelToken
			// 
			this.labelToken.AutoSize = true;
			this.labelToken.Font = new System.Drawing.Font("Arial", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
			this.labelToken.Location = new System.Drawing.Point(188, 58);
			this.labelToken.Name = "labelToken";
			this.labelToken.Size = new System.Drawing.Size(261, 22);
			this.labelToken.TabIndex = 5;
			this.labelToken.Text = "ומסור את הקוד הבא לנציג השירות:";
			this.labelToken.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtToken
			// 
			this.txtToken.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.txtToken.Font = new System.Drawing.Font("Arial", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
			this.txtToken.Location = new System.Drawing.Point(40, 54);
			this.txtToken.Name = "txtToken";
			this.txtToken.ReadOnly = true;
			this.txtToken.Size = new System.Drawing.Size(132, 28);
			this.txtToken.TabIndex = 4;
			this.txtToken.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// labelPanelToken
			// 
			this.labelPanelToken.AutoSize = true;
			this.labelPanelToken.Font = new System.Drawing.Font("Arial", 10.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
			this.labelPanelToken.Location = new System.Drawing.Point(62, 9);
			this.labelPanelToken.Name = "labelPanelToken";
			this.labelPanelToken.Size = new System.Drawing.Size(0, 22);
			this.labelPanelToken.TabIndex = 3;
			// 
			// labelTitle
			// 
			this.labelTitle.AutoSize = true;
			this.labelTitle.Font = new System.Drawing.Font("Arial", 10.8F);
			this.labelTitle.Location = new System.Drawing.Point(117, 20);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(271, 22);
			this.labelTitle.TabIndex = 1;
			this.labelTitle.Text = "תוקף רשיונך למודול שליפת דפי בנק ";
			// 
			// FormActivation
			// 
			this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(505, 271);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormActivation";
			this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormActivation_FormClosed);
			this.Load += new System.EventHandler(this.FormActivation_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panelToken.ResumeLayout(false);
			this.panelToken.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


		// Constructors
		public FormActivation()
		{
			InitializeComponent();
		}

		public FormActivation(int pDaysToExpiration, int pCustomerId, Guid pGuid, string pDescription,
			int pStatus, Logger pLogger, QuadazaBankPagesWebService.BankPagesService pService)
			: this()
		{
			_GUID = pGuid;
			_CustomerId = pCustomerId;
			_Logger = pLogger;
			_Service = pService;

			// Mandatory when the status is not 1 or the days are negative. For example, status 1
			// with -2 days is mandatory, while status 1 with 3 days is optional.
			_ActivationIsMandatory = (pStatus != 1) || (pDaysToExpiration < 0);

			if (pStatus != 1)
			{
				Text = "לקוח מס' " + _CustomerId.ToString() + ", הרשיון אינו בתוקף";

				labelTitle.Text = "לקוח מס' " + _CustomerId.ToString() + ",\n"
					+ "הרשיון הנוכחי למודול שליפת דפי בנק אינו בתוקף.\n"
					+ "האם ברצונך להפעיל מחדש את השירות כעת?";
			}
			else
			{
				if (_ActivationIsMandatory)
				{
					_DialogResult = DialogResult.Abort;
					if (pCustomerId == 0)
					{
						Text = "תקופת הנסיון הסתיימה";
						labelTitle.Text = "תקופת הנסיון למודול שליפת דפי בנק\n"
							+ "הסתיימה.\n"
							+ "האם ברצונך להצטרף לשירות כעת?";
					}
					else
					{
						Text = "לקוח מס' " + _CustomerId.ToString() + ", תוקף הרשיון פג";
						labelTitle.Text = "לקוח מס' " + _CustomerId.ToString() + ",\n"
							+ "תוקף הרשיון למודול שליפת דפי בנק פג.\n"
							+ "האם ברצונך לחדש את השירות כעת?";
					}
				}
				else
				{
					if (pCustomerId == 0)
					{
						// Zero and one get their own wording. Any other non-negative count, such
						// as 5, is put into the generic sentence.
						switch (pDaysToExpiration)
						{
							case 0:
								this.Text = "תקופת הנסיון תפוג היום";
								labelTitle.Text = "תקופת הנסיון למודול שליפת דפי בנק\n"
									+ "תפוג היום\n"
									+ "האם ברצונך להצטרף לשירות כעת?";
								break;
							case 1:
								this.Text = "תקופת הנסיון תפוג מחר";
								labelTitle.Text = "תקופת הנסיון למודול שליפת דפי בנק\n"
									+ "תפוג מחר\n"
									+ "האם ברצונך להצטרף לשירות כעת?";
								break;
							default:
								this.Text = "תקופת הנסיון תפוג בעוד " + pDaysToExpiration.ToString() + " ימים";
								labelTitle.Text = "תקופת הנסיון למודול שליפת דפי בנק\n"
									+ "תפוג בעוד " + pDaysToExpiration.ToString() + " ימים.\n"
									+ "האם ברצונך להצטרף לשירות כעת?";
								break;
						}
					}
					else // Is Customer
					{
						switch (pDaysToExpiration)
						{
							case 0:
								this.Text = "לקוח מס' " + _CustomerId.ToString() + ", תוקף הרשיון יפוג היום";
								labelTitle.Text = "לקוח מס' " + _CustomerId.ToString() + ",\n"
									+ "תוקף הרשיון למודול שליפת דפי בנק יפוג היום\n"
									+ "האם ברצונך לחדש את השירות כעת?";
								break;
							case 1:
								this.Text = "לקוח מס' " + _CustomerId.ToString() + ", תוקף הרשיון יפוג מחר";
								labelTitle.Text = "לקוח מס' " + _CustomerId.ToString() + ",\n"
									+ "תוקף הרשיון למודול שליפת דפי בנק יפוג מחר\n"
									+ "האם ברצונך לחדש את השירות כעת?";
								break;
							default:
								this.Text = "לקוח מס' " + _CustomerId.ToString() + ", תוקף הרשיון יפוג בעוד " + pDaysToExpiration.ToString() + " ימים";
								labelTitle.Text = "לקוח מס' " + _CustomerId.ToString() + ",\n"
									+ "תוקף הרשיון למודול שליפת דפי בנק יפוג בעוד " + pDaysToExpiration.ToString() + " ימים.\n"
									+ "האם ברצונך לחדש את השירות כעת?";
								break;
						}
					}
				}
			}

			// Customers get a wider form (637), a wider panel (612) and a wider text box moved to
			// X 4 so the description fits. A negative id gets neither the wider layout nor the
			// description.
			if (_CustomerId > 0)
			{
				this.labelTitle.Size = new Size(385, this.labelTitle.Size.Height);
				this.txtToken.Size = new Size(282, this.txtToken.Size.Height);
				this.txtToken.Location = new Point(4, this.txtToken.Location.Y);
				this.panelToken.Size = new Size(612, this.panelToken.Size.Height);
				this.Width = 637;

				this.txtToken.Text = pDescription;
			}
		}

		/// <summary>
		///   Add a new token entry to the web database and get it back.</summary>
		private int GetToken()
		{
			int		_Token;
			// Asks the service for the token tied to this GUID. Returns the token on success and 0
			// on any failure or on an unhandled return code, so callers treat only values above
			// zero as valid.
			QuadazaBankPagesWebService.ReturnCode	_Result = _Service.GetCustomerTokenByGuid(_GUID.ToString(), out _Token);

			switch (_Result)
			{
				case QuadazaBankPagesWebService.ReturnCode.Success:
					return _Token;
				case QuadazaBankPagesWebService.ReturnCode.Failure:
					_Logger.Log("FormActivation.GetToken", LoggingEventLevel.Error, "Cannot get token from web service");
					txtToken.Hide();
					// Hiding the text box leaves a gap, so the label moves 128 px right, and the
					// error text replaces the instructions.
					labelPanelToken.Location = new Point(labelPanelToken.Location.X+128, labelPanelToken.Location.Y);
					labelPanelToken.Text = "נא למסור לנציג השרות:";
					labelToken.Text = "המערכת לא הצליחה לקבל את הקוד!";
					break;
				case QuadazaBankPagesWebService.ReturnCode.Cancelled:
					// Next excludes its upper bound, so the token is always six digits from 100000
					// to 999998. That keeps the "###-###" format whole, turning 123456 into
					// "123-456".
					_Token = _RandomGenerator.Next(100000, 999999);

					_Result = _Service.InsertCustomerToken(_GUID, _Token);
					switch (_Result)
					{
						case QuadazaBankPagesWebService.ReturnCode.Success:
							return _Token;
						case QuadazaBankPagesWebService.ReturnCode.Failure:
							_Logger.Log("FormActivation.GetToken", LoggingEventLevel.Error, "Web service cannot insert token");
							txtToken.Hide();
							labelPanelToken.Location = new Point(labelPanelToken.Location.X+128, labelPanelToken.Location.Y);
							labelPanelToken.Text = "נא למסור לנציג השרות:";
							labelToken.Text = "המערכת לא הצליחה לשמור את הקוד!";
							break;
					}
					break;
			}
			return 0;
		}

        // Events
        private void btnOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void FormActivation_FormClosed(object sender, FormClosedEventArgs e)
		{
			DialogResult = _DialogResult;
		}

		private void FormActivation_Load(object sender, EventArgs e)
		{

		}

		private void btnRenew_Click(object sender, EventArgs e)
		{
			// Showing the panel raises panelToken_VisibleChanged, which fetches the token and lays
			// out the labels. Only OK stays visible, so the dialog ends with Abort.
			panelToken.Show();
			if (_CustomerId > 0)
				labelActivation.Show();
			btnCancel.Hide();
			btnRenew.Hide();
			btnOK.Show();
		}

		private void panelToken_VisibleChanged(object sender, EventArgs e)
		{
			if (panelToken.Visible == true)
			{
				// Right edge of the text box plus a 5 px gap. It is grown below and then used to
				// right-align labelPanelToken and labelActivation.
				int width = this.txtToken.Location.X + this.txtToken.Width + 5;

				if (_CustomerId == 0)
				{
					int token = GetToken();

					// Zero means GetToken failed and has already written the error texts, so the
					// token layout is skipped.
					if (token > 0)
					{
						this.labelPanelToken.Text = "להצטרפות " + "\n" +
							"נא להתקשר למוקד התמיכה בטלפון 03-5550100";
						this.labelToken.Text = "ולמסור את הקוד הבא לנציג השירות:";

						this.txtToken.Text = token.ToString("###-###");

						// Aligns labelToken's right edge with labelPanelToken's right edge before
						// width is grown by its width.
						this.labelToken.Location = new Point(this.labelPanelToken.Location.X + this.labelPanelToken.Width - this.labelToken.Width,
													this.labelToken.Location.Y);
						width += (this.labelToken.Width - this.panelToken.Location.X);
					}
				}
				else
				{
					this.labelToken.Text = "ולמסור את התיאור הבא לנציג השירות:";
					// Centers btnOK horizontally under the panel.
					this.btnOK.Location = new Point(this.panelToken.Location.X + (this.panelToken.Width/2) - (this.btnOK.Width/2),
																	this.btnOK.Location.Y);
					width += this.labelToken.Width + this.panelToken.Location.X;
				}
				this.labelToken.Location = new Point(this.txtToken.Location.X + this.txtToken.Width + 5, this.labelToken.Location.Y);

				this.labelPanelToken.Location = new Point(width - this.labelPanelToken.Width, this.labelPanelToken.Location.Y);
				this.labelActivation.Location = new Point(width - this.labelActivation.Width, this.labelActivation.Location.Y);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Turns Abort into OK only when activation is optional. Otherwise the result stays
			// Abort. The button's own Cancel result is replaced when FormActivation_FormClosed
			// copies _DialogResult.
			if (_DialogResult == DialogResult.Abort && !_ActivationIsMandatory)
				_DialogResult = DialogResult.OK;
		}
	}
}
