// Stand-in for the host ERP's extensibility contract (S50cBL22): the extender interface, the
// events the host raises on a screen, their arguments and results, the management console and
// the purchase screen's transaction manager. Each raise is a public call that the host example,
// tests and tries can make.
using S50cBO22;
using S50cDL22;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace S50cBL22
{
    public interface ISageExtender
    {
        string Initialize(string applicationKey);
        void SetExtenderEventHandler(string entityId, ExtenderEvents e);
        object SetExtenderSystemEventHandler(ExtenderSystemEvents e);
    }

    public delegate void ExtenderEventHandler(object Sender, ExtenderEventArgs e);

    public class ExtenderEvents
    {
        public event ExtenderEventHandler OnInitialize, OnLoad, OnNew, OnSave, OnValidating, OnDelete, OnMenuItem;
        public event Action OnDispose;

        /// <summary>Raises the named event (OnInitialize, OnLoad, …) with the data the host hands over.</summary>
        public virtual ExtendedEventResult Raise(string eventName, object data = null)
        {
            var args = new ExtenderEventArgs { data = data };
            Handler(eventName)?.Invoke(this, args);
            return args.result;
        }

        protected virtual ExtenderEventHandler Handler(string eventName)
        {
            switch (eventName)
            {
                case nameof(OnInitialize): return OnInitialize;
                case nameof(OnLoad): return OnLoad;
                case nameof(OnNew): return OnNew;
                case nameof(OnSave): return OnSave;
                case nameof(OnValidating): return OnValidating;
                case nameof(OnDelete): return OnDelete;
                case nameof(OnMenuItem): return OnMenuItem;
                default: throw new ArgumentException("Unknown event " + eventName);
            }
        }

        public void RaiseDispose() => OnDispose?.Invoke();

        /// <summary>True once an extender has subscribed to any of the events.</summary>
        public bool HasHandlers => new Delegate[] { OnInitialize, OnLoad, OnNew, OnSave, OnValidating, OnDelete, OnMenuItem, OnDispose }.Any(d => d != null);
    }

    public class ExtenderSystemEvents : ExtenderEvents
    {
        public event ExtenderEventHandler OnStartup;

        protected override ExtenderEventHandler Handler(string eventName) => eventName == nameof(OnStartup) ? OnStartup : base.Handler(eventName);
    }

    public class ExtenderEventArgs : EventArgs
    {
        public object data { get; set; }
        public ExtendedEventResult result { get; set; } = new ExtendedEventResult();
    }

    public class ExtendedEventResult
    {
        public bool Success { get; set; } = true;
        public string ResultMessage { get; set; }
        /// <summary>What the extender hands back, such as its menu items.</summary>
        public object ResultData { get; set; }
    }

    public class ExtenderMenuItems : List<ExtenderMenuItem>
    {
        public void Add(string key, string caption) => Add(new ExtenderMenuItem { Key = key, Caption = caption });
    }

    public class ExtenderMenuItem
    {
        public string Key { get; set; }
        public string Caption { get; set; }
    }

    /// <summary>Named values the host hands over; names are matched without case.</summary>
    public class ExtendedPropertyList : Dictionary<string, object>
    {
        public ExtendedPropertyList() : base(StringComparer.OrdinalIgnoreCase) { }

        public object get_Value(string name) => TryGetValue(name, out var value) ? value : null;
        public void set_Value(string name, object value) => this[name] = value;
        public bool PropertyExists(string name) => ContainsKey(name);
    }

    public interface IManagementConsole
    {
        void AddChildPanel(object panel);
    }

    /// <summary>The host screen's console: child panels are shown as tabs of its window.</summary>
    public class ManagementConsole : IManagementConsole
    {
        public Form Window { get; } = new Form { Width = 1000, Height = 700, Text = "Sage50c" };
        readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        public List<object> Panels { get; } = new List<object>();

        public ManagementConsole() { Window.Controls.Add(tabs); }

        public void AddChildPanel(object panel)
        {
            Panels.Add(panel);
            var page = new TabPage((panel as Control)?.Text);
            if (panel is Form form) { form.TopLevel = false; form.FormBorderStyle = FormBorderStyle.None; form.Visible = true; }
            if (panel is Control control) { control.Dock = DockStyle.Fill; page.Controls.Add(control); }
            tabs.TabPages.Add(page);
        }
    }

    /// <summary>The purchase screen's transaction manager.</summary>
    public class BSOItemTransaction
    {
        public ItemTransaction Transaction { get; set; } = new ItemTransaction();
        /// <summary>The purchase screen's header events, raised when the transaction is finished.</summary>
        public ExtenderEvents HeaderEvents { get; set; }

        public event Action<double> PartyChanged;
        public event Action<int, int> ItemTransactionDetailRemoved;

        public void ChangeParty(double partyID)
        {
            Transaction.PartyID = partyID;
            PartyChanged?.Invoke(partyID);
        }

        public void RemoveDetail(int lineItemID, int lineItemSubID = 0)
        {
            Transaction.Details.RemoveAll(d => d.LineItemID == lineItemID && d.LineItemSubID == lineItemSubID);
            for (int i = 0; i < Transaction.Details.Count; i++) Transaction.Details[i].LineItemID = i + 1;
            ItemTransactionDetailRemoved?.Invoke(lineItemID, lineItemSubID);
        }

        /// <summary>Validates and saves the document as the host's save does: OnValidating, the save, OnSave.</summary>
        public bool TransactionFinishCompleted(bool save)
        {
            var data = new ExtendedPropertyList { ["Data"] = Transaction, ["ForDeletion"] = false };
            if (HeaderEvents?.Raise(nameof(ExtenderEvents.OnValidating), data).Success == false) return false;
            new ItemTransactionProvider().Save(Transaction, false, false);
            return HeaderEvents?.Raise(nameof(ExtenderEvents.OnSave), data).Success ?? true;
        }
    }
}
