using System;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using System.Reflection;
using DorraLix.QuadazaBankPagesWebService;
using System.Net;

namespace DorraLix
{
    /// <summary>
    ///   Module to connect to Quadaza software.
    ///   Shows a browser form simulating the bank website and enable retrieving bank pages from it.
    ///   <para>Responsible for preparing the parameters for the form and passing them properly.</para>
    ///   <para>If the form closes correctly, then the results are returned to the DLL caller.</para>
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("DorraLix.FormWB")]
    [System.Runtime.InteropServices.Guid("352F779E-B89C-438d-826B-4B9AA9A23822")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class FormWBCOM : InterfaceWB
    {
        // Constructor
        public FormWBCOM()
        {
        }

        /// <summary>
        ///   This is a wrapper for the COM call to retrieve the bank list.
        ///   <para>This is useful for retrieving a String Array from Visual Basic.</para>
        /// </summary>
        public string GetBankIdList(string rowEndCharacter)
        {
            try
            {
                Navigation nav = new Navigation();
                return nav.GetBankIdList(rowEndCharacter);
            }
            catch (Exception e)
            {
                // Errors come back as a row starting with -1, so the caller parses them like a
                // normal list.
                return "-1" + "\t" + e.Message + rowEndCharacter;
            }
        }


        public string GetBankIdListWide()
        {
            try
            {
                Navigation nav = new Navigation();
                return nav.GetBankIdListWide();
            }
            catch (Exception e)
            {
                // Two trailing tabs keep the error row in the tab-separated wide format.
                return "-1" + "\t" + e.Message + "\t\t";
            }
        }


        /// <summary>
        ///   Show the account number assoiciated with the bank
        ///   and enable the user to copy it to the destination.</summary>
        public string GetAccountNumber([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pBankId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pCurrencyCode)
        {
            FormWB form = null;
            FormGetAccount dlgAccount = null;

            try
            {
                dlgAccount = new FormGetAccount(pBankId, pCurrencyCode);

                // Returns "0;" without showing the dialog when initialisation failed.
                if (dlgAccount.Initialized == false)
                    return 0 + ";";
                dlgAccount.ShowDialog();
                // Format "code;account", where the code comes from the shared static Navigation
                // state.
                return ((int)Navigation._ReturnCode) + ";" + dlgAccount.AccountNumber;
            }
            catch (WebException e)
            {
                return TryLog("GetAccountNumber", ref form, "תקלה בחיבור לאינטרנט. להלן פרטי השגיאה:\n", e);
            }
            catch (InvalidOperationException e)
            {
                return TryLog("GetAccountNumber", ref form, "שגיאה במודול שליפת דפי בנק, חלון העתקת מספר חשבון:\n", e);
            }
            catch (Exception e)
            {
                return TryLog("GetAccountNumber", ref form, "שגיאה במודול שליפת דפי בנק, חלון העתקת מספר חשבון:\n", e);
            }
            finally
            {
                if (dlgAccount != null)
                    dlgAccount.Dispose();
                if (form != null)
                    form.Dispose();
            }
        }


        /// <summary>
        ///   This method is for backwards compatibility.</summary>
        public string GetBankPages2([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pBankId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pStartDate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pAccountNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool pEnableChooseAccount, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pCurrencyCode)
        {
            // pEndDate 0 is passed as the end date here.
            return GetBankPages(pBankId, pStartDate, 0, pAccountNumber, pEnableChooseAccount, pCurrencyCode);
        }


        /// <summary>
        ///   Create a dialog box that invokes Navigate method with the given parameters
        ///   and receives the results of bank account list from CaptureBankPages method.</summary>
        public string GetBankPages([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pBankId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pStartDate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pEndDate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pAccountNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool pEnableChooseAccount, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pCurrencyCode)
        {
            // Bank-only path: no card identification, no save-as and no print.
            return GetBankAndCCPages(true, pBankId, pStartDate, pEndDate, pAccountNumber, pEnableChooseAccount, pCurrencyCode, "", false, false);
        }


        /// <summary>
        ///   Create a dialog box that invokes Navigate method with the given parameters
        ///   and receives the results of bank account list from CaptureBankPages method.</summary>
        public string GetBankAndCCPages(bool pComCall, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pBankId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pStartDate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SysInt)] int pEndDate, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pAccountNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool pEnableChooseAccount, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pCurrencyCode, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pCCIdentification, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool pSaveAs, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.VariantBool)] bool pPrint)
        {
            FormWB form = null;
            try
            {
                string bankPages = "";
                decimal balance = 0;

                // bankPages and balance are passed by ref; the result is read from the form's
                // fields after it closes.
                form = new FormWB(pComCall, pBankId, pStartDate, pEndDate, pAccountNumber, pEnableChooseAccount, pCurrencyCode,
                                    ref bankPages, ref balance, pCCIdentification, pSaveAs, pPrint);

                // Returns "0;balance" with no pages when the form could not initialise.
                if (form.Initialized == false)
                    return 0 + ";" + balance;

                form.ShowDialog();

                // Skipped after an error, so the result then has no pages and a zero balance.
                if (!Navigation.ErrorGettingPages)
                {
                    bankPages = form.bankPagesResult;
                    // Rounds to two decimals, e.g. 1234.567 becomes 1234.57.
                    balance = Math.Round(form.balance, 2);
                }

                if (form != null && form.logger != null)
                    form.logger.Log("GetBankPages", LoggingEventLevel.Information, "Returning " + ((int)Navigation._ReturnCode).ToString() + " (" + Navigation._ReturnCode.ToString() + ")");

                // Result format "code;balance;pages". The code is the integer of
                // Navigation._ReturnCode.
                return ((int)Navigation._ReturnCode).ToString() + ";"
                    + balance.ToString() + ";"
                    + bankPages;
            }
            catch (ObjectDisposedException e)
            {
                return TryLog("GetBankPages", ref form, "שגיאה במודול שליפת דפי הבנק:\n", e);
            }
            catch (WebException e)
            {
                return TryLog("GetBankPages", ref form, "תקלה בחיבור לאינטרנט. להלן פרטי השגיאה:\n", e);
            }
            catch (InvalidOperationException e)
            {
                return TryLog("GetBankPages", ref form, "שגיאה במודול שליפת דפי הבנק:\n", e);
            }
            catch (Exception e)
            {
                // Marker messages from FormWB construction map to 0 (silent) or -1 without
                // logging.
                if (e.Message == "SilentCTORFailure")
                    return 0.ToString();
                if (e.Message == "CTORFailure")
                    return (-1).ToString();
                return TryLog("GetBankPages", ref form, "שגיאה במודול שליפת דפי הבנק:\n", e);
            }
            finally
            {
                if (form != null)
                    form.Dispose();
            }
        }


        /// <summary>
        ///   Checks if the dialog is already open.
        ///   It it is, pop it back.</summary>
        public void FormWB_Focus()
        {
            // Find out if this is the only form
            if (Application.OpenForms.Count == 1)
            {
                // Set the focus
                if (Application.OpenForms[0].WindowState == FormWindowState.Minimized)
                    Application.OpenForms[0].WindowState = FormWindowState.Normal;
                Application.OpenForms[0].Focus();
                // A hidden form means another run is still active, so the user is told that a
                // second instance cannot start.
                if (!Application.OpenForms[0].Visible)
                    MessageBox.Show("המודול כבר פעיל במערכת ולא ניתן להתחיל מופע נוסף שלו",
                        Application.OpenForms[0].Text);
            }
        }


        /// <summary>
        ///   Logs the exception and returns the failure code.
        ///   <para>If no logger can be initialized, the error is shown to the user instead.</para></summary>
        private static string TryLog(string pMethodName, ref FormWB pform, string pPrefixToMessage, Exception pe)
        {
            // Creates a bare form only so that its logger can be used.
            if (pform == null)
                pform = new FormWB();

            bool logFailure = false;

            // The logger is initialised at most once per form; a failed earlier attempt is not
            // retried.
            if (pform.logger == null && pform.InitializeLoggerCalled == false)
            {
                string error = "";
                string appPath = Navigation.GetApplicationPath(out error);
                if (appPath == null)
                    logFailure = true;
                if (!logFailure && !pform.InitializeLogger(appPath))
                    logFailure = true;
            }

            string errorAndExceptionInfo = pe.GetType().Name + ": " + pe.ToString();

            // Without a log the error is shown to the user and 0 is returned, not -1.
            if (logFailure || pform.logger == null)
            {
                errorAndExceptionInfo = pPrefixToMessage + errorAndExceptionInfo + "\n(לא נרשמו הודעות לקובץ הלוג)";

                MessageBox.Show(errorAndExceptionInfo, "תקלה",
                    MessageBoxButtons.OK, MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading
                );
                return 0.ToString();
            }

            // Logged as Information although this is the failure return path.
            pform.logger.Log(pMethodName, LoggingEventLevel.Information, "Returning -1 (" + "Failure" + ") due to " + errorAndExceptionInfo);

            pform.SendLogToQuadaza(1);

            return (-1).ToString();
        }


        /// <summary>
        ///   Get module product version.</summary>
        public string GetProductVersion()
        {
            System.Reflection.AssemblyName aName = System.Reflection.Assembly.GetExecutingAssembly().GetName();
            // Major.Minor.Build only; the revision is left out, e.g. 2.3.41.
            return (aName.Version.Major.ToString() + "."
                    + aName.Version.Minor.ToString() + "."
                    + aName.Version.Build.ToString());
        }
    }
}
