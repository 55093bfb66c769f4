namespace WITSynchronizer
{
    using System;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Starts the application.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the main form; an exception that no code catches on the UI thread is shown in the
        /// exception form, and the program goes on.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.ThreadException += new ThreadExceptionEventHandler(Program.Application_ThreadException);
            Application.Run(new MainForm());
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            MainForm.ShowExceptionForm(e.Exception);
        }
    }
}
