// Stand-in for the Gui.Wizard control library, which no package registry serves.
using System;
using System.Windows.Forms;

namespace Gui.Wizard
{
    public delegate void PageEventHandler(object sender, EventArgs e);

    /// <summary>
    /// One page of a Wizard; the Wizard raises its events as the user moves between pages.
    /// </summary>
    public class WizardPage : Panel
    {
        public bool IsFinishPage { get; set; }

        public event EventHandler ShowFromNext;
        public event PageEventHandler CloseFromNext;
        public event PageEventHandler CloseFromBack;

        internal void RaiseShowFromNext()
        {
            ShowFromNext?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseCloseFromNext()
        {
            CloseFromNext?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseCloseFromBack()
        {
            CloseFromBack?.Invoke(this, EventArgs.Empty);
        }
    }
}
