namespace MagnuM.Helpers
{
    /// <summary>
    /// Names of App.xaml resources, for StyleManager.GetAppResource.
    /// </summary>
    public static class Theme
    {
        public enum Colors
        {
            dark,
            darktwo,
            cloudyBlue
        }

        public enum Sizes
        {
            FontSize_15
        }
    }
}
