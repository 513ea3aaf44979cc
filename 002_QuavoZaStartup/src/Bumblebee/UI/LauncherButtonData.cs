namespace QuavoZa.Startup.Bumblebee.UI
{
    /// <summary>
    /// One choice on a select page: the button's caption and description, the id it stands for,
    /// and whether it is the default.
    /// </summary>
    public class LauncherButtonData
    {
        public string Caption { get; set; }
        public string Description { get; set; }
        public string ID { get; set; }
        public bool IsChecked { get; set; }
    }
}
