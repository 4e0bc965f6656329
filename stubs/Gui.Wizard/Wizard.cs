// Stand-in for the Gui.Wizard control library, which no package registry serves: only the
// members that UpgradeWizard uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// Shows one of its Pages at a time above a bar with Back, Next and Cancel buttons.
    /// </summary>
    public class Wizard : UserControl
    {
        private readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
        private readonly Button btnBack = new Button();
        private readonly Button btnNext = new Button();
        private readonly Button btnCancel = new Button();
        private int currentIndex = -1;

        public Wizard()
        {
            Pages = new List<WizardPage>();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 48;
            // Laid out from the right: Cancel, then Next, then Back.
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            buttonPanel.Padding = new Padding(0, 10, 8, 0);
            AddButton(btnCancel, "Cancel", (s, e) => FindForm().Close());
            AddButton(btnNext, "Next >", (s, e) => Next());
            AddButton(btnBack, "< Back", (s, e) => Back());
            Controls.Add(buttonPanel);
        }

        public List<WizardPage> Pages { get; private set; }

        public bool NextEnabled
        {
            get { return btnNext.Enabled; }
            set { btnNext.Enabled = value; }
        }

        public bool BackEnabled
        {
            get { return btnBack.Enabled; }
            set { btnBack.Enabled = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (currentIndex < 0 && Pages.Count > 0)
            {
                ShowPage(0);
                Pages[0].RaiseShowFromNext();
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Docking is laid out from the back, so the button bar goes there to keep the pages
            // (docked to fill) above it.
            buttonPanel.SendToBack();
        }

        private void AddButton(Button button, string text, EventHandler click)
        {
            button.Text = text;
            button.Size = new Size(75, 23);
            button.Click += click;
            buttonPanel.Controls.Add(button);
        }

        private void ShowPage(int index)
        {
            currentIndex = index;
            foreach (WizardPage page in Pages)
            {
                page.Visible = page == Pages[index];
            }
            BackEnabled = index > 0;
            NextEnabled = true;
            btnNext.Text = Pages[index].IsFinishPage ? "Finish" : "Next >";
        }

        private void Next()
        {
            WizardPage page = Pages[currentIndex];
            if (page.IsFinishPage)
            {
                FindForm().Close();
                return;
            }
            page.RaiseCloseFromNext();
            ShowPage(currentIndex + 1);
            Pages[currentIndex].RaiseShowFromNext();
        }

        private void Back()
        {
            Pages[currentIndex].RaiseCloseFromBack();
            ShowPage(currentIndex - 1);
        }
    }
}
