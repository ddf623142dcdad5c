// Stand-in for the BankPagesService SOAP web service (http://localhost:50156/BankPagesService.asmx) and for the bank web sites (/bank/).
// Like a real bank site, the bank pages answer a few hundred milliseconds late, later than a tick of the form's timer.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace BankPagesServer
{
    /// <summary>
    /// Answers the proxy's 20 methods (SOAP 1.1, document/literal, wrapped) from BankPages.xml,
    /// and serves the stand-in bank pages from ../bank. Runs until it is killed.
    /// </summary>
    class Program
    {
        private const string Ns = "http://bank.quadaza.co.il/";
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string XsiNs = "http://www.w3.org/2001/XMLSchema-instance";
        private const string TokenFile = "tokens.txt";
        private const string LogFile = "server.log";
        private static readonly string BankFolder = Path.Combine("..", "bank");
        private const int BankPageDelay = 300; // milliseconds; the form's timer ticks every 100

        private static DataSet _Data;

        static void Main()
        {
            _Data = new DataSet();
            _Data.ReadXml("BankPages.xml", XmlReadMode.ReadSchema);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:50156/");
            listener.Start();
            Console.WriteLine("Listening on http://localhost:50156/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (request.HttpMethod == "GET" && path.StartsWith("/bank/"))
            {
                string name = Path.GetFileName(Uri.UnescapeDataString(path.Substring("/bank/".Length)));
                string file = Path.Combine(BankFolder, name);
                System.Threading.Thread.Sleep(BankPageDelay);
                if (name.Length > 0 && File.Exists(file))
                    Send(context.Response, 200, "text/html; charset=utf-8", File.ReadAllBytes(file));
                else
                    Send(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
            }
            else if (request.HttpMethod == "POST" && path.Equals("/BankPagesService.asmx", StringComparison.OrdinalIgnoreCase))
            {
                AnswerSoap(context);
            }
            else
            {
                Send(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
            }
        }

        private static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        private static void AnswerSoap(HttpListenerContext context)
        {
            string method = "";
            // Results in order: the method's Result first, then the out/ref values.
            List<KeyValuePair<string, object>> results = new List<KeyValuePair<string, object>>();
            string fault = null;
            try
            {
                // Whitespace is kept and XmlTextReader without normalization keeps a CR LF argument
                // as sent; it also accepts control characters such as &#x1; in log data.
                XmlDocument doc = new XmlDocument();
                doc.PreserveWhitespace = true;
                using (XmlTextReader reader = new XmlTextReader(context.Request.InputStream))
                {
                    reader.Normalization = false;
                    doc.Load(reader);
                }
                XmlNamespaceManager names = new XmlNamespaceManager(doc.NameTable);
                names.AddNamespace("soap", SoapNs);
                XmlElement call = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", names);
                if (call == null)
                    throw new ArgumentException("No method element in the SOAP body");
                method = call.LocalName;
                Dictionary<string, string> args = new Dictionary<string, string>();
                foreach (XmlNode node in call.ChildNodes)
                {
                    XmlElement arg = node as XmlElement;
                    if (arg != null)
                        args[arg.LocalName] = arg.GetAttribute("nil", XsiNs) == "true" ? null : arg.InnerText;
                }
                results.Insert(0, new KeyValuePair<string, object>(method + "Result", Answer(method, args, results)));
            }
            catch (Exception ex)
            {
                fault = ex.Message;
                Console.WriteLine("Fault in " + method + ": " + ex.Message);
            }

            MemoryStream body = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.CheckCharacters = false;
            using (XmlWriter w = XmlWriter.Create(body, settings))
            {
                w.WriteStartDocument();
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteAttributeString("xmlns", "xsi", null, XsiNs);
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteStartElement("Body", SoapNs);
                if (fault != null)
                {
                    w.WriteStartElement("Fault", SoapNs);
                    w.WriteElementString("faultcode", "", "soap:Server");
                    w.WriteElementString("faultstring", "", fault);
                    // Without a detail element the client reads the fault as a header fault.
                    w.WriteElementString("detail", "", "");
                    w.WriteEndElement();
                }
                else
                {
                    w.WriteStartElement(method + "Response", Ns);
                    foreach (KeyValuePair<string, object> result in results)
                        WriteValue(w, result.Key, result.Value);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            Send(context.Response, fault == null ? 200 : 500, "text/xml; charset=utf-8", body.ToArray());
        }

        /// <summary>
        /// Writes one result element in the service namespace; a null value is left out. A
        /// DataTable goes as XmlSerializer writes it: its schema, then its rows as a diffgram.
        /// </summary>
        private static void WriteValue(XmlWriter w, string name, object value)
        {
            if (value == null)
                return;
            w.WriteStartElement(name, Ns);
            DataTable table = value as DataTable;
            if (table != null)
            {
                table.WriteXmlSchema(w);
                table.WriteXml(w, XmlWriteMode.DiffGram);
            }
            else if (value is bool)
                w.WriteString(XmlConvert.ToString((bool)value));
            else if (value is int)
                w.WriteString(XmlConvert.ToString((int)value));
            else
                w.WriteString(value.ToString());
            w.WriteEndElement();
        }

        /// <summary>
        /// Returns the method's result and adds its out/ref values to results. ReturnCode results
        /// are the member names Failure, Cancelled and Success.
        /// </summary>
        private static object Answer(string method, Dictionary<string, string> args, List<KeyValuePair<string, object>> results)
        {
            DataTable table;
            switch (method)
            {
                case "navigationStepsCount":
                    return Rows("t_bank_navigation", Int(args, "bankId"), Int(args, "loginUrlId")).Rows.Count;
                case "getLoginUrlByBankId":
                    return BankField(Int(args, "bankId"), "Login_Url");
                case "getLoginDetailsByBankId":
                    table = Rows("t_bank_login_details", Int(args, "bankId"), null);
                    results.Add(new KeyValuePair<string, object>("bankId", Int(args, "bankId")));
                    return table;
                case "getSuccessLoginUrls":
                    return Rows("t_bank_success_login_url", Int(args, "bankId"), null);
                case "getRowSelectParameters":
                    return Rows("t_bank_row_select_parameters", Int(args, "bankId"), Int(args, "loginUrlId"));
                case "getCellPositions":
                    return Rows("t_bank_cell_positions", Int(args, "bankId"), Int(args, "loginUrlId"));
                case "navigateToDetails":
                case "navigateToAccountNumber":
                case "navigateToTransactionDetails":
                    string name = method == "navigateToDetails" ? "t_bank_navigation"
                        : method == "navigateToAccountNumber" ? "t_bank_account_navigation" : "t_bank_details_parse_navigation";
                    table = Rows(name, Int(args, "bankId"), Int(args, "loginUrlId"));
                    results.Add(new KeyValuePair<string, object>("returnedRows", table.Rows.Count));
                    return table;
                case "getBankIdList":
                    string rowEnd = args.ContainsKey("rowEndCharacter") ? args["rowEndCharacter"] : "";
                    StringBuilder list = new StringBuilder();
                    foreach (DataRow bank in _Data.Tables["t_bank"].Rows)
                        list.Append(bank["Bank_Id"] + "\t" + bank["Bank_Name"] + rowEnd);
                    return list.ToString();
                case "getBankIdListWide":
                    List<string> wide = new List<string>();
                    foreach (DataRow bank in _Data.Tables["t_bank"].Rows)
                        wide.Add(bank["Bank_Id"] + "\t" + bank["Bank_Name"] + "\t" + bank["Bank_Type"] + "\t" + bank["Login_Url"]);
                    return string.Join("\r\n", wide);
                case "GetCurrentVersionInstallUrl":
                    return _Data.Tables["t_version"].Copy();
                case "MyVersion":
                    return _Data.Tables["t_version"].Rows[0]["Version"].ToString();
                case "SaveLogToDB":
                case "CustomLog":
                case "ClientActivityLog":
                case "UpdateCustomerLastLogin":
                    Log(method, args);
                    return "Success";
                case "GetCustomerDetailsByKey":
                    // Stands in for the licence server: every key is refused.
                    results.Add(new KeyValuePair<string, object>("RemainingActiveDays", 0));
                    results.Add(new KeyValuePair<string, object>("Quadaza_Cust_Id", 0));
                    results.Add(new KeyValuePair<string, object>("Description", "No licence is issued here."));
                    results.Add(new KeyValuePair<string, object>("Status", 0));
                    return "Success";
                case "GetCustomerTokenByGuid":
                    int? token = FindToken(new Guid(args["pKey"]));
                    results.Add(new KeyValuePair<string, object>("token", token ?? 0));
                    return token.HasValue ? "Success" : "Cancelled";
                case "InsertCustomerToken":
                    Guid key = new Guid(args["key"]);
                    File.AppendAllText(TokenFile, key.ToString() + "\t" + Int(args, "token") + Environment.NewLine);
                    return "Success";
                default:
                    throw new ArgumentException("Unknown method " + method);
            }
        }

        private static int Int(Dictionary<string, string> args, string name)
        {
            return int.Parse(args[name], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The rows of a table for one bank (and login URL, when the table has that column), in
        /// Table_Data_id / Navigate_Id order where the table has those columns, else in file order.
        /// </summary>
        private static DataTable Rows(string tableName, int bankId, int? loginUrlId)
        {
            DataTable source = _Data.Tables[tableName];
            string filter = "Bank_Id = " + bankId;
            if (loginUrlId.HasValue && source.Columns.Contains("login_Url_Id"))
                filter += " AND login_Url_Id = " + loginUrlId.Value;
            List<string> order = new List<string>();
            foreach (string column in new string[] { "Table_Data_id", "Navigate_Id" })
                if (source.Columns.Contains(column))
                    order.Add(column);
            DataTable result = source.Clone();
            foreach (DataRow row in source.Select(filter, string.Join(", ", order)))
                result.ImportRow(row);
            return result;
        }

        private static string BankField(int bankId, string column)
        {
            DataRow[] banks = _Data.Tables["t_bank"].Select("Bank_Id = " + bankId);
            return banks.Length == 0 ? "" : banks[0][column].ToString();
        }

        /// <summary>The last token stored for the key, or null when it has none.</summary>
        private static int? FindToken(Guid key)
        {
            int? token = null;
            if (File.Exists(TokenFile))
            {
                foreach (string line in File.ReadAllLines(TokenFile))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 2 && new Guid(parts[0]) == key)
                        token = int.Parse(parts[1], CultureInfo.InvariantCulture);
                }
            }
            return token;
        }

        /// <summary>Appends one line per call to server.log and prints it.</summary>
        private static void Log(string method, Dictionary<string, string> args)
        {
            StringBuilder line = new StringBuilder(DateTime.Now.ToString("s") + " " + method);
            foreach (KeyValuePair<string, string> arg in args)
                line.Append(" " + arg.Key + "=" + (arg.Value ?? "null").Replace("\r", "\\r").Replace("\n", "\\n"));
            File.AppendAllText(LogFile, line.ToString() + Environment.NewLine);
            Console.WriteLine(line.ToString());
        }
    }
}
