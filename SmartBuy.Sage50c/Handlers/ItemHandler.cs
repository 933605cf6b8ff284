/*
 * Attaches SmartBuy behaviour to the host's item entity events. On initialize, when a management
 * console is offered, it adds a FormItemTab panel to it. Load points that tab at the loaded item.
 * Save first re-points the tab at the saved item if needed, then calls its SaveForm. New and
 * validating always report success. Nothing happens unless SetEventHandler is called first.
 */
using SmartFramework.Sage50c.Extensions;
using S50cBL22;
using S50cBO22;
using S50cSys22;
using SmartBuy.Sage50c.Forms;
using SmartFramework.Sage50c.Interfaces;
using System;

namespace SmartBuy.Sage50c.Handlers
{
    public class ItemHandler : IDisposable
    {
        #region     Common Objects

        /// <summary>
        /// Kept from OnInitialize after the tab panel has been added to it.
        /// </summary>
        private IManagementConsole _managementConsole;

        private ExtenderEvents _myEvents;

        /// <summary>
        /// Null when initialization offered no management console; load and save then skip the tab.
        /// </summary>
        private FormItemTab _formTab;

        #endregion

        #region     Public Properties

        public ISmartApp SmartApp { get; set; }

        #endregion

        #region     Constructor

        public ItemHandler(ISmartApp smartApp)
        {
            this.SmartApp = smartApp;
        }

        #endregion


        #region    Events

        private void myEvents_OnSave(object Sender, ExtenderEventArgs e)
        {
            // The save payload is a property list carrying the item under "Data" and a new-item
            // flag under "IsNew".
            var xtraDataList = (ExtendedPropertyList)e.data;

            var item = (Item)xtraDataList.get_Value("Data");
            var isNew = (bool)xtraDataList.get_Value("IsNew");

            // A missing item ends the save without touching the tab.
            if (item == null) return;

            // _formTab exists only if initialization found a management console.
            if (_formTab == null) return;

            // A tab that still shows another item (a new item is saved without a load) is first
            // pointed at the saved item.
            if (_formTab.ItemID != item.ItemID) _formTab.ItemID = item.ItemID;
            _formTab.SaveForm();
        }

        private void myEvents_OnMenuItem(object Sender, ExtenderEventArgs e)
        {
            string mItemKey = (string)e.data;

            switch (mItemKey)
            {
                case "mniXItem1":

                    break;

                case "mniXItem2":

                    break;
            }
        }

        private void myEvents_OnLoad(object Sender, ExtenderEventArgs e)
        {
            var data = (Item)e.data;

            // Recording the id here means a later save of the same item needs no reassignment.
            if (_formTab != null) _formTab.ItemID = data.ItemID;
        }

        private void myEvents_OnInitialize(object Sender, ExtenderEventArgs e)
        {
            var properties = (ExtendedPropertyList)e.data;

            if (properties.PropertyExists("IManagementConsole"))
            {
                _managementConsole = (IManagementConsole)properties.get_Value("IManagementConsole");

                _formTab = new FormItemTab(SmartApp, false);
                // The tab becomes a child panel of the console, which is why it exists only when a
                // console was supplied.
                _managementConsole.AddChildPanel(_formTab);
            }


            // Success is reported whether or not a console was found, so item initialization is
            // never blocked here.
            e.result.SetPropertyIgnoreCase("Success", true);
            e.result.ResultMessage = string.Empty;
        }

        private void myEvents_OnDispose()
        {
        }

        private void myEvents_OnDelete(object Sender, ExtenderEventArgs e)
        {
        }

        private void myEvents_OnNew(object Sender, ExtenderEventArgs e)
        {
            // New items are always allowed.
            e.result.SetPropertyIgnoreCase("Success", true);
        }

        private void myEvents_OnValidating(object Sender, ExtenderEventArgs e)
        {
            // Validation always passes here.
            e.result.SetPropertyIgnoreCase("Success", true);
        }


        #endregion

        #region     Event Handlers

        public void SetEventHandler(ExtenderEvents e)
        {
            // The events object is kept so that Dispose can release it.
            _myEvents = e;

            // Handlers are added, not replaced, so calling this twice with the same events object
            // would run each handler twice.
            _myEvents.OnInitialize += myEvents_OnInitialize;
            _myEvents.OnLoad += myEvents_OnLoad;
            _myEvents.OnSave += myEvents_OnSave;
            _myEvents.OnNew += myEvents_OnNew;
            _myEvents.OnValidating += myEvents_OnValidating;
            _myEvents.OnDelete += myEvents_OnDelete;
            _myEvents.OnMenuItem += myEvents_OnMenuItem;
            _myEvents.OnDispose += myEvents_OnDispose;
        }

        public void Dispose()
        {
            // Only the stored reference is cleared; the subscriptions added in SetEventHandler
            // stay on the events object.
            _myEvents = null;
        }

        #endregion
    }
}
