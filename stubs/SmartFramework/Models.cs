// Stand-in for SmartFramework's models (SmartFramework.Core.Models, SmartFramework.Sage50c.BaseObjects).
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Net;

namespace SmartFramework.Core
{
    public class SmartResponse
    {
        public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
        public dynamic Data { get; set; }
    }
}

namespace SmartFramework.Core.Models
{
    /// <summary>A document type of the host (for example RCSD).</summary>
    public class Document
    {
        public string TransDocument { get; set; }
        public string Description { get; set; }
        public int TransDocType { get; set; }
    }

    public enum MappingFieldType { Store, Date, YesNo, Number, List, DropDown }

    public class MappingField
    {
        public string Source { get; set; }
        public string Destination { get; set; }
        public bool ReadOnly { get; set; }
    }

    public class MappingFieldFilter
    {
        public string Name { get; set; }
        public MappingFieldType Type { get; set; }
        public object Value { get; set; }
    }

    public class TextValueItem<TText, TValue>
    {
        public TextValueItem(TText text, TValue value) { Text = text; Value = value; }
        public TText Text { get; set; }
        public TValue Value { get; set; }
        public override string ToString() => Convert.ToString(Text);
    }

    public class ComboboxItem
    {
        public string Text { get; set; }
        public object Value { get; set; }
        public override string ToString() => Text;
    }
}

namespace SmartFramework.Sage50c.BaseObjects
{
    public class SmartAppObject
    {
        public ISmartApp SmartApp { get; set; } = Core.AppHelpers.SmartApp;
    }
}
