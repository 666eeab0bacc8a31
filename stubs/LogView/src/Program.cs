// Stand-in for logview.exe, the product's log viewer, a separate program: the BCWipe GUI starts it
// (through cmd /c, with no console) with a log file's path as its argument. It shows that file's
// text in a plain read-only window, or says that the file does not exist.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LogView
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : "";
            string text = File.Exists(path) ? null : $"The log file \"{path}\" does not exist.";
            if (text == null)
                try
                {
                    // Shared, since the service may be appending to the log while it is read.
                    using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                        text = reader.ReadToEnd();
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    text = $"The log file \"{path}\" cannot be read: {e.Message}";
                }
            Application.EnableVisualStyles();
            var box = new TextBox { Text = text, Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9) };
            var form = new Form { Text = path + " - Log", Width = 900, Height = 600, StartPosition = FormStartPosition.CenterScreen };
            form.Controls.Add(box);
            // The latest run is at the end of the file.
            form.Shown += (sender, e) => { box.Select(box.TextLength, 0); box.ScrollToCaret(); };
            Application.Run(form);
        }
    }
}
