using System;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    /// <summary>
    /// Editor of the document's HTML memo. Mono has no browser engine, so the HTML text is edited
    /// as it is; OnBrowserReady is raised once the editor has been created.
    /// </summary>
    public class HtmlEditor : UserControl
    {
        private TextBox tbHtml;
        private bool browserReadyPending;

        public event EventHandler OnBrowserReady;

        public string HtmlContent
        {
            get => tbHtml?.Text ?? string.Empty;
            set
            {
                if (InvokeRequired) BeginInvoke(new Action(() => HtmlContent = value));
                else if (tbHtml != null) tbHtml.Text = value ?? string.Empty;
            }
        }

        public void CreateEditor()
        {
            if (tbHtml == null)
            {
                tbHtml = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Name = "tbHtml" };
                Controls.Add(tbHtml);
            }

            browserReadyPending = true;
            if (IsHandleCreated) RaiseBrowserReady();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (browserReadyPending) RaiseBrowserReady();
        }

        private void RaiseBrowserReady()
        {
            browserReadyPending = false;
            BeginInvoke(new Action(() => OnBrowserReady?.Invoke(this, EventArgs.Empty)));
        }
    }
}
