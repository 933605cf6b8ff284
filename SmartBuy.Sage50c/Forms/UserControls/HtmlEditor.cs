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

        /// <summary>
        /// Ready is raised from the message queue, after the caller has loaded the content, also
        /// when the editor sits on a tab page that has not been shown yet.
        /// </summary>
        public void CreateEditor()
        {
            if (tbHtml == null)
            {
                tbHtml = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Name = "tbHtml" };
                Controls.Add(tbHtml);
            }

            if (!IsHandleCreated) CreateHandle();
            BeginInvoke(new Action(() => OnBrowserReady?.Invoke(this, EventArgs.Empty)));
        }
    }
}
