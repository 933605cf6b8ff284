using S50cBL22;
using SmartFramework.Sage50c.Extensions;
using System;

namespace SmartBuy.Sage50c.Handlers
{
    /// <summary>
    /// Keeps the customer screen's events and answers the host; the plug-in adds nothing there.
    /// </summary>
    public class CustomerHandler : IDisposable
    {
        private ExtenderEvents _myEvents;

        public void SetEventHandler(ExtenderEvents e)
        {
            _myEvents = e;
            _myEvents.OnInitialize += myEvents_Answer;
        }

        private void myEvents_Answer(object Sender, ExtenderEventArgs e)
        {
            e.result.SetPropertyIgnoreCase("Success", true);
        }

        public void Dispose()
        {
            if (_myEvents != null) _myEvents.OnInitialize -= myEvents_Answer;
            _myEvents = null;
        }
    }
}
