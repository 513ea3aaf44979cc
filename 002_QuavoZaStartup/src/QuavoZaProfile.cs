/*
 * Holds the shared accent color (RGB 198, 217, 45) that the progress panel uses, and the
 * application icon from resources.
 */
namespace QuavoZa.Startup
{
    public static class ColorConstants
    {
        public static System.Drawing.Color QuavoZaColor = System.Drawing.Color.FromArgb(198, 217, 45);
    }

    public static class QuavoZaProfile
    {
        public static readonly System.Drawing.Icon Icon = QuavoZaProfileResource.QuavoZa2016b;
    }
}
