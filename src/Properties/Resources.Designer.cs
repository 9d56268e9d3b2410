namespace PelroLia.Properties
{
    /// <summary>
    /// Images of Resources.resx, read through one ResourceManager.
    /// </summary>
    internal class Resources
    {
        static global::System.Resources.ResourceManager _resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                    _resourceManager = new global::System.Resources.ResourceManager("PelroLia.Properties.Resources", typeof(Resources).Assembly);
                return _resourceManager;
            }
        }

        internal static global::System.Drawing.Bitmap sync_alt => (global::System.Drawing.Bitmap)ResourceManager.GetObject("sync_alt");

        internal static global::System.Drawing.Bitmap sync_alt_large => (global::System.Drawing.Bitmap)ResourceManager.GetObject("sync_alt_large");

        internal static global::System.Drawing.Bitmap folder_open => (global::System.Drawing.Bitmap)ResourceManager.GetObject("folder_open");

        internal static global::System.Drawing.Bitmap folder_open_large => (global::System.Drawing.Bitmap)ResourceManager.GetObject("folder_open_large");

        internal static global::System.Drawing.Bitmap eye => (global::System.Drawing.Bitmap)ResourceManager.GetObject("eye");

        internal static global::System.Drawing.Bitmap eye_large => (global::System.Drawing.Bitmap)ResourceManager.GetObject("eye_large");
    }
}
