using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml.Serialization;
namespace DorraLix
{
    /// <summary>
    /// Failure, Cancelled and Success keep ReturnCode's numbers; FlagFound adds 2.
    /// </summary>
    public enum CheckRowReturnCode
    {
        Failure = -1,
        Cancelled = 0,

        Success = 1,
        FlagFound = 2,
    }

    /// <summary>
    /// Trace sits below every threshold the Logger accepts, so it reaches tempLog.txt only.
    /// </summary>
    public enum LoggingEventLevel
    {
        Trace = -1,
        None = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        ConfidentialError = 6,
        OverrideAsInformation = 9,
        OverrideAsWarning = 10
    }
}
