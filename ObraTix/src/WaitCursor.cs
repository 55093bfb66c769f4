/*
 * Shows the wait cursor while an instance lives, and Dispose puts back the cursor that was current
 * when it was created.
 */
using System;
using System.Windows.Forms;

namespace ObraTix
{
    public class WaitCursor : IDisposable
    {
        private Cursor previous;

        public WaitCursor()
        {
            previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Cursor.Current = previous;
        }

        #endregion
    }
}
