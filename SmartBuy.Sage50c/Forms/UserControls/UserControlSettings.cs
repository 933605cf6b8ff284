/*
 * Edits the add-in's settings. When the control loads outside the designer, LoadSettings fills the
 * document checklist from DocumentHelper and pre-checks the documents whose values appear in
 * App.Settings.TransDocuments. It then sets the window checkbox and the series from App.Settings.
 * Save reads the controls back into a new SettingsModel. SmartApp and App must both be assigned
 * before Load fires, because LoadSettings reads both of them.
 */
using PresentationControls;
using SmartBuy.Models;
using SmartFramework.Core.Interfaces;
using SmartFramework.Core.Localization;
using SmartFramework.Sage50c.Helpers;
using SmartFramework.Sage50c.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SmartBuy.Sage50c.Forms.UserControls
{
    public partial class UserControlSettings : UserControl, IUC<SettingsModel>
    {
        public SmartFramework.Sage50c.Interfaces.ISmartApp SmartApp { get; set; }
        public App App { get; set; }

        public UserControlSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Guarda as definições.
        /// </summary>
        public SettingsModel Save()
        {
            // The child control persists the cost-sharing types itself, so they are not part of
            // the returned model.
            userControlSharingCostsTypes1.Save();

            List<string> list = new List<string>();
            foreach (var item in comboBoxTransDocument1.CheckBoxItems.Where(w => w.Checked).ToList())
            {
                // Each checked entry is unwrapped to its ComboboxItem, and its Value is stored as
                // a string.
                list.Add(Convert.ToString(((ObjectSelectionWrapper<ComboboxItem>)item.ComboBoxItem).Item.Value));
            }

            // If no series is selected, the null-conditional call leaves TransSerial null.
            SettingsModel settingsModel = new SettingsModel
            {
                ShowSharingCostWindow = cbShowSharingCostWindow.Checked,
                TransDocuments = list,
                TransSerial = comboBoxTransSerial1.SelectedValue?.ToString()
            };
            return settingsModel;
        }

        /// <summary>
        /// Verificações p/ guardar.
        /// </summary>
        public bool Verify() => true;
        
        /// <summary>
        /// Carregar as definições.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                // The child needs SmartApp before LoadData, so this assignment has to come first.
                userControlSharingCostsTypes1.SmartApp = SmartApp;
                userControlSharingCostsTypes1.LoadData();

                var documentList = new List<ComboboxItem>();
                var selectedDocuments = new List<ComboboxItem>();

                var transDocuments = new DocumentHelper(SmartApp).GetListOfDocuments(new List<long>() { 0L }, -1);
                transDocuments.ForEach(fe =>
                {
                    var document = new ComboboxItem() { Text = fe.Text, Value = fe.Value };
                    documentList.Add(document);

                    // A document starts checked only when its value is found in the stored list.
                    // Entries that no longer exist are dropped on the next Save.
                    if (App.Settings.TransDocuments.Contains<object>(fe.Value))
                    {
                        selectedDocuments.Add(document);
                    }
                });

                ListSelectionWrapper<ComboboxItem> documentSelections = new ListSelectionWrapper<ComboboxItem>(documentList, "Text");
                InitializeCheckBoxComboBox(comboBoxTransDocument1, documentSelections);

                // Selection is applied after the data source is bound, since FindObjectWithItem
                // looks the item up in the wrapper, which holds only what was built from
                // documentList.
                selectedDocuments.ForEach(fe =>
                        {
                            documentSelections.FindObjectWithItem(fe).Selected = true;
                        });

                cbShowSharingCostWindow.Checked = App.Settings.ShowSharingCostWindow;
                // When no series is stored, the combo keeps the selection it loaded by itself.
                if (App.Settings.TransSerial != null)
                {
                    comboBoxTransSerial1.SelectedValue = App.Settings.TransSerial;
                }


            }
            catch (Exception ex)
            {
                // Any failure is logged with the message, the inner message and the stack trace,
                // then a generic message is shown. The controls may be left partly filled.
                string msg = $"Message: {ex.Message}. InnerException: {(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}. StackTrace: {ex.StackTrace}.";
                SmartApp.Logger.Error(msg);
                MessageBox.Show(Global.ErrorGeneric);
            }
        }

        /// <summary>
        /// Inicializar
        /// </summary>
        public void InitializeCheckBoxComboBox(CheckBoxComboBox checkBoxComboBox, ListSelectionWrapper<ComboboxItem> dataSource)
        {
            checkBoxComboBox.DataSource = dataSource;
            checkBoxComboBox.DisplayMemberSingleItem = "Name";
            checkBoxComboBox.DisplayMember = "NameConcatenated";
            checkBoxComboBox.ValueMember = "Selected";
        }

        private void UserControlSettings_Load(object sender, EventArgs e)
        {
            // The designer skips loading, since LoadSettings needs a live SmartApp and App.
            if (!this.DesignMode)
            {
                this.LoadSettings();
            }
        }
    }
}
