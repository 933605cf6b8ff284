/*
 * Fills a combo box with profile names read from local settings under the app's title key,
 * optionally led by a "[Novo Perfil]" entry; RefreshProfiles rebuilds the list from scratch each
 * time it is called, using the two flags set beforehand.
 */
using SmartBuy.Models;
using SmartBuy.Sage50c.Interfaces;
using SmartFramework.Sage50c.Interfaces;
using SmartFramework.Sage50c.Views.Component;
using System;
using System.Windows.Forms;
using static SmartFramework.Core.AppHelpers;
using ComboBox = SmartFramework.Sage50c.Views.Component.ComboBox;

namespace SmartBuy.Sage50c.Components
{
    public class ComboBoxPerfil : ComboBox
    {
        private System.ComponentModel.IContainer components = null;
        public Boolean ShowNewProfile { get; set; } = true;
        public Boolean LoadOnlyActive { get; set; }

        /// <summary>
        /// Clearing the text and items first keeps repeated refreshes from duplicating entries;
        /// when no container is stored, the list holds at most the new-profile entry.
        /// </summary>
        public void RefreshProfiles()
        {


            this.Text = "";
            this.Items.Clear();

            if (ShowNewProfile)
            {
                this.Items.Add("[Novo Perfil]");
            }

            var profileContainer = SmartApp.Settings.GetLocalSettings<ProfileContainer>(App._AppTitleIDDocAssistant, new ProviderSettingsConverter());
            if (profileContainer != null)
            {


                foreach (IProviderSettings item in profileContainer.Profiles)
                {

                    // With LoadOnlyActive false every profile is listed; with it true, inactive
                    // profiles are skipped.
                    if (!LoadOnlyActive || item.Active)
                    {
                        this.Items.Add(item.ProfileName);
                    }
                    
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
