using System;
using System.Linq;
using System.Windows.Forms;

// WinForms under Mono takes one UI thread, and the launcher keeps some state in statics.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuavoZa.Tests
{
    /// <summary>
    /// Acts on a window of type T once it is open, from a timer on the calling thread, so that a
    /// test can drive a modal dialog that the code under test shows.
    /// </summary>
    public static class UiDriver
    {
        public static void WhenOpen<T>(Func<T, bool> act) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (form != null && act(form))
                {
                    timer.Stop();
                }
            };
            timer.Start();
        }

        public static TControl Find<TControl>(Control parent) where TControl : Control
        {
            return parent.Controls.OfType<TControl>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<TControl>).FirstOrDefault(x => x != null);
        }
    }
}
