/*
 * Declares the members a hosting window must provide, such as step counter, visibility, window
 * state, initialization and log sending, so code can drive it without its concrete form type.
 */
namespace DorraLix
{
    public interface FormsInterface
    {
        int NavigationStep { get; set; }
        bool Initialized { get; } 
        bool ShowWB { get; }
        string Text { get; }
        string Name { get; }
        string ProductVersion { get; } 
        System.Windows.Forms.FormWindowState WindowState { get; set; }
        System.Drawing.Size Size { get; set; }

        bool HideWB();
        void Activate();
        void InitializeProcess();
        void SendLogToQuadaza(int skip);
    }
}
