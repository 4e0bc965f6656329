/*
 * Walks the upgrade wizard page by page as a user would, against the four inverters of
 * InvertersFixture, which xUnit creates once for the class and shares between its tests. Buttons
 * are found by caption and other controls by name, and link clicks are raised through reflection.
 * PumpUntil runs the message loop so that work posted from background threads reaches the form.
 * The scan, update and result pages are checked through their list views and labels, and each test
 * ends by closing the wizard.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QA_App;
using Xunit;

namespace QA.Tests
{
    /// <summary>
    /// Four inverters in the configured range: two with images, one on a major version with
    /// none, and one the user leaves unchecked.
    /// </summary>
    public class InvertersFixture : Inverters
    {
        public InvertersFixture()
            : base("127.0.0.2 PVM-3000 SN10002 1.0", "127.0.0.3 PVM-5000 SN10003 3.1",
                "127.0.0.4 PVM-3000 SN10004 5.0", "127.0.0.5 PVM-5000 SN10005 2.0")
        {
        }
    }

    public class WizardTests : IClassFixture<InvertersFixture>
    {
        /// <summary>
        /// Searches all descendants by name and throws unless exactly one control matches and it is
        /// of type T.
        /// </summary>
        private static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Searches depth first and returns the first button whose text matches, or null; wizard
        /// buttons are found by caption rather than by name.
        /// </summary>
        private static Button WizardButton(Control root, string text)
        {
            foreach (Control control in root.Controls)
            {
                Button button = control as Button;
                if (button != null && button.Text == text)
                {
                    return button;
                }
                button = WizardButton(control, text);
                if (button != null)
                {
                    return button;
                }
            }
            return null;
        }

        /// <summary>
        /// OnLinkClicked is protected, so reflection calls it to raise LinkClicked as a click
        /// would, passing a null link.
        /// </summary>
        private static void ClickLink(Control root, string name)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Find<LinkLabel>(root, name), new object[] { new LinkLabelLinkClickedEventArgs(null) });
        }

        /// <summary>
        /// Pumps pending messages every 20 ms until done returns true, and fails the test once
        /// nSeconds have passed.
        /// </summary>
        private static void PumpUntil(Func<bool> done, int nSeconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < nSeconds, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static string[] Row(ListViewItem item)
        {
            return item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }

        [Fact]
        public void WizardOpensScansWithoutRepeatsShowsAboutAndCancels()
        {
            UpgradeWizard wizard = new UpgradeWizard();
            wizard.Show();
            Assert.True(Find<Gui.Wizard.InfoPage>(wizard, "infoPage1").Visible);
            Assert.False(WizardButton(wizard, "< Back").Enabled);

            WizardButton(wizard, "Next >").PerformClick();
            ListView inverters = Find<ListView>(wizard, "inverterListView");
            // A rescan must not add the same inverters again, so the count stays at four.
            ClickLink(wizard, "reScanLabel");
            // Runs whatever the scans left posted to this thread.
            Application.DoEvents();
            Assert.Equal(4, inverters.Items.Count);
            Assert.Equal("Found 4 inverters on this network", Find<Label>(wizard, "lblInverterCount").Text);

            bool bAboutShown = false;
            // ClickLink returns only after the About box closes, which stopping the timer
            // afterwards relies on. The timer ticks while that box is open, records its caption
            // and closes it.
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f is AboutWizard).ToList())
                {
                    bAboutShown = form.Text == "About";
                    form.Close();
                }
            };
            closer.Start();
            ClickLink(wizard, "linkAbout");
            closer.Stop();
            Assert.True(bAboutShown);

            WizardButton(wizard, "< Back").PerformClick();
            Assert.True(Find<Gui.Wizard.InfoPage>(wizard, "infoPage1").Visible);
            WizardButton(wizard, "Cancel").PerformClick();
            Assert.True(wizard.IsDisposed);
        }

        [Fact]
        public void WizardFlashesCheckedInvertersRetriesFailuresAndListsTheUpdated()
        {
            UpgradeWizard wizard = new UpgradeWizard();
            wizard.Show();
            WizardButton(wizard, "Next >").PerformClick();
            ListView inverters = Find<ListView>(wizard, "inverterListView");
            Assert.Equal(new[] { "PVM-5000", "SN10003", "127.0.0.3", "3.1" },
                Row(inverters.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "127.0.0.3")));
            Assert.True(inverters.Items.Cast<ListViewItem>().All(i => i.Checked));
            inverters.Items.Cast<ListViewItem>().Single(i => i.SubItems[2].Text == "127.0.0.5").Checked = false;

            WizardButton(wizard, "Next >").PerformClick();
            ListView updates = Find<ListView>(wizard, "updateView");
            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3", "127.0.0.4" }, updates.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t));
            // Every row starts as Pending before the update is started.
            Assert.True(updates.Items.Cast<ListViewItem>().All(i => i.SubItems[4].Text == "Pending"));

            Find<Button>(wizard, "btnUpdate").PerformClick();
            Button next = WizardButton(wizard, "Next >");
            // Next becomes enabled once flashing has finished, so the test pumps messages until
            // then.
            PumpUntil(() => next.Enabled, 60);
            Assert.Equal("Flashing complete. 2 Successful, 1 Failed", Find<Label>(wizard, "lblFlashResults").Text);
            ListViewItem updated = updates.Items.Cast<ListViewItem>().Single(i => i.Text == "127.0.0.2");
            // At 100% the progress column shows twenty bars.
            Assert.Equal(new[] { "127.0.0.2", "1.0", "1.9", "||||||||||||||||||||", "Flash Successful" }, Row(updated));
            Assert.Equal("No firmware image for this version", updates.Items.Cast<ListViewItem>().Single(i => i.Text == "127.0.0.4").SubItems[4].Text);

            next.PerformClick();
            ListView results = Find<ListView>(wizard, "successView");
            PumpUntil(() => next.Enabled && results.Items.Count == 2, 30);
            // The results page lists the two updated inverters with their new versions: 1.0 became
            // 1.9, and 3.1 became 4.2.
            Assert.Equal(new[] { "1.9", "4.2" }, results.Items.Cast<ListViewItem>().Select(i => i.SubItems[3].Text).OrderBy(t => t));

            next.PerformClick();
            // On the last page the Next button turns into Finish, and clicking it disposes the
            // wizard.
            Assert.Equal("Finish", next.Text);
            next.PerformClick();
            Assert.True(wizard.IsDisposed);
        }

        [Fact]
        public void UpdateWithNoInverterCheckedCompletesWithNothingFlashed()
        {
            UpgradeWizard wizard = new UpgradeWizard();
            wizard.Show();
            WizardButton(wizard, "Next >").PerformClick();
            foreach (ListViewItem item in Find<ListView>(wizard, "inverterListView").Items)
            {
                item.Checked = false;
            }
            WizardButton(wizard, "Next >").PerformClick();
            Find<Button>(wizard, "btnUpdate").PerformClick();
            Button next = WizardButton(wizard, "Next >");
            // With nothing checked there is nothing to flash, so Next is expected back within 10
            // seconds and both counts are zero.
            PumpUntil(() => next.Enabled, 10);
            Assert.Equal("Flashing complete. 0 Successful, 0 Failed", Find<Label>(wizard, "lblFlashResults").Text);
            wizard.Close();
        }
    }
}
