namespace memdb.controls.Properties
{
    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("memdb.controls.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap button_background
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("button_background"); }
        }

        internal static System.Drawing.Bitmap button_background_highlight
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("button_background_highlight"); }
        }
    }
}
