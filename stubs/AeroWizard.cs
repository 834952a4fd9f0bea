// Stand-in for the AeroWizard library (WizardControl, WizardPage and their event arguments): a
// plain wizard with a title, one page shown at a time and Back / Next (Finish) / Cancel buttons.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AeroWizard
{
    public class WizardPageInitEventArgs : EventArgs
    {
        public WizardPage Page { get; private set; }
        public WizardPage PreviousPage { get; private set; }
        public WizardPageInitEventArgs(WizardPage page, WizardPage previous) { Page = page; PreviousPage = previous; }
    }

    public class WizardPageConfirmEventArgs : CancelEventArgs
    {
        public WizardPage Page { get; private set; }
        public WizardPageConfirmEventArgs(WizardPage page) { Page = page; }
    }

    public class WizardPage : Panel
    {
        public bool AllowBack { get; set; } = true;
        public bool AllowCancel { get; set; } = true;
        public bool ShowCancel { get; set; } = true;
        public bool IsFinishPage { get; set; }
        public WizardPage NextPage { get; set; }

        public event EventHandler<WizardPageInitEventArgs> Initialize;
        public event EventHandler<WizardPageConfirmEventArgs> Commit;
        public event EventHandler<WizardPageConfirmEventArgs> Rollback;

        public WizardPage() { Dock = DockStyle.Fill; Visible = false; }

        internal void OnInitialize(WizardPage previous) { Initialize?.Invoke(this, new WizardPageInitEventArgs(this, previous)); }

        internal bool OnCommit()
        {
            var e = new WizardPageConfirmEventArgs(this);
            Commit?.Invoke(this, e);
            return !e.Cancel;
        }

        internal void OnRollback() { Rollback?.Invoke(this, new WizardPageConfirmEventArgs(this)); }
    }

    public class WizardPageCollection : Collection<WizardPage>
    {
        readonly WizardControl owner;
        internal WizardPageCollection(WizardControl owner) { this.owner = owner; }

        protected override void InsertItem(int index, WizardPage page)
        {
            base.InsertItem(index, page);
            owner.pageArea.Controls.Add(page);
        }
    }

    public class WizardControl : UserControl, ISupportInitialize
    {
        internal readonly Panel pageArea = new Panel { Dock = DockStyle.Fill };
        readonly Label labelTitle = new Label { Dock = DockStyle.Top, Height = 32, Font = new Font(SystemFonts.DefaultFont.FontFamily, 11F), TextAlign = ContentAlignment.MiddleLeft, ImageAlign = ContentAlignment.MiddleLeft, Padding = new Padding(24, 0, 0, 0) };
        readonly Label labelPage = new Label { Dock = DockStyle.Top, Height = 36, Font = new Font(SystemFonts.DefaultFont.FontFamily, 12F), ForeColor = Color.MidnightBlue, Padding = new Padding(16, 8, 0, 0) };
        readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(8) };
        readonly Button buttonCancel = new Button { Text = "Cancel" };
        readonly Button buttonNext = new Button { Text = "&Next", Width = 90 };
        readonly Button buttonBack = new Button { Text = "< &Back" };
        readonly Stack<WizardPage> history = new Stack<WizardPage>();
        Icon titleIcon;
        bool shield;

        public WizardPageCollection Pages { get; private set; }
        public WizardPage SelectedPage { get; private set; }

        public string Title { get { return labelTitle.Text; } set { labelTitle.Text = value; } }

        public Icon TitleIcon
        {
            get { return titleIcon; }
            set { titleIcon = value; labelTitle.Image = value == null ? null : value.ToBitmap(); }
        }

        /// <summary>The elevation mark on Next, shown as a note in the button's text.</summary>
        public bool NextButtonShieldEnabled
        {
            get { return shield; }
            set { shield = value; UpdateButtons(); }
        }

        public WizardControl()
        {
            Pages = new WizardPageCollection(this);
            buttons.Controls.AddRange(new Control[] { buttonCancel, buttonNext, buttonBack });
            Controls.Add(pageArea);
            Controls.Add(labelPage);
            Controls.Add(labelTitle);
            Controls.Add(buttons);
            buttonNext.Click += (s, e) => Next();
            buttonBack.Click += (s, e) => Back();
            buttonCancel.Click += (s, e) => Cancel();
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (SelectedPage == null && Pages.Count > 0)
                ShowPage(Pages[0], null);
        }

        /// <summary>Commits the page shown (unless skipCommit) and moves to the given page.</summary>
        public void NextPage(WizardPage page, bool skipCommit)
        {
            if (SelectedPage != null && !skipCommit && !SelectedPage.OnCommit())
                return;
            if (SelectedPage != null)
                history.Push(SelectedPage);
            ShowPage(page, SelectedPage);
        }

        /// <summary>Next, or Finish on the finish page: commits the page first.</summary>
        public void Next()
        {
            var page = SelectedPage;
            if (page == null || !page.OnCommit())
                return;
            if (page.IsFinishPage)
            {
                Close(DialogResult.OK);
                return;
            }
            var next = page.NextPage ?? (Pages.IndexOf(page) + 1 < Pages.Count ? Pages[Pages.IndexOf(page) + 1] : null);
            if (next == null || next == page)
                return;
            history.Push(page);
            ShowPage(next, page);
        }

        public void Back()
        {
            if (SelectedPage == null || !SelectedPage.AllowBack || history.Count == 0)
                return;
            var page = SelectedPage;
            page.OnRollback();
            ShowPage(history.Pop(), page);
        }

        public void Cancel()
        {
            if (SelectedPage == null || SelectedPage.AllowCancel)
                Close(DialogResult.Cancel);
        }

        void Close(DialogResult result)
        {
            var form = FindForm();
            if (form != null)
            {
                form.DialogResult = result;
                form.Close();
            }
        }

        void ShowPage(WizardPage page, WizardPage previous)
        {
            if (SelectedPage != null)
                SelectedPage.Visible = false;
            SelectedPage = page;
            page.Visible = true;
            page.BringToFront();
            page.OnInitialize(previous);
            // Initialize may have moved on to another page already.
            if (SelectedPage == page)
                UpdateButtons();
        }

        void UpdateButtons()
        {
            var page = SelectedPage;
            if (page == null)
                return;
            labelPage.Text = page.Text;
            buttonBack.Enabled = page.AllowBack && history.Count > 0;
            buttonCancel.Enabled = page.AllowCancel;
            buttonCancel.Visible = page.ShowCancel;
            // With the shield set, this stub only adds "(admin)" to the Next text, whereas
            // AeroWizard draws the UAC shield icon on the button.
            buttonNext.Text = page.IsFinishPage ? "&Finish" : (shield ? "&Next (admin)" : "&Next");
        }
    }
}
