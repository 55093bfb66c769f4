/*
 * Starts the real program through its entry point on the test thread. WinForms timers ticking
 * inside its message loop make a paint handler throw, read the text shown in
 * UnhandledExceptionForm and close that form. The test then checks that the main window is still
 * open.
 */
namespace WITSynchronizer.Tests
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;

    public class ProgramTests
    {
        [Fact]
        public void AnErrorOnTheUIThreadIsShownInTheExceptionFormAndTheProgramGoesOn()
        {
            string shown = null;
            bool mainOpenAfterwards = false;
            // Closes every open form after twenty seconds, so the run ends even if the dialog
            // never appears.
            Timer watchdog = new Timer { Interval = 20000 };
            watchdog.Tick += (s, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(f => f.Close());
            Timer raise = new Timer { Interval = 200 };
            raise.Tick += (s, e) =>
            {
                // Disposed first, so this tick runs only once.
                raise.Dispose();
                MainForm main = Application.OpenForms.OfType<MainForm>().Single();
                Ui.WhenOpen<UnhandledExceptionForm>(f =>
                {
                    shown = Ui.Find<TextBox>(f, "ExceptionText").Text;
                    f.Close();
                    Timer after = new Timer { Interval = 200 };
                    after.Tick += (s2, e2) =>
                    {
                        after.Dispose();
                        mainOpenAfterwards = Application.OpenForms.OfType<MainForm>().Any();
                        main.Close();
                    };
                    after.Start();
                });

                // A window message, as a click is, so the error goes through the program's message loop.
                PaintEventHandler fail = null;
                fail = (s2, e2) =>
                {
                    // The handler removes itself before throwing, so the repaint after the dialog
                    // closes does not fail again.
                    main.Paint -= fail;
                    throw new InvalidOperationException("The synchronization failed");
                };
                main.Paint += fail;
                main.Invalidate();
            };
            watchdog.Start();
            raise.Start();

            typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            watchdog.Dispose();

            Assert.Contains("InvalidOperationException: The synchronization failed", shown);
            Assert.True(mainOpenAfterwards);
        }
    }
}
