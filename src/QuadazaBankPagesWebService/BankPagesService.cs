namespace DorraLix.QuadazaBankPagesWebService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Data;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="BankPagesServiceSoap", Namespace="http://bank.quadaza.co.il/")]
    public class BankPagesService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback navigationStepsCountOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLoginUrlByBankIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback getLoginDetailsByBankIdOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSuccessLoginUrlsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getRowSelectParametersOperationCompleted;
        
        private System.Threading.SendOrPostCallback navigateToDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback navigateToAccountNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback getCellPositionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback navigateToTransactionDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getBankIdListOperationCompleted;
        
        private System.Threading.SendOrPostCallback getBankIdListWideOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCurrentVersionInstallUrlOperationCompleted;
        
        private System.Threading.SendOrPostCallback SaveLogToDBOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCustomerDetailsByKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback InsertCustomerTokenOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCustomerTokenByGuidOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateCustomerLastLoginOperationCompleted;
        
        private System.Threading.SendOrPostCallback MyVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback CustomLogOperationCompleted;
        
        private System.Threading.SendOrPostCallback ClientActivityLogOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public BankPagesService() {
            this.Url = "http://localhost:50156/BankPagesService.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event navigationStepsCountCompletedEventHandler navigationStepsCountCompleted;
        
        /// <remarks/>
        public event getLoginUrlByBankIdCompletedEventHandler getLoginUrlByBankIdCompleted;
        
        /// <remarks/>
        public event getLoginDetailsByBankIdCompletedEventHandler getLoginDetailsByBankIdCompleted;
        
        /// <remarks/>
        public event getSuccessLoginUrlsCompletedEventHandler getSuccessLoginUrlsCompleted;
        
        /// <remarks/>
        public event getRowSelectParametersCompletedEventHandler getRowSelectParametersCompleted;
        
        /// <remarks/>
        public event navigateToDetailsCompletedEventHandler navigateToDetailsCompleted;
        
        /// <remarks/>
        public event navigateToAccountNumberCompletedEventHandler navigateToAccountNumberCompleted;
        
        /// <remarks/>
        public event getCellPositionsCompletedEventHandler getCellPositionsCompleted;
        
        /// <remarks/>
        public event navigateToTransactionDetailsCompletedEventHandler navigateToTransactionDetailsCompleted;
        
        /// <remarks/>
        public event getBankIdListCompletedEventHandler getBankIdListCompleted;
        
        /// <remarks/>
        public event getBankIdListWideCompletedEventHandler getBankIdListWideCompleted;
        
        /// <remarks/>
        public event GetCurrentVersionInstallUrlCompletedEventHandler GetCurrentVersionInstallUrlCompleted;
        
        /// <remarks/>
        public event SaveLogToDBCompletedEventHandler SaveLogToDBCompleted;
        
        /// <remarks/>
        public event GetCustomerDetailsByKeyCompletedEventHandler GetCustomerDetailsByKeyCompleted;
        
        /// <remarks/>
        public event InsertCustomerTokenCompletedEventHandler InsertCustomerTokenCompleted;
        
        /// <remarks/>
        public event GetCustomerTokenByGuidCompletedEventHandler GetCustomerTokenByGuidCompleted;
        
        /// <remarks/>
        public event UpdateCustomerLastLoginCompletedEventHandler UpdateCustomerLastLoginCompleted;
        
        /// <remarks/>
        public event MyVersionCompletedEventHandler MyVersionCompleted;
        
        /// <remarks/>
        public event CustomLogCompletedEventHandler CustomLogCompleted;
        
        /// <remarks/>
        public event ClientActivityLogCompletedEventHandler ClientActivityLogCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/navigationStepsCount", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int navigationStepsCount(int bankId, int loginUrlId) {
            object[] results = this.Invoke("navigationStepsCount", new object[] {
                        bankId,
                        loginUrlId});
            return ((int)(results[0]));
        }
        
        /// <remarks/>
        public void navigationStepsCountAsync(int bankId, int loginUrlId) {
            this.navigationStepsCountAsync(bankId, loginUrlId, null);
        }
        
        /// <remarks/>
        public void navigationStepsCountAsync(int bankId, int loginUrlId, object userState) {
            if ((this.navigationStepsCountOperationCompleted == null)) {
                this.navigationStepsCountOperationCompleted = new System.Threading.SendOrPostCallback(this.OnnavigationStepsCountOperationCompleted);
            }
            this.InvokeAsync("navigationStepsCount", new object[] {
                        bankId,
                        loginUrlId}, this.navigationStepsCountOperationCompleted, userState);
        }
        
        private void OnnavigationStepsCountOperationCompleted(object arg) {
            if ((this.navigationStepsCountCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.navigationStepsCountCompleted(this, new navigationStepsCountCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/getLoginUrlByBankId", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getLoginUrlByBankId(int bankId) {
            object[] results = this.Invoke("getLoginUrlByBankId", new object[] {
                        bankId});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getLoginUrlByBankIdAsync(int bankId) {
            this.getLoginUrlByBankIdAsync(bankId, null);
        }
        
        /// <remarks/>
        public void getLoginUrlByBankIdAsync(int bankId, object userState) {
            if ((this.getLoginUrlByBankIdOperationCompleted == null)) {
                this.getLoginUrlByBankIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetLoginUrlByBankIdOperationCompleted);
            }
            this.InvokeAsync("getLoginUrlByBankId", new object[] {
                        bankId}, this.getLoginUrlByBankIdOperationCompleted, userState);
        }
        
        private void OngetLoginUrlByBankIdOperationCompleted(object arg) {
            if ((this.getLoginUrlByBankIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLoginUrlByBankIdCompleted(this, new getLoginUrlByBankIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/getLoginDetailsByBankId", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable getLoginDetailsByBankId(ref int bankId) {
            object[] results = this.Invoke("getLoginDetailsByBankId", new object[] {
                        bankId});
            bankId = ((int)(results[1]));
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void getLoginDetailsByBankIdAsync(int bankId) {
            this.getLoginDetailsByBankIdAsync(bankId, null);
        }
        
        /// <remarks/>
        public void getLoginDetailsByBankIdAsync(int bankId, object userState) {
            if ((this.getLoginDetailsByBankIdOperationCompleted == null)) {
                this.getLoginDetailsByBankIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetLoginDetailsByBankIdOperationCompleted);
            }
            this.InvokeAsync("getLoginDetailsByBankId", new object[] {
                        bankId}, this.getLoginDetailsByBankIdOperationCompleted, userState);
        }
        
        private void OngetLoginDetailsByBankIdOperationCompleted(object arg) {
            if ((this.getLoginDetailsByBankIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getLoginDetailsByBankIdCompleted(this, new getLoginDetailsByBankIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/getSuccessLoginUrls", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable getSuccessLoginUrls(int bankId) {
            object[] results = this.Invoke("getSuccessLoginUrls", new object[] {
                        bankId});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void getSuccessLoginUrlsAsync(int bankId) {
            this.getSuccessLoginUrlsAsync(bankId, null);
        }
        
        /// <remarks/>
        public void getSuccessLoginUrlsAsync(int bankId, object userState) {
            if ((this.getSuccessLoginUrlsOperationCompleted == null)) {
                this.getSuccessLoginUrlsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSuccessLoginUrlsOperationCompleted);
            }
            this.InvokeAsync("getSuccessLoginUrls", new object[] {
                        bankId}, this.getSuccessLoginUrlsOperationCompleted, userState);
        }
        
        private void OngetSuccessLoginUrlsOperationCompleted(object arg) {
            if ((this.getSuccessLoginUrlsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSuccessLoginUrlsCompleted(this, new getSuccessLoginUrlsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/getRowSelectParameters", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable getRowSelectParameters(int bankId, int loginUrlId) {
            object[] results = this.Invoke("getRowSelectParameters", new object[] {
                        bankId,
                        loginUrlId});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void getRowSelectParametersAsync(int bankId, int loginUrlId) {
            this.getRowSelectParametersAsync(bankId, loginUrlId, null);
        }
        
        /// <remarks/>
        public void getRowSelectParametersAsync(int bankId, int loginUrlId, object userState) {
            if ((this.getRowSelectParametersOperationCompleted == null)) {
                this.getRowSelectParametersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetRowSelectParametersOperationCompleted);
            }
            this.InvokeAsync("getRowSelectParameters", new object[] {
                        bankId,
                        loginUrlId}, this.getRowSelectParametersOperationCompleted, userState);
        }
        
        private void OngetRowSelectParametersOperationCompleted(object arg) {
            if ((this.getRowSelectParametersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getRowSelectParametersCompleted(this, new getRowSelectParametersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/navigateToDetails", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable navigateToDetails(int bankId, int loginUrlId, out int returnedRows) {
            object[] results = this.Invoke("navigateToDetails", new object[] {
                        bankId,
                        loginUrlId});
            returnedRows = ((int)(results[1]));
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void navigateToDetailsAsync(int bankId, int loginUrlId) {
            this.navigateToDetailsAsync(bankId, loginUrlId, null);
        }
        
        /// <remarks/>
        public void navigateToDetailsAsync(int bankId, int loginUrlId, object userState) {
            if ((this.navigateToDetailsOperationCompleted == null)) {
                this.navigateToDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnnavigateToDetailsOperationCompleted);
            }
            this.InvokeAsync("navigateToDetails", new object[] {
                        bankId,
                        loginUrlId}, this.navigateToDetailsOperationCompleted, userState);
        }
        
        private void OnnavigateToDetailsOperationCompleted(object arg) {
            if ((this.navigateToDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.navigateToDetailsCompleted(this, new navigateToDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/navigateToAccountNumber", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable navigateToAccountNumber(int bankId, int loginUrlId, out int returnedRows) {
            object[] results = this.Invoke("navigateToAccountNumber", new object[] {
                        bankId,
                        loginUrlId});
            returnedRows = ((int)(results[1]));
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void navigateToAccountNumberAsync(int bankId, int loginUrlId) {
            this.navigateToAccountNumberAsync(bankId, loginUrlId, null);
        }
        
        /// <remarks/>
        public void navigateToAccountNumberAsync(int bankId, int loginUrlId, object userState) {
            if ((this.navigateToAccountNumberOperationCompleted == null)) {
                this.navigateToAccountNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnnavigateToAccountNumberOperationCompleted);
            }
            this.InvokeAsync("navigateToAccountNumber", new object[] {
                        bankId,
                        loginUrlId}, this.navigateToAccountNumberOperationCompleted, userState);
        }
        
        private void OnnavigateToAccountNumberOperationCompleted(object arg) {
            if ((this.navigateToAccountNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.navigateToAccountNumberCompleted(this, new navigateToAccountNumberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/getCellPositions", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable getCellPositions(int bankId, int loginUrlId) {
            object[] results = this.Invoke("getCellPositions", new object[] {
                        bankId,
                        loginUrlId});
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void getCellPositionsAsync(int bankId, int loginUrlId) {
            this.getCellPositionsAsync(bankId, loginUrlId, null);
        }
        
        /// <remarks/>
        public void getCellPositionsAsync(int bankId, int loginUrlId, object userState) {
            if ((this.getCellPositionsOperationCompleted == null)) {
                this.getCellPositionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetCellPositionsOperationCompleted);
            }
            this.InvokeAsync("getCellPositions", new object[] {
                        bankId,
                        loginUrlId}, this.getCellPositionsOperationCompleted, userState);
        }
        
        private void OngetCellPositionsOperationCompleted(object arg) {
            if ((this.getCellPositionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getCellPositionsCompleted(this, new getCellPositionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/navigateToTransactionDetails", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable navigateToTransactionDetails(int bankId, int loginUrlId, out int returnedRows) {
            object[] results = this.Invoke("navigateToTransactionDetails", new object[] {
                        bankId,
                        loginUrlId});
            returnedRows = ((int)(results[1]));
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void navigateToTransactionDetailsAsync(int bankId, int loginUrlId) {
            this.navigateToTransactionDetailsAsync(bankId, loginUrlId, null);
        }
        
        /// <remarks/>
        public void navigateToTransactionDetailsAsync(int bankId, int loginUrlId, object userState) {
            if ((this.navigateToTransactionDetailsOperationCompleted == null)) {
                this.navigateToTransactionDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnnavigateToTransactionDetailsOperationCompleted);
            }
            this.InvokeAsync("navigateToTransactionDetails", new object[] {
                        bankId,
                        loginUrlId}, this.navigateToTransactionDetailsOperationCompleted, userState);
        }
        
        private void OnnavigateToTransactionDetailsOperationCompleted(object arg) {
            if ((this.navigateToTransactionDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.navigateToTransactionDetailsCompleted(this, new navigateToTransactionDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/getBankIdList", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getBankIdList(string rowEndCharacter) {
            object[] results = this.Invoke("getBankIdList", new object[] {
                        rowEndCharacter});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getBankIdListAsync(string rowEndCharacter) {
            this.getBankIdListAsync(rowEndCharacter, null);
        }
        
        /// <remarks/>
        public void getBankIdListAsync(string rowEndCharacter, object userState) {
            if ((this.getBankIdListOperationCompleted == null)) {
                this.getBankIdListOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetBankIdListOperationCompleted);
            }
            this.InvokeAsync("getBankIdList", new object[] {
                        rowEndCharacter}, this.getBankIdListOperationCompleted, userState);
        }
        
        private void OngetBankIdListOperationCompleted(object arg) {
            if ((this.getBankIdListCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getBankIdListCompleted(this, new getBankIdListCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/getBankIdListWide", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string getBankIdListWide() {
            object[] results = this.Invoke("getBankIdListWide", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void getBankIdListWideAsync() {
            this.getBankIdListWideAsync(null);
        }
        
        /// <remarks/>
        public void getBankIdListWideAsync(object userState) {
            if ((this.getBankIdListWideOperationCompleted == null)) {
                this.getBankIdListWideOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetBankIdListWideOperationCompleted);
            }
            this.InvokeAsync("getBankIdListWide", new object[0], this.getBankIdListWideOperationCompleted, userState);
        }
        
        private void OngetBankIdListWideOperationCompleted(object arg) {
            if ((this.getBankIdListWideCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getBankIdListWideCompleted(this, new getBankIdListWideCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/GetCurrentVersionInstallUrl", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Data.DataTable GetCurrentVersionInstallUrl() {
            object[] results = this.Invoke("GetCurrentVersionInstallUrl", new object[0]);
            return ((System.Data.DataTable)(results[0]));
        }
        
        /// <remarks/>
        public void GetCurrentVersionInstallUrlAsync() {
            this.GetCurrentVersionInstallUrlAsync(null);
        }
        
        /// <remarks/>
        public void GetCurrentVersionInstallUrlAsync(object userState) {
            if ((this.GetCurrentVersionInstallUrlOperationCompleted == null)) {
                this.GetCurrentVersionInstallUrlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCurrentVersionInstallUrlOperationCompleted);
            }
            this.InvokeAsync("GetCurrentVersionInstallUrl", new object[0], this.GetCurrentVersionInstallUrlOperationCompleted, userState);
        }
        
        private void OnGetCurrentVersionInstallUrlOperationCompleted(object arg) {
            if ((this.GetCurrentVersionInstallUrlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCurrentVersionInstallUrlCompleted(this, new GetCurrentVersionInstallUrlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/SaveLogToDB", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode SaveLogToDB(
                    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> ReturnCodeFromWB, 
                    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> NavigationStep, 
                    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> PageCounter, 
                    int BankId, 
                    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> LoginUrlId, 
                    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> daysForGet, 
                    string accountNumber, 
                    bool enableChooseAccount, 
                    string SourceMethod, 
                    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> SourceLine, 
                    string LogData, 
                    System.Guid pKey) {
            object[] results = this.Invoke("SaveLogToDB", new object[] {
                        ReturnCodeFromWB,
                        NavigationStep,
                        PageCounter,
                        BankId,
                        LoginUrlId,
                        daysForGet,
                        accountNumber,
                        enableChooseAccount,
                        SourceMethod,
                        SourceLine,
                        LogData,
                        pKey});
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        public void SaveLogToDBAsync(System.Nullable<int> ReturnCodeFromWB, System.Nullable<int> NavigationStep, System.Nullable<int> PageCounter, int BankId, System.Nullable<int> LoginUrlId, System.Nullable<int> daysForGet, string accountNumber, bool enableChooseAccount, string SourceMethod, System.Nullable<int> SourceLine, string LogData, System.Guid pKey) {
            this.SaveLogToDBAsync(ReturnCodeFromWB, NavigationStep, PageCounter, BankId, LoginUrlId, daysForGet, accountNumber, enableChooseAccount, SourceMethod, SourceLine, LogData, pKey, null);
        }
        
        /// <remarks/>
        public void SaveLogToDBAsync(System.Nullable<int> ReturnCodeFromWB, System.Nullable<int> NavigationStep, System.Nullable<int> PageCounter, int BankId, System.Nullable<int> LoginUrlId, System.Nullable<int> daysForGet, string accountNumber, bool enableChooseAccount, string SourceMethod, System.Nullable<int> SourceLine, string LogData, System.Guid pKey, object userState) {
            if ((this.SaveLogToDBOperationCompleted == null)) {
                this.SaveLogToDBOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSaveLogToDBOperationCompleted);
            }
            this.InvokeAsync("SaveLogToDB", new object[] {
                        ReturnCodeFromWB,
                        NavigationStep,
                        PageCounter,
                        BankId,
                        LoginUrlId,
                        daysForGet,
                        accountNumber,
                        enableChooseAccount,
                        SourceMethod,
                        SourceLine,
                        LogData,
                        pKey}, this.SaveLogToDBOperationCompleted, userState);
        }
        
        private void OnSaveLogToDBOperationCompleted(object arg) {
            if ((this.SaveLogToDBCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SaveLogToDBCompleted(this, new SaveLogToDBCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/GetCustomerDetailsByKey", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode GetCustomerDetailsByKey(string pKey, bool pAddAutomatically, out int RemainingActiveDays, out int Quadaza_Cust_Id, out string Description, out int Status) {
            object[] results = this.Invoke("GetCustomerDetailsByKey", new object[] {
                        pKey,
                        pAddAutomatically});
            RemainingActiveDays = ((int)(results[1]));
            Quadaza_Cust_Id = ((int)(results[2]));
            Description = ((string)(results[3]));
            Status = ((int)(results[4]));
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetCustomerDetailsByKeyAsync(string pKey, bool pAddAutomatically) {
            this.GetCustomerDetailsByKeyAsync(pKey, pAddAutomatically, null);
        }
        
        /// <remarks/>
        public void GetCustomerDetailsByKeyAsync(string pKey, bool pAddAutomatically, object userState) {
            if ((this.GetCustomerDetailsByKeyOperationCompleted == null)) {
                this.GetCustomerDetailsByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCustomerDetailsByKeyOperationCompleted);
            }
            this.InvokeAsync("GetCustomerDetailsByKey", new object[] {
                        pKey,
                        pAddAutomatically}, this.GetCustomerDetailsByKeyOperationCompleted, userState);
        }
        
        private void OnGetCustomerDetailsByKeyOperationCompleted(object arg) {
            if ((this.GetCustomerDetailsByKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCustomerDetailsByKeyCompleted(this, new GetCustomerDetailsByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/InsertCustomerToken", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode InsertCustomerToken(System.Guid key, int token) {
            object[] results = this.Invoke("InsertCustomerToken", new object[] {
                        key,
                        token});
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        public void InsertCustomerTokenAsync(System.Guid key, int token) {
            this.InsertCustomerTokenAsync(key, token, null);
        }
        
        /// <remarks/>
        public void InsertCustomerTokenAsync(System.Guid key, int token, object userState) {
            if ((this.InsertCustomerTokenOperationCompleted == null)) {
                this.InsertCustomerTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInsertCustomerTokenOperationCompleted);
            }
            this.InvokeAsync("InsertCustomerToken", new object[] {
                        key,
                        token}, this.InsertCustomerTokenOperationCompleted, userState);
        }
        
        private void OnInsertCustomerTokenOperationCompleted(object arg) {
            if ((this.InsertCustomerTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InsertCustomerTokenCompleted(this, new InsertCustomerTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/GetCustomerTokenByGuid", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode GetCustomerTokenByGuid(string pKey, out int token) {
            object[] results = this.Invoke("GetCustomerTokenByGuid", new object[] {
                        pKey});
            token = ((int)(results[1]));
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        public void GetCustomerTokenByGuidAsync(string pKey) {
            this.GetCustomerTokenByGuidAsync(pKey, null);
        }
        
        /// <remarks/>
        public void GetCustomerTokenByGuidAsync(string pKey, object userState) {
            if ((this.GetCustomerTokenByGuidOperationCompleted == null)) {
                this.GetCustomerTokenByGuidOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCustomerTokenByGuidOperationCompleted);
            }
            this.InvokeAsync("GetCustomerTokenByGuid", new object[] {
                        pKey}, this.GetCustomerTokenByGuidOperationCompleted, userState);
        }
        
        private void OnGetCustomerTokenByGuidOperationCompleted(object arg) {
            if ((this.GetCustomerTokenByGuidCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCustomerTokenByGuidCompleted(this, new GetCustomerTokenByGuidCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/UpdateCustomerLastLogin", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode UpdateCustomerLastLogin(System.Guid pKey) {
            object[] results = this.Invoke("UpdateCustomerLastLogin", new object[] {
                        pKey});
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        public void UpdateCustomerLastLoginAsync(System.Guid pKey) {
            this.UpdateCustomerLastLoginAsync(pKey, null);
        }
        
        /// <remarks/>
        public void UpdateCustomerLastLoginAsync(System.Guid pKey, object userState) {
            if ((this.UpdateCustomerLastLoginOperationCompleted == null)) {
                this.UpdateCustomerLastLoginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateCustomerLastLoginOperationCompleted);
            }
            this.InvokeAsync("UpdateCustomerLastLogin", new object[] {
                        pKey}, this.UpdateCustomerLastLoginOperationCompleted, userState);
        }
        
        private void OnUpdateCustomerLastLoginOperationCompleted(object arg) {
            if ((this.UpdateCustomerLastLoginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateCustomerLastLoginCompleted(this, new UpdateCustomerLastLoginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/MyVersion", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string MyVersion() {
            object[] results = this.Invoke("MyVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void MyVersionAsync() {
            this.MyVersionAsync(null);
        }
        
        /// <remarks/>
        public void MyVersionAsync(object userState) {
            if ((this.MyVersionOperationCompleted == null)) {
                this.MyVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnMyVersionOperationCompleted);
            }
            this.InvokeAsync("MyVersion", new object[0], this.MyVersionOperationCompleted, userState);
        }
        
        private void OnMyVersionOperationCompleted(object arg) {
            if ((this.MyVersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.MyVersionCompleted(this, new MyVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/CustomLog", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode CustomLog(int pBankId, int pLoginUrlId, int pNavigateId, int pRestartCounter, int pPageCounter, string pSourceMethod, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] System.Nullable<int> pSourceLine, string pWebBrowserData, string pURL, System.Guid pKey) {
            object[] results = this.Invoke("CustomLog", new object[] {
                        pBankId,
                        pLoginUrlId,
                        pNavigateId,
                        pRestartCounter,
                        pPageCounter,
                        pSourceMethod,
                        pSourceLine,
                        pWebBrowserData,
                        pURL,
                        pKey});
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        public void CustomLogAsync(int pBankId, int pLoginUrlId, int pNavigateId, int pRestartCounter, int pPageCounter, string pSourceMethod, System.Nullable<int> pSourceLine, string pWebBrowserData, string pURL, System.Guid pKey) {
            this.CustomLogAsync(pBankId, pLoginUrlId, pNavigateId, pRestartCounter, pPageCounter, pSourceMethod, pSourceLine, pWebBrowserData, pURL, pKey, null);
        }
        
        /// <remarks/>
        public void CustomLogAsync(int pBankId, int pLoginUrlId, int pNavigateId, int pRestartCounter, int pPageCounter, string pSourceMethod, System.Nullable<int> pSourceLine, string pWebBrowserData, string pURL, System.Guid pKey, object userState) {
            if ((this.CustomLogOperationCompleted == null)) {
                this.CustomLogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCustomLogOperationCompleted);
            }
            this.InvokeAsync("CustomLog", new object[] {
                        pBankId,
                        pLoginUrlId,
                        pNavigateId,
                        pRestartCounter,
                        pPageCounter,
                        pSourceMethod,
                        pSourceLine,
                        pWebBrowserData,
                        pURL,
                        pKey}, this.CustomLogOperationCompleted, userState);
        }
        
        private void OnCustomLogOperationCompleted(object arg) {
            if ((this.CustomLogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CustomLogCompleted(this, new CustomLogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://bank.quadaza.co.il/ClientActivityLog", RequestNamespace="http://bank.quadaza.co.il/", ResponseNamespace="http://bank.quadaza.co.il/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ReturnCode ClientActivityLog(int pBankId, int pLoginUrlId, int pDaysForStartDate, int pDaysForEndDate, bool pIsCreditCard, bool pEnableChooseAccount, string pCurrencyCode, int pDaysToExpiration, int pRestartCounter, long pTimeToComplete, string pIEVersion, string pOSPlatformVersionSP, bool pIs64BitOperatingSystem, int pTransactionsGot, System.Guid pKey) {
            object[] results = this.Invoke("ClientActivityLog", new object[] {
                        pBankId,
                        pLoginUrlId,
                        pDaysForStartDate,
                        pDaysForEndDate,
                        pIsCreditCard,
                        pEnableChooseAccount,
                        pCurrencyCode,
                        pDaysToExpiration,
                        pRestartCounter,
                        pTimeToComplete,
                        pIEVersion,
                        pOSPlatformVersionSP,
                        pIs64BitOperatingSystem,
                        pTransactionsGot,
                        pKey});
            return ((ReturnCode)(results[0]));
        }
        
        /// <remarks/>
        public void ClientActivityLogAsync(int pBankId, int pLoginUrlId, int pDaysForStartDate, int pDaysForEndDate, bool pIsCreditCard, bool pEnableChooseAccount, string pCurrencyCode, int pDaysToExpiration, int pRestartCounter, long pTimeToComplete, string pIEVersion, string pOSPlatformVersionSP, bool pIs64BitOperatingSystem, int pTransactionsGot, System.Guid pKey) {
            this.ClientActivityLogAsync(pBankId, pLoginUrlId, pDaysForStartDate, pDaysForEndDate, pIsCreditCard, pEnableChooseAccount, pCurrencyCode, pDaysToExpiration, pRestartCounter, pTimeToComplete, pIEVersion, pOSPlatformVersionSP, pIs64BitOperatingSystem, pTransactionsGot, pKey, null);
        }
        
        /// <remarks/>
        public void ClientActivityLogAsync(int pBankId, int pLoginUrlId, int pDaysForStartDate, int pDaysForEndDate, bool pIsCreditCard, bool pEnableChooseAccount, string pCurrencyCode, int pDaysToExpiration, int pRestartCounter, long pTimeToComplete, string pIEVersion, string pOSPlatformVersionSP, bool pIs64BitOperatingSystem, int pTransactionsGot, System.Guid pKey, object userState) {
            if ((this.ClientActivityLogOperationCompleted == null)) {
                this.ClientActivityLogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnClientActivityLogOperationCompleted);
            }
            this.InvokeAsync("ClientActivityLog", new object[] {
                        pBankId,
                        pLoginUrlId,
                        pDaysForStartDate,
                        pDaysForEndDate,
                        pIsCreditCard,
                        pEnableChooseAccount,
                        pCurrencyCode,
                        pDaysToExpiration,
                        pRestartCounter,
                        pTimeToComplete,
                        pIEVersion,
                        pOSPlatformVersionSP,
                        pIs64BitOperatingSystem,
                        pTransactionsGot,
                        pKey}, this.ClientActivityLogOperationCompleted, userState);
        }
        
        private void OnClientActivityLogOperationCompleted(object arg) {
            if ((this.ClientActivityLogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ClientActivityLogCompleted(this, new ClientActivityLogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
