using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
namespace DorraLix.QuadazaBankPagesWebService
{
    [GeneratedCodeAttribute("System.Xml", "4.7.2053.0")]
    [SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://bank.quadaza.co.il/")]
    public enum ReturnCode
    {

        /// <remarks/>
        Failure,

        /// <remarks/>
        Cancelled,

        /// <remarks/>
        Success,
    }
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void getLoginUrlByBankIdCompletedEventHandler(object sender, getLoginUrlByBankIdCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void getBankIdListCompletedEventHandler(object sender, getBankIdListCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void getBankIdListWideCompletedEventHandler(object sender, getBankIdListWideCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void navigationStepsCountCompletedEventHandler(object sender, navigationStepsCountCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void getSuccessLoginUrlsCompletedEventHandler(object sender, getSuccessLoginUrlsCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void getLoginDetailsByBankIdCompletedEventHandler(object sender, getLoginDetailsByBankIdCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void getRowSelectParametersCompletedEventHandler(object sender, getRowSelectParametersCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void getCellPositionsCompletedEventHandler(object sender, getCellPositionsCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void SaveLogToDBCompletedEventHandler(object sender, SaveLogToDBCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void GetCustomerDetailsByKeyCompletedEventHandler(object sender, GetCustomerDetailsByKeyCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void UpdateCustomerLastLoginCompletedEventHandler(object sender, UpdateCustomerLastLoginCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void ClientActivityLogCompletedEventHandler(object sender, ClientActivityLogCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void CustomLogCompletedEventHandler(object sender, CustomLogCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void GetCustomerTokenByGuidCompletedEventHandler(object sender, GetCustomerTokenByGuidCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void InsertCustomerTokenCompletedEventHandler(object sender, InsertCustomerTokenCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void navigateToAccountNumberCompletedEventHandler(object sender, navigateToAccountNumberCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void navigateToTransactionDetailsCompletedEventHandler(object sender, navigateToTransactionDetailsCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void GetCurrentVersionInstallUrlCompletedEventHandler(object sender, GetCurrentVersionInstallUrlCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void navigateToDetailsCompletedEventHandler(object sender, navigateToDetailsCompletedEventArgs e);
    [GeneratedCodeAttribute("System.Web.Services", "4.7.2053.0")]
    public delegate void MyVersionCompletedEventHandler(object sender, MyVersionCompletedEventArgs e);
}
