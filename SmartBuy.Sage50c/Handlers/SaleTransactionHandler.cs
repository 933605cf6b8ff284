/*
 * Answers the sale screen's header OnInitialize event with success and does nothing else there;
 * the framework app and App are only held. The answer is in place only after
 * SetHeaderEventsHandler has subscribed it, so that call must come before the host raises
 * OnInitialize.
 */
using S50cBL22;
using SmartFramework.Sage50c.Extensions;
using SmartFramework.Sage50c.Interfaces;

namespace SmartBuy.Sage50c.Handlers
{
    /// <summary>
    /// Keeps the sale screen's header events and answers the host; the plug-in adds nothing there.
    /// </summary>
    internal class SaleTransactionHandler
    {
        private ExtenderEvents headerEvents;

        public ISmartApp SmartApp { get; set; }
        public App App { get; set; }

        public SaleTransactionHandler(ISmartApp smartApp, App app)
        {
            this.SmartApp = smartApp;
            this.App = app;
        }

        public void SetHeaderEventsHandler(ExtenderEvents e)
        {
            headerEvents = e;
            headerEvents.OnInitialize += HeaderEvents_Answer;
        }

        private void HeaderEvents_Answer(object sender, ExtenderEventArgs e)
        {
            // The property is found by reflection whatever its case; the rest of the result is
            // left unchanged.
            e.result.SetPropertyIgnoreCase("Success", true);
        }
    }
}
