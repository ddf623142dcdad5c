extern alias swf;

using System;
using System.Data;
using System.IO;
using System.Web.Services.Protocols;
using DorraLix.QuadazaBankPagesWebService;
using Xunit;
using ServiceReturnCode = DorraLix.QuadazaBankPagesWebService.ReturnCode;

namespace DorraLix.Tests
{
    /// <summary>
    /// The project's BankPagesService proxy against the running stand-in server (stubs/BankPagesServer).
    /// </summary>
    public class ServiceTests
    {
        private readonly BankPagesService _Service = new BankPagesService();

        [Fact]
        public void StepTablesComeWithTheirCountAndColumnTypes()
        {
            int returnedRows;
            DataTable steps = _Service.navigateToDetails(1, 1, out returnedRows);
            Assert.True(returnedRows > 0);
            Assert.Equal(returnedRows, steps.Rows.Count);
            Assert.Equal(returnedRows, _Service.navigationStepsCount(1, 1));
            Assert.Equal(typeof(int), steps.Columns["action_type"].DataType);
            Assert.Equal(typeof(int), steps.Columns["next_action"].DataType);
            Assert.Equal(typeof(bool), steps.Columns["Action_Is_Logout"].DataType);
            for (int i = 0; i < steps.Rows.Count; i++)
                Assert.Equal(i, (int)steps.Rows[i]["Navigate_Id"]);

            DataTable cells = _Service.getCellPositions(1, 1);
            Assert.Equal(typeof(bool), cells.Columns["Navigation_Specified"].DataType);
            Assert.Equal(typeof(int), cells.Columns["Cell_position"].DataType);
            Assert.Equal(typeof(int), _Service.getRowSelectParameters(1, 1).Columns["Defines_a_Data_Row"].DataType);

            // An unknown bank gets an empty answer, not an error.
            Assert.Equal(0, _Service.navigateToDetails(99, 1, out returnedRows).Rows.Count);
            Assert.Equal(0, returnedRows);
        }

        [Fact]
        public void BankListEndsEveryRowWithTheCallersRowEnd()
        {
            string list = _Service.getBankIdList("\r\n");
            string[] rows = list.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            Assert.True(rows.Length > 1);
            Assert.Equal("", rows[rows.Length - 1]);
            Assert.StartsWith("1\t", rows[0]);
            Assert.Equal(2, rows[0].Split('\t').Length);
            Assert.Equal("", _Service.getLoginUrlByBankId(99));
        }

        [Fact]
        public void RenewShowsATokenThatTheServiceThenKeeps()
        {
            string oldDirectory = Environment.CurrentDirectory;
            string directory = Path.Combine(Path.GetTempPath(), "DorraLix.ServiceTests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            Environment.CurrentDirectory = directory;
            try
            {
                Guid key = Guid.NewGuid();
                int token;
                Assert.Equal(ServiceReturnCode.Cancelled, _Service.GetCustomerTokenByGuid(key.ToString(), out token));

                using (FormActivation form = new FormActivation(5, 0, key, "", 1, new Logger(LoggingEventLevel.Information), _Service))
                {
                    form.Show();
                    ((swf::System.Windows.Forms.Button)form.Controls.Find("btnRenew", true)[0]).PerformClick();
                    string shown = form.Controls.Find("txtToken", true)[0].Text;
                    Assert.Matches("^[0-9]{3}-[0-9]{3}$", shown);

                    Assert.Equal(ServiceReturnCode.Success, _Service.GetCustomerTokenByGuid(key.ToString(), out token));
                    Assert.Equal(shown, token.ToString("###-###"));
                }
            }
            finally
            {
                Environment.CurrentDirectory = oldDirectory;
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void LicenceServerRefusesEveryKey()
        {
            foreach (string key in new string[] { Guid.NewGuid().ToString(), "", "any key" })
            {
                int days, customerId, status;
                string description;
                Assert.Equal(ServiceReturnCode.Success, _Service.GetCustomerDetailsByKey(key, true, out days, out customerId, out description, out status));
                Assert.Equal(0, status);
                Assert.Equal(0, days);
                Assert.Equal(0, customerId);
            }
        }

        [Fact]
        public void ABadArgumentComesBackAsSoapException()
        {
            int token;
            Assert.Throws<SoapException>(() => _Service.GetCustomerTokenByGuid("not a key", out token));
        }
    }
}
