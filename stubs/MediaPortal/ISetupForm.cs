// Stand-in for MediaPortal: what a plug-in tells the host and its configuration about itself.
namespace MediaPortal.GUI.Library
{
    public interface ISetupForm
    {
        string PluginName();
        string Description();
        string Author();
        /// <summary>
        /// Shows the plug-in's settings dialog.
        /// </summary>
        void ShowPlugin();
        bool CanEnable();
        /// <summary>
        /// The window that the home button opens.
        /// </summary>
        int GetWindowId();
        bool DefaultEnabled();
        bool HasSetup();
        bool GetHome(out string strButtonText, out string strButtonImage, out string strButtonImageFocus, out string strPictureImage);
    }
}
